using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's equipment: which inventory item sits in which slot (armour, tools, weapons, the
/// belt and the artifact slots), and which weapon slot is the selected one. An equipped item
/// keeps its slot in Item.SlotID (0 when it has none).
/// </summary>
public class InventorySlots
{
	public enum ItemSlotsEquipmentIndex
	{
		NONE = 0,
		HELMET = 1,
		ANOMALY_DETECTOR = 2,
		HEAVY_WEAPON = 3,
		VEST = 4,
		FLASHLIGHT = 5,
		LIGHT_WEAPON = 6,
		KNIFE = 7,
		PLASMA_COLLECTOR = 8,
		FARMING_TOOLS = 9,
		BOOTS = 10,
		BACKPACK = 12,
		BELT_ITEM_1 = 20,
		BELT_ITEM_7 = 26,
		ARTIFACT_1 = 40,
		ARTIFACT_7 = 46
	}

	/// <summary>
	/// The weapon slots in weapon index order.
	/// </summary>
	private static readonly int[] weaponSlots =
	{
		(int)ItemSlotsEquipmentIndex.HEAVY_WEAPON,
		(int)ItemSlotsEquipmentIndex.LIGHT_WEAPON,
		(int)ItemSlotsEquipmentIndex.KNIFE,
		(int)ItemSlotsEquipmentIndex.FLASHLIGHT
	};

	public Action<int, Item, Item> onSlotChanged;	// Slot ID, previous item, new item
	public Action onWeaponIndexChanged;

	private Dictionary<int, Item> slots = new Dictionary<int, Item>();
	private int weaponIndex = 0;

	#region Slots
	public int GetSlotID(Item.EquipmentTypes equipmentType)
	{
		switch (equipmentType)
		{
			case Item.EquipmentTypes.ANOMALY_DETECTOR: return (int)ItemSlotsEquipmentIndex.ANOMALY_DETECTOR;
			case Item.EquipmentTypes.ARTIFACT: return (int)ItemSlotsEquipmentIndex.ARTIFACT_1;
			case Item.EquipmentTypes.BELT_ITEM: return (int)ItemSlotsEquipmentIndex.BELT_ITEM_1;
			case Item.EquipmentTypes.HEAVY_WEAPON: return (int)ItemSlotsEquipmentIndex.HEAVY_WEAPON;
			case Item.EquipmentTypes.HELMET: return (int)ItemSlotsEquipmentIndex.HELMET;
			case Item.EquipmentTypes.KNIFE: return (int)ItemSlotsEquipmentIndex.KNIFE;
			case Item.EquipmentTypes.LIGHT_WEAPON: return (int)ItemSlotsEquipmentIndex.LIGHT_WEAPON;
			case Item.EquipmentTypes.VEST: return (int)ItemSlotsEquipmentIndex.VEST;
			case Item.EquipmentTypes.FLASHLIGHT: return (int)ItemSlotsEquipmentIndex.FLASHLIGHT;
			case Item.EquipmentTypes.PLASMA_COLLECTOR: return (int)ItemSlotsEquipmentIndex.PLASMA_COLLECTOR;
			case Item.EquipmentTypes.FARMING_TOOLS: return (int)ItemSlotsEquipmentIndex.FARMING_TOOLS;
			case Item.EquipmentTypes.BOOTS: return (int)ItemSlotsEquipmentIndex.BOOTS;
			case Item.EquipmentTypes.BACKPACK: return (int)ItemSlotsEquipmentIndex.BACKPACK;
		}
		return -1;
	}

	/// <summary>
	/// Whether the slot takes items of this equipment type (belt and artifact slots are ranges).
	/// </summary>
	private bool fits(Item item, int slotID)
	{
		if (item.EquipmentType == Item.EquipmentTypes.BELT_ITEM)
			return slotID >= (int)ItemSlotsEquipmentIndex.BELT_ITEM_1 && slotID <= (int)ItemSlotsEquipmentIndex.BELT_ITEM_7;
		if (item.EquipmentType == Item.EquipmentTypes.ARTIFACT)
			return slotID >= (int)ItemSlotsEquipmentIndex.ARTIFACT_1 && slotID <= (int)ItemSlotsEquipmentIndex.ARTIFACT_7;
		return slotID > 0 && slotID == GetSlotID(item.EquipmentType);
	}

	private static bool isSlot(int slotID)
	{
		return slotID >= (int)ItemSlotsEquipmentIndex.HELMET && slotID <= (int)ItemSlotsEquipmentIndex.BACKPACK && slotID != 11
			|| slotID >= (int)ItemSlotsEquipmentIndex.BELT_ITEM_1 && slotID <= (int)ItemSlotsEquipmentIndex.BELT_ITEM_7
			|| slotID >= (int)ItemSlotsEquipmentIndex.ARTIFACT_1 && slotID <= (int)ItemSlotsEquipmentIndex.ARTIFACT_7;
	}

	public Item GetItemForSlot(int slotID)
	{
		Item item;
		return slots.TryGetValue(slotID, out item) ? item : null;
	}

	public Item GetItemForSlot(Item.EquipmentTypes equipmentType)
	{
		return GetItemForSlot(GetSlotID(equipmentType));
	}

	public bool IsItemEquipped(Item item, out int slotID)
	{
		foreach (KeyValuePair<int, Item> pair in slots)
		{
			if (pair.Value == item)
			{
				slotID = pair.Key;
				return true;
			}
		}
		slotID = -1;
		return false;
	}

	public bool IsItemEquipped(int itemID)
	{
		foreach (KeyValuePair<int, Item> pair in slots)
		{
			if (pair.Value.ID == itemID)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Puts the item into the slot, taking out the item that was there and moving the item from
	/// any other slot. Without bForce the slot must be one of the item's equipment type.
	/// </summary>
	public void InsertItem(Item item, int slotID, bool bForce = false)
	{
		if (item == null || (!bForce && !fits(item, slotID)))
			return;

		Item previous = GetItemForSlot(slotID);
		if (previous == item)
			return;

		RemoveItem(item);
		if (previous != null)
		{
			slots.Remove(slotID);
			previous.SlotID = 0;
			previous.UnEquip();
		}

		slots[slotID] = item;
		item.SlotID = slotID;
		item.Equip();

		if (onSlotChanged != null)
			onSlotChanged(slotID, previous, item);
	}

	public void RemoveItem(Item item)
	{
		int slotID;
		if (item == null || !IsItemEquipped(item, out slotID))
			return;

		slots.Remove(slotID);
		item.SlotID = 0;
		item.UnEquip();

		if (onSlotChanged != null)
			onSlotChanged(slotID, item, null);
	}

	public void Reset()
	{
		foreach (KeyValuePair<int, Item> pair in slots)
			pair.Value.SlotID = 0;

		slots.Clear();
		weaponIndex = 0;
	}

	/// <summary>
	/// Rebuilds the slots from the SlotIDs of the player's inventory items (after loading).
	/// </summary>
	public void ReEquipItems()
	{
		slots.Clear();

		ItemsStorage inventory = GameClient.player.Inventory;
		for (int index = 0; index < inventory.ItemsCount; index++)
		{
			Item item = inventory[index];
			if (item.SlotID <= 0)
				continue;

			if (!isSlot(item.SlotID) || slots.ContainsKey(item.SlotID))
			{
				item.SlotID = 0;
				continue;
			}

			slots.Add(item.SlotID, item);
			if (onSlotChanged != null)
				onSlotChanged(item.SlotID, null, item);
		}
		GameClient.player.PlayerData.ResetCharacteristics();
	}
	#endregion

	#region Weapons
	public int WeaponsCount
	{
		get { return weaponSlots.Length; }
	}

	public int WeaponSlotID
	{
		get { return weaponSlots[weaponIndex]; }
	}

	public int GetWeaponIndex()
	{
		return weaponIndex;
	}

	/// <summary>
	/// The weapon in the weapon slot of this index, or null.
	/// </summary>
	public WeaponItem GetWeapon(int index)
	{
		if (index < 0 || index >= weaponSlots.Length)
			return null;
		return GetItemForSlot(weaponSlots[index]) as WeaponItem;
	}

	/// <summary>
	/// Selects the equipped weapon (null selects none) and takes it in hand.
	/// </summary>
	public void SetWeapon(WeaponItem weapon)
	{
		if (weapon != null)
		{
			int index = Array.IndexOf(weaponSlots, weapon.SlotID);
			if (index < 0)
				return;

			weaponIndex = index;
			GameClient.player.PlayerData.WeaponIndex = index;
		}

		if (FPSPlayer.Instance != null)
			FPSPlayer.Instance.SwitchWeapon(weapon);

		if (onWeaponIndexChanged != null)
			onWeaponIndexChanged();
	}

	/// <summary>
	/// Sets the selected weapon index without taking the weapon in hand (restoring a saved index).
	/// </summary>
	public void ForceWeaponIndex(int index)
	{
		weaponIndex = Mathf.Clamp(index, 0, weaponSlots.Length - 1);
	}
	#endregion
}
