using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The shops and the items they sell, as a lazy singleton; a shop's ID is its category.
/// </summary>
public class ShopsManager : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<int, ShopData> ShopsMap = new Dictionary<int, ShopData>();

	#region INSTANCE
	static ShopsManager instance = null;

	public static ShopsManager S
	{
		get
		{
			if (instance == null)
			{
				createInstance();
			}

			return instance;
		}
	}

	/// <summary>
	/// Reloads in place when loaded, so existing references to S see the new data.
	/// </summary>
	public static void Reload()
	{
		if (instance != null)
		{
			instance.LoadData();
		}
		else
		{
			createInstance();
		}
	}

	static void createInstance()
	{
		instance = new ShopsManager();
		instance.LoadData();
	}
	#endregion

	public ShopData GetShopData(int shopID)
	{
		ShopData shop;
		return ShopsMap.TryGetValue(shopID, out shop) ? shop : null;
	}

	/// <summary>
	/// The item with this ID of the first shop that sells it (the shop's own item), or null.
	/// </summary>
	public Item GetAnyShopItem(int itemID)
	{
		int shopID;
		return GetAnyShopItem(itemID, out shopID);
	}

	public Item GetAnyShopItem(int itemID, out int shopID)
	{
		foreach (KeyValuePair<int, ShopData> pair in ShopsMap)
		{
			BetterList<Item> items = pair.Value.ItemsList;
			for (int index = 0; index < items.size; index++)
			{
				if (items[index].ID == itemID)
				{
					shopID = pair.Key;
					return items[index];
				}
			}
		}
		shopID = -1;
		return null;
	}

	/// <summary>
	/// The ID of the first shop that sells the item, or -1.
	/// </summary>
	public int GetItemShopDataID(int itemID)
	{
		int shopID;
		GetAnyShopItem(itemID, out shopID);
		return shopID;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.ShopsData, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ShopsMap.Count);
		foreach (KeyValuePair<int, ShopData> pair in ShopsMap)
		{
			pair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared before reading so a reload replaces the data instead of adding to it.
		ShopsMap.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			ShopData shop = new ShopData();
			shop.Load(reader);
			ShopsMap[shop.ID] = shop;
		}
	}
	#endregion
}
