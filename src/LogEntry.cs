using System.IO;
using Shared;

/// <summary>
/// An entry of the player's log: a helper message (by its locale key) or a quest's description,
/// delivery message or conclusion (by the quest's ID).
/// </summary>
public class LogEntry : ISerializable
{
	private byte version = 0;

	public EntryTypes EntryType;
	public Helper.MessageTypes MessageType;
	public int ID = -1;
	public string MessageLocalizationKey = string.Empty;
	/// <summary>
	/// Not yet seen in the log window.
	/// </summary>
	public bool IsNew = true;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write((int)EntryType);
		writer.Write((int)MessageType);
		writer.Write(ID);
		writer.Write(MessageLocalizationKey);
		writer.Write(IsNew);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		EntryType = (EntryTypes)reader.ReadInt32();
		MessageType = (Helper.MessageTypes)reader.ReadInt32();
		ID = reader.ReadInt32();
		MessageLocalizationKey = reader.ReadString();
		IsNew = reader.ReadBoolean();
	}

	public enum EntryTypes
	{
		HELPER_MESSAGE,
		QUEST_TASK_DESCRIPTION,
		QUEST_TASK_DELIVERY_MESSAGE,
		QUEST_TASK_CONCLUSION,
	}
}
