/*
 * Holds one shop's ID and the items it sells, and writes them in a fixed order: a version byte,
 * the ID, the item count, then each item's type and type index ahead of its own data. Load reads
 * that order back, so ItemsFactory can create the right item subclass before the item loads
 * itself.
 */
using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// A shop: the items it sells. Its ID is its category.
/// </summary>
public class ShopData : ISerializable
{
	private byte version = 0;

	public int ID = -1;
	public BetterList<Item> ItemsList = new BetterList<Item>();

	public enum Categories
	{
		EQUIPMENT,
		WEAPONS,
		RESOURCES,
		ARTIFACTS,
		BANK
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write(ItemsList.size);
		for (int index = 0; index < ItemsList.size; index++)
		{
			Item item = ItemsList[index];
			writer.Write((int)item.Type);
			writer.Write(item.TypeIndex);
			item.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		// Clearing first makes a repeated load replace the list instead of appending to it.
		ItemsList.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			Item.Types type = (Item.Types)reader.ReadInt32();
			int typeIndex = reader.ReadInt32();
			Item item = ItemsFactory.CreateItem(type, typeIndex);
			item.Load(reader);
			ItemsList.Add(item);
		}
	}
}
