using System.Collections.Generic;
using System.IO;
using Shared;

namespace Anomalies
{
	/// <summary>
	/// The recipes of the anomaly craft system, loaded from updatable data and held as a lazy
	/// singleton.
	/// </summary>
	public class AnomalyCraftSystemProperties : ISerializable
	{
		private const string DATA_FILE = "Data";

		byte version;
		public List<AnomalyCraftCircle> CraftCircles = new List<AnomalyCraftCircle>();

		#region INSTANCE
		static AnomalyCraftSystemProperties instance = null;

		public static AnomalyCraftSystemProperties S
		{
			get
			{
				if (instance == null)
				{
					createInstance();
				}

				return instance;
			}
		}

		/// <summary>
		/// Reloads in place when loaded, so existing references to S see the new recipes.
		/// </summary>
		public static void Reload()
		{
			if (instance != null)
			{
				instance.LoadData();
			}
			else
			{
				createInstance();
			}
		}

		static void createInstance()
		{
			instance = new AnomalyCraftSystemProperties();
			instance.LoadData();
		}
		#endregion

		#region SERIALIZATION
		protected bool LoadData()
		{
			return Useful.LoadUpdatableData(StorageNames.AnomalyCraftProperties, DATA_FILE, this);
		}

		public void Save(BinaryWriter writer)
		{
			writer.Write(version);
			writer.Write(CraftCircles.Count);
			for (int index = 0; index < CraftCircles.Count; index++)
			{
				CraftCircles[index].Save(writer);
			}
		}

		public void Load(BinaryReader reader)
		{
			byte loadedVersion = reader.ReadByte();

			// Cleared before reading so a reload replaces the recipes instead of appending.
			CraftCircles.Clear();
			int count = reader.ReadInt32();
			for (int index = 0; index < count; index++)
			{
				AnomalyCraftCircle circle = new AnomalyCraftCircle();
				circle.Load(reader);
				CraftCircles.Add(circle);
			}
		}
		#endregion
	}
}
