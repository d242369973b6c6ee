using System.IO;
using Shared;

/// <summary>
/// One message of the helper (the tutorial hints), shown once when its conditions are met: the
/// player in its area, its quest active, the day reached and enough deaths behind. Negative
/// condition values are not checked.
/// </summary>
public class Helper : ISerializable
{
	private byte version = 0;

	public int ID = -1;
	public string LocalizationKey = string.Empty;
	public MessageTypes MessageType;
	/// <summary>
	/// Shown in an info box that waits for the player, instead of a timed HUD message.
	/// </summary>
	public bool IsBlocking;
	/// <summary>
	/// Seconds a HUD message stays; negative for the HUD's default.
	/// </summary>
	public float Duration = -1f;
	public int AreaID = -1;
	public int LinkedQuestID = -1;
	public int MinDay = -1;
	public int MinDeathsCount = -1;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write(LocalizationKey);
		writer.Write((byte)MessageType);
		writer.Write(IsBlocking);
		writer.Write(Duration);
		writer.Write(AreaID);
		writer.Write(LinkedQuestID);
		writer.Write(MinDay);
		writer.Write(MinDeathsCount);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		LocalizationKey = reader.ReadString();
		MessageType = (MessageTypes)reader.ReadByte();
		IsBlocking = reader.ReadBoolean();
		Duration = reader.ReadSingle();
		AreaID = reader.ReadInt32();
		LinkedQuestID = reader.ReadInt32();
		MinDay = reader.ReadInt32();
		MinDeathsCount = reader.ReadInt32();
	}

	/// <summary>
	/// The kind of a message, which picks its icon; saved as a byte.
	/// </summary>
	public enum MessageTypes : byte
	{
		LIGHTBULB,
		QUEST,
	}
}
