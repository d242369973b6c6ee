/*
 * One in-app purchase. It is either an amount of a single item or a set of nested containers,
 * priced in real money through a market product or in skill points, and limited to a set of game
 * modes. TotalWeight walks the nested containers recursively, and Save and Load write each
 * container in full inside its parent.
 */
using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// An in-app purchase: an item (Amount of it) or a set of other containers, sold on the store's
/// market (ProductID at Price) or for skill points.
/// </summary>
public class IAPContainer : ISerializable
{
	private byte version = 0;

	public int ID = -1;
	public EntityTypes Type = EntityTypes.ITEM;
	public int EntityID = -1;
	public int Amount = 1;
	public CurrencyTypes CurrencyType = CurrencyTypes.REAL_MONEY;
	public int CostInSkillPoints = 0;
	public string ProductID = string.Empty;	// The market's product
	public double Price = 0;	// The market price
	public string IconName = string.Empty;
	public List<IAPContainer> SetItems = new List<IAPContainer>();
	public HashSet<GameModes> SupportedGameModes = new HashSet<GameModes>();

	public enum EntityTypes
	{
		ITEM,
		SET
	}

	public enum CurrencyTypes
	{
		REAL_MONEY,
		SKILL_POINTS
	}

	public string Title
	{
		get { return Locale.Instance.Get("IAP/" + IAPIdentifiers.S.GetValue(ID), string.Empty); }
	}

	/// <summary>
	/// The weight of all it gives, in grams.
	/// </summary>
	public int TotalWeight
	{
		get
		{
			int weight = 0;
			// A set adds up its children's weights recursively and ignores its own EntityID and
			// Amount; children weighing 500 and 300 give 800.
			if (Type == EntityTypes.SET)
			{
				for (int index = 0; index < SetItems.Count; index++)
					weight += SetItems[index].TotalWeight;
			}
			else
			{
				// Shop items are looked up first, and artifacts only when no shop has the ID. An
				// ID found in neither leaves the weight at 0; a 250 g item with Amount 4 gives
				// 1000.
				Item item = ShopsManager.S.GetAnyShopItem(EntityID);
				if (item == null)
					item = ArtifactsDescriptions.S.GetItemByID(EntityID);
				if (item != null)
					weight = item.Weight * Amount;
			}
			return weight;
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		// The enums are written as single bytes, so Load casts bytes back to them.
		writer.Write((byte)Type);
		writer.Write(EntityID);
		writer.Write(Amount);
		writer.Write((byte)CurrencyType);
		writer.Write(CostInSkillPoints);
		writer.Write(ProductID);
		writer.Write(Price);
		writer.Write(IconName);
		// The count is written first, then each nested container in full. Load clears SetItems and
		// rebuilds it in the same order.
		writer.Write(SetItems.Count);
		for (int index = 0; index < SetItems.Count; index++)
			SetItems[index].Save(writer);
		DataLists.SaveModes(writer, SupportedGameModes);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		Type = (EntityTypes)reader.ReadByte();
		EntityID = reader.ReadInt32();
		Amount = reader.ReadInt32();
		CurrencyType = (CurrencyTypes)reader.ReadByte();
		CostInSkillPoints = reader.ReadInt32();
		ProductID = reader.ReadString();
		Price = reader.ReadDouble();
		IconName = reader.ReadString();
		SetItems.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			IAPContainer container = new IAPContainer();
			container.Load(reader);
			SetItems.Add(container);
		}
		DataLists.LoadModes(reader, SupportedGameModes);
	}
}
