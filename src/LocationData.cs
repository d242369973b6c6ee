using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// A location: a map scene the player plays in, with the items a new player gets there. Its title
/// is the locale key "Locations/SCENE".
/// </summary>
public class LocationData : ISerializable
{
	private byte version = 0;

	public int ID = -1;
	public string SceneName = string.Empty;
	public List<PlayerItemData> DefaultPlayerItemsList = new List<PlayerItemData>();

	public string Title
	{
		get { return Locale.Instance.Get("Locations/" + SceneName); }
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write(SceneName);
		DataLists.SaveItems(writer, DefaultPlayerItemsList);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		SceneName = reader.ReadString();
		DataLists.LoadItems(reader, DefaultPlayerItemsList);
	}
}
