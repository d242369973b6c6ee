using System.IO;
using Shared;

/// <summary>
/// One possible drop of a loot group: an entity from a source (shops, artifacts, item templates,
/// limited items), its amount range (both ends included) and its weight among the variants.
/// </summary>
public class LootGroupVariant : ISerializable
{
	private byte version = 0;

	public SourceTypes SourceType = SourceTypes.SHOPS;
	public int EntityID = -1;
	public int[] EntityAmountRange = new int[2] { 1, 1 };
	public int Weight = 1;

	public enum SourceTypes
	{
		SHOPS,
		ARTIFACTS,
		TEMPLATES,
		LIMITS
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write((byte)SourceType);
		writer.Write(EntityID);
		writer.Write(EntityAmountRange[0]);
		writer.Write(EntityAmountRange[1]);
		writer.Write(Weight);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		SourceType = (SourceTypes)reader.ReadByte();
		EntityID = reader.ReadInt32();
		EntityAmountRange[0] = reader.ReadInt32();
		EntityAmountRange[1] = reader.ReadInt32();
		Weight = reader.ReadInt32();
	}
}
