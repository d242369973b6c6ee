using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The maps by ID, loaded from updatable data, held as a lazy singleton.
/// </summary>
public class MapsDescriptions : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	/// <summary>
	/// The maps by ID, in the order of the data.
	/// </summary>
	public Dictionary<int, MapDescription> Descriptions = new Dictionary<int, MapDescription>();

	#region INSTANCE
	static MapsDescriptions instance = null;

	public static MapsDescriptions S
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
	/// Reloads in place when loaded, so existing references to S see the new maps.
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
		instance = new MapsDescriptions();
		instance.LoadData();
	}
	#endregion

	public MapDescription GetMapByID(int mapID)
	{
		MapDescription map;
		return Descriptions.TryGetValue(mapID, out map) ? map : null;
	}

	/// <summary>
	/// The first map of a game mode in the data's order, or null.
	/// </summary>
	public MapDescription GetFirstMapByMode(GameModes gameMode)
	{
		foreach (MapDescription map in Descriptions.Values)
		{
			if (map.Mode == gameMode)
			{
				return map;
			}
		}
		return null;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.Maps, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(Descriptions.Count);
		foreach (MapDescription map in Descriptions.Values)
		{
			map.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared before reading so a reload replaces the maps instead of adding to them.
		Descriptions.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			MapDescription map = new MapDescription();
			map.Load(reader);
			Descriptions[map.ID] = map;
		}
	}
	#endregion
}
