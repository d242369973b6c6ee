using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The loot groups that drop lists are made of, as a lazy singleton.
/// </summary>
public class LootGroupsManager : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<int, LootGroup> LootGroupsMap = new Dictionary<int, LootGroup>();

	#region INSTANCE
	static LootGroupsManager instance = null;

	public static LootGroupsManager S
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
		instance = new LootGroupsManager();
		instance.LoadData();
	}
	#endregion

	public LootGroup GetLootGroup(int lootGroupID)
	{
		LootGroup lootGroup;
		return LootGroupsMap.TryGetValue(lootGroupID, out lootGroup) ? lootGroup : null;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.LootGroups, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(LootGroupsMap.Count);
		foreach (KeyValuePair<int, LootGroup> pair in LootGroupsMap)
		{
			pair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared before reading so a reload replaces the data instead of adding to it.
		LootGroupsMap.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			LootGroup data = new LootGroup();
			data.Load(reader);
			LootGroupsMap[data.ID] = data;
		}
	}
	#endregion
}
