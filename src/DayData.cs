using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// The bonuses for surviving one day: amounts by DayBonusIdentifiers ID; and the day's offers that
/// the purgatory sells for skill points.
/// </summary>
public class DayData : ISerializable
{
	private const string SKILL_POINTS_BONUS = "SKILL_POINTS";

	private byte version = 0;

	public Dictionary<int, int> Bonuses = new Dictionary<int, int>();
	public List<DayShopData> ShopItems = new List<DayShopData>();

	public int GetSkillPoints()
	{
		int amount;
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
		writer.Write(ShopItems.Count);
		foreach (DayShopData offer in ShopItems)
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
			Bonuses[id] = reader.ReadInt32();
		}
		ShopItems.Clear();
		count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			DayShopData offer = new DayShopData();
			offer.Load(reader);
			ShopItems.Add(offer);
		}
	}
}
