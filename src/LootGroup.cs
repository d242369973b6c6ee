using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// A loot group: how many drops it gives (both ends included) and the variants they are drawn
/// from by weight.
/// </summary>
public class LootGroup : ISerializable
{
	private byte version = 0;

	public int ID = -1;
	public int[] DropAmountRange = new int[2] { 1, 1 };
	public List<LootGroupVariant> Variants = new List<LootGroupVariant>();

	/// <summary>
	/// A variant drawn with a chance proportional to its weight, or null when there is none.
	/// </summary>
	public LootGroupVariant GetRandomVariant()
	{
		int totalWeight = 0;
		for (int index = 0; index < Variants.Count; index++)
			totalWeight += Variants[index].Weight;

		if (totalWeight <= 0)
			return null;

		int roll = UnityEngine.Random.Range(0, totalWeight);
		for (int index = 0; index < Variants.Count; index++)
		{
			roll -= Variants[index].Weight;
			if (roll < 0)
				return Variants[index];
		}
		return null;
	}

	/// <summary>
	/// The variant of this entity, or null.
	/// </summary>
	public LootGroupVariant GetSpecificVariant(int entityID)
	{
		return Variants.Find(variant => variant.EntityID == entityID);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write(DropAmountRange[0]);
		writer.Write(DropAmountRange[1]);
		writer.Write(Variants.Count);
		for (int index = 0; index < Variants.Count; index++)
			Variants[index].Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		DropAmountRange[0] = reader.ReadInt32();
		DropAmountRange[1] = reader.ReadInt32();
		Variants.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			LootGroupVariant variant = new LootGroupVariant();
			variant.Load(reader);
			Variants.Add(variant);
		}
	}
}
