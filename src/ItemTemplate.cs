using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// A template that makes varied items: a shop item whose resistances (for armour) are drawn from
/// ranges.
/// </summary>
public class ItemTemplate : ISerializable
{
	private byte version = 0;

	public int ID = -1;
	public int ItemID = -1;
	public List<ResistanceTemplate> Resistances = new List<ResistanceTemplate>();

	/// <summary>
	/// A new item of the template (null when its shop item is unknown).
	/// </summary>
	public Item GenerateItem(Player player)
	{
		Item shopItem = ShopsManager.S.GetAnyShopItem(ItemID);
		if (shopItem == null)
			return null;

		Item item = shopItem.Clone();
		item.ShopInfo = null;

		ArmorItem armor = item as ArmorItem;
		if (armor != null && Resistances.Count > 0)
		{
			armor.Resistances.Clear();
			for (int index = 0; index < Resistances.Count; index++)
			{
				ResistanceTemplate template = Resistances[index];
				int percent = UnityEngine.Random.Range(template.PercentRange[0], template.PercentRange[1] + 1);
				armor.Resistances.Add(new Resistance(template.Type, percent));
			}
		}
		return item;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write(ItemID);
		writer.Write(Resistances.Count);
		for (int index = 0; index < Resistances.Count; index++)
			Resistances[index].Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		ItemID = reader.ReadInt32();
		Resistances.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			ResistanceTemplate template = new ResistanceTemplate();
			template.Load(reader);
			Resistances.Add(template);
		}
	}
}
