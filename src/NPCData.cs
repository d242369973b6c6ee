using System.IO;
using Shared;

/// <summary>
/// A character who speaks in quest dialogues: its name is the locale key "NPCs/NAME", its icon a
/// texture of the NPCs folder.
/// </summary>
public class NPCData : ISerializable
{
	private byte version = 0;

	public int ID = -1;
	public string IconName = string.Empty;

	public string Title
	{
		get { return Locale.Instance.Get("NPCs/" + NPCIdentifiers.S.GetValue(ID)); }
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write(IconName);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		IconName = reader.ReadString();
	}
}
