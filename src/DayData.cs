/*
 * Holds one day's bonus amounts and shop offers. Save writes the version byte, then the bonus
 * count with key/value pairs, then the offer count with each offer's own record. Load reads them
 * in the same order and replaces both collections.
 */
using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// The bonuses for surviving one day: amounts by DayBonusIdentifiers ID; and the purgatory's offers
/// on that day.
/// </summary>
public class DayData : ISerializable
{
	private const string SKILL_POINTS_BONUS = "SKILL_POINTS";

	private byte version = 0;

	public Dictionary<int, int> Bonuses = new Dictionary<int, int>();
	public List<DayShopData> ShopOffers = new List<DayShopData>();

	public int GetSkillPoints()
	{
		int amount;
		// Looks up the ID that DayBonusIdentifiers maps to the name SKILL_POINTS; a day without
		// that entry gives 0.
		return Bonuses.TryGetValue(DayBonusIdentifiers.S.FindIDByValue(SKILL_POINTS_BONUS), out amount) ? amount : 0;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(Bonuses.Count);
		foreach (KeyValuePair<int, int> pair in Bonuses)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}
		writer.Write(ShopOffers.Count);
		foreach (DayShopData offer in ShopOffers)
		{
			offer.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		Bonuses.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			int id = reader.ReadInt32();
			// Indexer assignment keeps the last value for a repeated ID instead of throwing.
			Bonuses[id] = reader.ReadInt32();
		}
		ShopOffers.Clear();
		count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			DayShopData offer = new DayShopData();
			offer.Load(reader);
			ShopOffers.Add(offer);
		}
	}
}
