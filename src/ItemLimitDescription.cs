using System.IO;
using Shared;

/// <summary>
/// A limited item: where it really comes from and how many of it may spawn for the player a day.
/// </summary>
public class ItemLimitDescription : ISerializable
{
	private byte version = 0;

	public int ID = -1;
	public LootGroupVariant.SourceTypes Source = LootGroupVariant.SourceTypes.SHOPS;
	public int DailyLimit = 0;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write((byte)Source);
		writer.Write(DailyLimit);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		Source = (LootGroupVariant.SourceTypes)reader.ReadByte();
		DailyLimit = reader.ReadInt32();
	}
}
