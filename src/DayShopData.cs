using System.IO;
using Shared;

/// <summary>
/// An offer of the purgatory shop, paid in skill points: an item, a recipe or a set.
/// </summary>
public class DayShopData : ISerializable
{
	private byte version = 0;

	public EntityTypes Type = EntityTypes.ITEM;
	public int EntityID = -1;
	public int Amount = 1;
	public int CostInSkillPoints = 0;
	public string SetIconName = string.Empty;

	public enum EntityTypes
	{
		ITEM,
		RECIPE,
		SET
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write((byte)Type);
		writer.Write(EntityID);
		writer.Write(Amount);
		writer.Write(CostInSkillPoints);
		writer.Write(SetIconName);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		Type = (EntityTypes)reader.ReadByte();
		EntityID = reader.ReadInt32();
		Amount = reader.ReadInt32();
		CostInSkillPoints = reader.ReadInt32();
		SetIconName = reader.ReadString();
	}
}
