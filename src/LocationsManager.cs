using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The locations by ID, loaded from updatable data, held as a lazy singleton.
/// </summary>
public class LocationsManager : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<int, LocationData> LocationsMap = new Dictionary<int, LocationData>();

	#region INSTANCE
	static LocationsManager instance = null;

	public static LocationsManager S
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
	/// Reloads in place when loaded, so existing references to S see the new locations.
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
		instance = new LocationsManager();
		instance.LoadData();
	}
	#endregion

	/// <summary>
	/// The location with this ID, or null.
	/// </summary>
	public LocationData this[int locationID]
	{
		get
		{
			LocationData location;
			return LocationsMap.TryGetValue(locationID, out location) ? location : null;
		}
	}

	/// <summary>
	/// The location played in the scene of this name, or null.
	/// </summary>
	public LocationData FindLocationData(string sceneName)
	{
		foreach (LocationData location in LocationsMap.Values)
		{
			if (location.SceneName == sceneName)
			{
				return location;
			}
		}
		return null;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.LocationsData, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(LocationsMap.Count);
		foreach (LocationData location in LocationsMap.Values)
		{
			location.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared before reading so a reload replaces the locations instead of adding to them.
		LocationsMap.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			LocationData location = new LocationData();
			location.Load(reader);
			LocationsMap[location.ID] = location;
		}
	}
	#endregion
}
