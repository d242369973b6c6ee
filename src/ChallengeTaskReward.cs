using System.IO;
using Shared;

/// <summary>
/// One reward of a challenge: an item (ID, amount), a recipe (ID) or skill points (amount).
/// </summary>
public class ChallengeTaskReward : ISerializable
{
	private byte version = 0;

	public RewardTypes Type;
	public int ID = -1;
	public int Amount;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write((int)Type);
		writer.Write(ID);
		writer.Write(Amount);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		Type = (RewardTypes)reader.ReadInt32();
		ID = reader.ReadInt32();
		Amount = reader.ReadInt32();
	}

	public enum RewardTypes
	{
		ITEM,
		RECIPE,
		SKILL_POINTS,
	}
}
