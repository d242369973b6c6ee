using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The limited items, as a lazy singleton.
/// </summary>
public class ItemLimitDescriptions : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<int, ItemLimitDescription> LimitsMap = new Dictionary<int, ItemLimitDescription>();

	#region INSTANCE
	static ItemLimitDescriptions instance = null;

	public static ItemLimitDescriptions S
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
		instance = new ItemLimitDescriptions();
		instance.LoadData();
	}
	#endregion

	public ItemLimitDescription GetItemLimits(int itemID)
	{
		ItemLimitDescription limits;
		return LimitsMap.TryGetValue(itemID, out limits) ? limits : null;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.ItemLimits, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(LimitsMap.Count);
		foreach (KeyValuePair<int, ItemLimitDescription> pair in LimitsMap)
		{
			pair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared before reading so a reload replaces the data instead of adding to it.
		LimitsMap.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			ItemLimitDescription data = new ItemLimitDescription();
			data.Load(reader);
			LimitsMap[data.ID] = data;
		}
	}
	#endregion
}
