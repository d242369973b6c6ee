using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The item templates, as a lazy singleton.
/// </summary>
public class ItemTemplatesManager : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<int, ItemTemplate> TemplatesMap = new Dictionary<int, ItemTemplate>();

	#region INSTANCE
	static ItemTemplatesManager instance = null;

	public static ItemTemplatesManager S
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
		instance = new ItemTemplatesManager();
		instance.LoadData();
	}
	#endregion

	public ItemTemplate GetItemTemplate(int templateID)
	{
		ItemTemplate template;
		return TemplatesMap.TryGetValue(templateID, out template) ? template : null;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.ItemTemplates, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(TemplatesMap.Count);
		foreach (KeyValuePair<int, ItemTemplate> pair in TemplatesMap)
		{
			pair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared before reading so a reload replaces the data instead of adding to it.
		TemplatesMap.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			ItemTemplate data = new ItemTemplate();
			data.Load(reader);
			TemplatesMap[data.ID] = data;
		}
	}
	#endregion
}
