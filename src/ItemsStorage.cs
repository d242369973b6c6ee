using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// A set of items with a weight limit: the player's inventory and warehouse, chests, construction
/// storages. Stackable items of one ID share one stack; an item whose amount drops to 0 leaves the
/// storage. A negative WeightLimit means no limit.
/// </summary>
public class ItemsStorage : ISerializable
{
	private byte version = 0;

	public int ServerID = -1;
	public int WeightLimit = int.MaxValue;	// In grams
	public float ExpirationRateMultiplicator = 0f;	// Items kept here expire slower by this factor
	public bool bNoExpiration = false;
	public bool bWithdrawalOnly = false;
	public bool bStoveWarehouse = false;

	public Action onChange;
	public Action<int, int> onItemAdded;	// Item ID, added amount

	private List<Item> items = new List<Item>();
	private Dictionary<int, List<Item>> itemsByID = new Dictionary<int, List<Item>>();
	private Dictionary<Item.Types, List<Item>> itemsByType = new Dictionary<Item.Types, List<Item>>();
	private int currentWeight = 0;
	private int locksCount = 0;
	private bool bChangedWhileLocked = false;

	public enum AdditionStatus
	{
		ADDED,
		ADDED_PARTIALLY,
		NOT_ENOUGH_SPACE
	}

	#region Queries
	public int CurrentWeight
	{
		get { return currentWeight; }
	}

	public int ItemsCount
	{
		get { return items.Count; }
	}

	public Item this[int index]
	{
		get { return items[index]; }
	}

	/// <summary>
	/// The storage's own list of the items with this ID (it changes with the storage), or null.
	/// </summary>
	public List<Item> GetItemsByID(int itemID)
	{
		List<Item> list;
		return itemsByID.TryGetValue(itemID, out list) ? list : null;
	}

	/// <summary>
	/// The storage's own list of the items of this type (it changes with the storage), or null.
	/// </summary>
	public List<Item> GetItemsByType(Item.Types type)
	{
		List<Item> list;
		return itemsByType.TryGetValue(type, out list) ? list : null;
	}

	/// <summary>
	/// A new list of the items of this type and type index, or null when there is none.
	/// </summary>
	public List<Item> GetItems(Item.Types type, int typeIndex)
	{
		List<Item> typeItems = GetItemsByType(type);
		if (typeItems == null)
			return null;

		List<Item> result = typeItems.FindAll(item => item.TypeIndex == typeIndex);
		return result.Count > 0 ? result : null;
	}

	public int GetTotalAmount(int itemID)
	{
		int total = 0;
		List<Item> list = GetItemsByID(itemID);
		if (list != null)
		{
			for (int index = 0; index < list.Count; index++)
				total += list[index].Amount;
		}
		return total;
	}

	public bool IsEnoughSpace(Item item)
	{
		return IsEnoughSpace(item, item.Amount);
	}

	private bool IsEnoughSpace(Item item, int amount)
	{
		return WeightLimit < 0 || currentWeight + (long)item.Weight * amount <= WeightLimit;
	}

	/// <summary>
	/// How many units of the item the free weight holds.
	/// </summary>
	private int fittingAmount(Item item, int amount)
	{
		if (item.Weight <= 0 || IsEnoughSpace(item, amount))
			return amount;
		return (int)Math.Max(0, (WeightLimit - currentWeight) / item.Weight);
	}
	#endregion

	#region Addition and removal
	public AdditionStatus AddItem(Item item, bool bModifyItem = false)
	{
		Item outItem;
		return AddItem(item, out outItem, bModifyItem);
	}

	/// <summary>
	/// Adds a copy of the item, as many units as fit. With bModifyItem the added units are taken
	/// from the given item (its amount goes down, so it leaves its own storage when emptied).
	/// outItem is the stack that received the units; a new stack gets a server ID from the generator.
	/// </summary>
	public AdditionStatus AddItem(Item item, out Item outItem, bool bModifyItem, Func<int> serverIDGenerator = null)
	{
		outItem = null;
		int amount = item.Amount;
		if (amount <= 0)
			return AdditionStatus.ADDED;

		int added = fittingAmount(item, amount);
		if (added <= 0)
			return AdditionStatus.NOT_ENOUGH_SPACE;

		Item copy = item.Clone();
		copy.SlotID = 0;
		if (serverIDGenerator != null)
			copy.ServerID = serverIDGenerator();

		outItem = store(copy, added);

		if (bModifyItem)
			item.Amount -= added;

		return added < amount ? AdditionStatus.ADDED_PARTIALLY : AdditionStatus.ADDED;
	}

	/// <summary>
	/// Adds an item that is already a copy (it is stored as it is, in no slot, unless it joins a stack).
	/// </summary>
	public AdditionStatus AddClonedItem(Item item, int amount)
	{
		int added = fittingAmount(item, amount);
		if (added <= 0)
			return AdditionStatus.NOT_ENOUGH_SPACE;

		item.SlotID = 0;
		store(item, added);
		return added < amount ? AdditionStatus.ADDED_PARTIALLY : AdditionStatus.ADDED;
	}

	/// <summary>
	/// Moves the item from the source storage into this one. When space is not expected to be
	/// enough, as many units as fit are moved and the rest stays in the source.
	/// </summary>
	public Item MoveItem(Item item, ItemsStorage source, out AdditionStatus status, bool bEnoughSpaceExpected)
	{
		int amount = item.Amount;
		int moved = bEnoughSpaceExpected ? (IsEnoughSpace(item) ? amount : 0) : fittingAmount(item, amount);
		if (moved <= 0)
		{
			status = AdditionStatus.NOT_ENOUGH_SPACE;
			return null;
		}

		Item copy = item.Clone();
		copy.SlotID = 0;
		Item result = store(copy, moved);

		item.Amount -= moved;

		status = moved < amount ? AdditionStatus.ADDED_PARTIALLY : AdditionStatus.ADDED;
		return result;
	}

	/// <summary>
	/// Puts the item in with this amount: joined to a stack of the same kind, or as a new entry.
	/// Expiring items start expiring here.
	/// </summary>
	private Item store(Item item, int amount)
	{
		if (item.Expires)
			item.Activate();

		Item stack = findStack(item);
		if (stack != null)
		{
			stack.Amount += amount;
		}
		else
		{
			stack = item;
			stack.Amount = amount;
			items.Add(stack);
			addToMap(itemsByID, stack.ID, stack);
			addToMap(itemsByType, stack.Type, stack);
			currentWeight += stack.Weight * amount;
			stack.OnAmountChange += onItemAmountChange;
			notifyChange();
		}

		if (onItemAdded != null)
			onItemAdded(item.ID, amount);
		return stack;
	}

	private Item findStack(Item item)
	{
		if (!item.AlwaysStacks || item.Expires)
			return null;

		List<Item> sameItems = GetItemsByID(item.ID);
		if (sameItems != null)
		{
			for (int index = 0; index < sameItems.Count; index++)
			{
				Item other = sameItems[index];
				if (other.AlwaysStacks && !other.Expires && other.Type == item.Type && other.TypeIndex == item.TypeIndex)
					return other;
			}
		}
		return null;
	}

	private void onItemAmountChange(Item item, int prevAmount, int newAmount)
	{
		currentWeight += item.Weight * (newAmount - prevAmount);
		if (newAmount <= 0)
			remove(item);
		notifyChange();
	}

	private void remove(Item item)
	{
		if (!items.Remove(item))
			return;

		item.OnAmountChange -= onItemAmountChange;
		removeFromMap(itemsByID, item.ID, item);
		removeFromMap(itemsByType, item.Type, item);
		currentWeight -= item.Weight * Math.Max(item.Amount, 0);
	}

	public void Clear()
	{
		for (int index = items.Count - 1; index >= 0; index--)
			items[index].OnAmountChange -= onItemAmountChange;

		items.Clear();
		itemsByID.Clear();
		itemsByType.Clear();
		currentWeight = 0;
		notifyChange();
	}

	private static void addToMap<TKey>(Dictionary<TKey, List<Item>> map, TKey key, Item item)
	{
		List<Item> list;
		if (!map.TryGetValue(key, out list))
		{
			list = new List<Item>();
			map.Add(key, list);
		}
		list.Add(item);
	}

	private static void removeFromMap<TKey>(Dictionary<TKey, List<Item>> map, TKey key, Item item)
	{
		List<Item> list;
		if (map.TryGetValue(key, out list))
		{
			list.Remove(item);
			if (list.Count == 0)
				map.Remove(key);
		}
	}
	#endregion

	#region Change notification
	/// <summary>
	/// While locked, changes are gathered and onChange is raised once by the last Unlock.
	/// </summary>
	public void Lock()
	{
		locksCount++;
	}

	public void Unlock()
	{
		if (locksCount > 0 && --locksCount == 0 && bChangedWhileLocked)
		{
			bChangedWhileLocked = false;
			if (onChange != null)
				onChange();
		}
	}

	private void notifyChange()
	{
		if (locksCount > 0)
			bChangedWhileLocked = true;
		else if (onChange != null)
			onChange();
	}
	#endregion

	#region Serialization
	public virtual void Save(BinaryWriter writer)
	{
		writer.Write(version);

		writer.Write(ServerID);
		writer.Write(WeightLimit);
		writer.Write(ExpirationRateMultiplicator);
		writer.Write(bNoExpiration);
		writer.Write(bWithdrawalOnly);
		writer.Write(bStoveWarehouse);

		writer.Write(items.Count);
		for (int index = 0; index < items.Count; index++)
		{
			Item item = items[index];
			writer.Write((int)item.Type);
			writer.Write(item.TypeIndex);
			item.Save(writer);
		}
	}

	public virtual void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		ServerID = reader.ReadInt32();
		WeightLimit = reader.ReadInt32();
		ExpirationRateMultiplicator = reader.ReadSingle();
		bNoExpiration = reader.ReadBoolean();
		bWithdrawalOnly = reader.ReadBoolean();
		bStoveWarehouse = reader.ReadBoolean();

		Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			Item.Types type = (Item.Types)reader.ReadInt32();
			int typeIndex = reader.ReadInt32();
			Item item = ItemsFactory.CreateItem(type, typeIndex);
			item.Load(reader);

			items.Add(item);
			addToMap(itemsByID, item.ID, item);
			addToMap(itemsByType, item.Type, item);
			currentWeight += item.Weight * item.Amount;
			item.OnAmountChange += onItemAmountChange;
		}
	}
	#endregion
}
