using System.Collections.Generic;
using System.IO;
using Shared;

namespace Anomalies
{
	/// <summary>
	/// Every property an anomaly can be built from, by property ID, loaded from updatable data and
	/// held as a lazy singleton.
	/// </summary>
	public class PossibleAnomalyProperties : ISerializable
	{
		private const string DATA_FILE = "Data";

		byte version;
		public Dictionary<int, UniversalAnomalyProperty> Properties = new Dictionary<int, UniversalAnomalyProperty>();

		#region INSTANCE
		static PossibleAnomalyProperties instance = null;

		public static PossibleAnomalyProperties S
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
		/// Reloads in place when loaded, so existing references to S see the new properties.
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
			instance = new PossibleAnomalyProperties();
			instance.LoadData();
		}
		#endregion

		/// <summary>
		/// The property with this ID, or null when there is none.
		/// </summary>
		public UniversalAnomalyProperty GetProperty(int id)
		{
			UniversalAnomalyProperty property;
			return Properties.TryGetValue(id, out property) ? property : null;
		}

		#region SERIALIZATION
		protected bool LoadData()
		{
			return Useful.LoadUpdatableData(StorageNames.AnomalyProperties, DATA_FILE, this);
		}

		public void Save(BinaryWriter writer)
		{
			writer.Write(version);
			writer.Write(Properties.Count);
			foreach (UniversalAnomalyProperty property in Properties.Values)
			{
				property.Save(writer);
			}
		}

		public void Load(BinaryReader reader)
		{
			byte loadedVersion = reader.ReadByte();

			// Cleared before reading so a reload replaces the properties instead of adding to them.
			Properties.Clear();
			int count = reader.ReadInt32();
			for (int index = 0; index < count; index++)
			{
				UniversalAnomalyProperty property = new UniversalAnomalyProperty();
				property.Load(reader);
				Properties[property.PropertyID] = property;
			}
		}
		#endregion
	}
}
