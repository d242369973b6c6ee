using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// A shop: the items it sells. Its ID is its category.
/// </summary>
public class ShopData : ISerializable
{
	private byte version = 0;

	public int ID = -1;
	public BetterList<Item> ItemsList = new BetterList<Item>();

	public enum Categories
	{
		EQUIPMENT,
		WEAPONS,
		RESOURCES,
		ARTIFACTS,
		BANK
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write(ItemsList.size);
		for (int index = 0; index < ItemsList.size; index++)
		{
			Item item = ItemsList[index];
			writer.Write((int)item.Type);
			writer.Write(item.TypeIndex);
			item.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		ItemsList.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			Item.Types type = (Item.Types)reader.ReadInt32();
			int typeIndex = reader.ReadInt32();
			Item item = ItemsFactory.CreateItem(type, typeIndex);
			item.Load(reader);
			ItemsList.Add(item);
		}
	}

	#region Shared serialization of the ID maps of shop and craft data
	public static void SaveMap(BinaryWriter writer, Dictionary<int, int> map)
	{
		writer.Write(map.Count);
		foreach (KeyValuePair<int, int> pair in map)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}
	}

	public static void LoadMap(BinaryReader reader, Dictionary<int, int> map)
	{
		map.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			int key = reader.ReadInt32();
			map[key] = reader.ReadInt32();
		}
	}

	public static void SaveModes(BinaryWriter writer, HashSet<GameModes> modes)
	{
		writer.Write(modes.Count);
		foreach (GameModes mode in modes)
			writer.Write((int)mode);
	}

	public static void LoadModes(BinaryReader reader, HashSet<GameModes> modes)
	{
		modes.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
			modes.Add((GameModes)reader.ReadInt32());
	}

	public static void SaveIDs(BinaryWriter writer, List<int> ids)
	{
		writer.Write(ids.Count);
		for (int index = 0; index < ids.Count; index++)
			writer.Write(ids[index]);
	}

	public static void LoadIDs(BinaryReader reader, List<int> ids)
	{
		ids.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
			ids.Add(reader.ReadInt32());
	}
	#endregion
}
