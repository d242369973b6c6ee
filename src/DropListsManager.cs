using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The drop lists (each a list of loot group IDs) that fill chests, as a lazy singleton.
/// </summary>
public class DropListsManager : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<int, List<int>> DropListsMap = new Dictionary<int, List<int>>();

	#region INSTANCE
	static DropListsManager instance = null;

	public static DropListsManager S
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
	/// Reloads in place when loaded, so existing references to S see the new data.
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
		instance = new DropListsManager();
		instance.LoadData();
	}
	#endregion

	public List<int> GetDropList(int dropListID)
	{
		List<int> dropList;
		return DropListsMap.TryGetValue(dropListID, out dropList) ? dropList : null;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.DropLists, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(DropListsMap.Count);
		foreach (KeyValuePair<int, List<int>> pair in DropListsMap)
		{
			writer.Write(pair.Key);
			DataLists.SaveInts(writer, pair.Value);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared before reading so a reload replaces the data instead of adding to it.
		DropListsMap.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			int dropListID = reader.ReadInt32();
			List<int> lootGroupIDs = new List<int>();
			DataLists.LoadInts(reader, lootGroupIDs);
			DropListsMap[dropListID] = lootGroupIDs;
		}
	}
	#endregion
}
