using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// What a shop asks before selling an item: the player's level and collectibles (item ID, amount).
/// </summary>
public class ShopInfo : ISerializable
{
	private byte version = 0;

	public int RequiredLevel = 0;
	public Dictionary<int, int> RequiredCollectiblesMap = new Dictionary<int, int>();

	public ShopInfo Clone()
	{
		ShopInfo info = new ShopInfo();
		info.RequiredLevel = RequiredLevel;
		foreach (KeyValuePair<int, int> pair in RequiredCollectiblesMap)
			info.RequiredCollectiblesMap.Add(pair.Key, pair.Value);
		return info;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(RequiredLevel);
		DataLists.SaveMap(writer, RequiredCollectiblesMap);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		RequiredLevel = reader.ReadInt32();
		DataLists.LoadMap(reader, RequiredCollectiblesMap);
	}
}
