/*
 * Each collection is written as an Int32 count followed by its entries, and read back in the same
 * order. Each Load clears its target first, so loading replaces the contents rather than
 * appending. Map pairs are written key then value, and game modes as their int values.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Writes and reads the lists and maps the game data hold: a count, then the entries.
/// </summary>
public static class DataLists
{
	public static void SaveInts(BinaryWriter writer, List<int> list)
	{
		writer.Write(list.Count);
		for (int index = 0; index < list.Count; index++)
		{
			writer.Write(list[index]);
		}
	}

	public static void LoadInts(BinaryReader reader, List<int> list)
	{
		list.Clear();
		// A negative count skips the loop, leaving the list empty.
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			list.Add(reader.ReadInt32());
		}
	}

	public static void SaveItems(BinaryWriter writer, List<PlayerItemData> list)
	{
		writer.Write(list.Count);
		for (int index = 0; index < list.Count; index++)
		{
			list[index].Save(writer);
		}
	}

	public static void LoadItems(BinaryReader reader, List<PlayerItemData> list)
	{
		list.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			// Each entry reads its own fields, so this format must match PlayerItemData.Save entry
			// by entry.
			PlayerItemData data = new PlayerItemData();
			data.Load(reader);
			list.Add(data);
		}
	}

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
			// Indexer assignment lets a repeated key keep its last value instead of throwing as
			// Add would.
			map[key] = reader.ReadInt32();
		}
	}

	public static void SaveModes(BinaryWriter writer, HashSet<GameModes> modes)
	{
		writer.Write(modes.Count);
		// Written in HashSet enumeration order; reading back into a set needs no particular order.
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
}
