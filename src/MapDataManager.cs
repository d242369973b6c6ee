using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The parts a map scene is made of: for each scene name, the world rectangles (x, z) of its
/// parts in index order, the indices that passages (ZonesPassageMarker) lie between. Loaded from
/// updatable data, held as a lazy singleton.
/// </summary>
public class MapDataManager : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<string, List<Rect>> MapAreas = new Dictionary<string, List<Rect>>();

	#region INSTANCE
	static MapDataManager instance = null;

	public static MapDataManager S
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
	/// Reloads in place when loaded, so existing references to S see the new areas.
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
		instance = new MapDataManager();
		instance.LoadData();
	}
	#endregion

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.MapsData, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(MapAreas.Count);
		foreach (KeyValuePair<string, List<Rect>> pair in MapAreas)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value.Count);
			for (int index = 0; index < pair.Value.Count; index++)
			{
				UsefulServer.SerializeRect(writer, pair.Value[index]);
			}
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared before reading so a reload replaces the areas instead of adding to them.
		MapAreas.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			string sceneName = reader.ReadString();
			List<Rect> areas = new List<Rect>();
			int areasCount = reader.ReadInt32();
			for (int area = 0; area < areasCount; area++)
			{
				areas.Add(UsefulServer.DeSerializeRect(reader));
			}
			MapAreas[sceneName] = areas;
		}
	}
	#endregion
}
