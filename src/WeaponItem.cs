/*
 * Models a weapon or tool item whose wear, fuel value and installed modifiers travel through
 * cloning and binary save and load. Durability starts at 1, Repair sets it back to 1, and the item
 * counts as broken once it reaches 0 or below; DamageFactor is its complement. Modifiers sit in a
 * dictionary keyed by modifier type, so a weapon holds at most one of each type. Save writes the
 * base data, a version byte, the scalar fields, then a modifier count and each modifier; Load
 * reads them in the same order, so the two must change together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A weapon or tool: it wears by DurabilityPerAttack (1 is new, 0 broken), carries modifiers and, with
/// ThermalPower, burns as fuel.
/// </summary>
[Serializable]
public class WeaponItem : Item
{
	/// <summary>
	/// Written right after the base item's data as a format marker.
	/// </summary>
	private byte innerVersion = 0;

	public Types WeaponType = Types.NONE;
	public float Durability = 1f;
	public float DurabilityPerAttack = 0f;
	public float SpecialEffectDurabilityCost = 0f;
	public float ThermalPower = 0f;
	private Dictionary<WeaponModifierItem.Types, WeaponModifierItem> modifiers = new Dictionary<WeaponModifierItem.Types, WeaponModifierItem>();

	public WeaponItem():base()
	{
	}

	public WeaponItem(Item.Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		WeaponItem newItem = new WeaponItem();

		newItem.WeaponType = WeaponType;
		newItem.Durability = Durability;
		newItem.DurabilityPerAttack = DurabilityPerAttack;
		newItem.SpecialEffectDurabilityCost = SpecialEffectDurabilityCost;
		newItem.ThermalPower = ThermalPower;
		// Each copy gets its own new dictionary, and each entry goes through the modifier's Clone.
		foreach (KeyValuePair<WeaponModifierItem.Types, WeaponModifierItem> pair in modifiers)
			newItem.modifiers.Add(pair.Key, (WeaponModifierItem)pair.Value.Clone());

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		// Shown as a rounded percent: Durability 0.736 gives 73.6, which rounds to "74%".
		ItemCharacteristic durabilityCharacteristic = new ItemCharacteristic(Locale.Instance.Get("UI/Characteristics/Durability"), Mathf.RoundToInt(Durability * 100f) + "%");
		characteristicsList.Add(durabilityCharacteristic);

		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool IsBroken
	{
		// Using less-or-equal means a value pushed below 0 still counts as broken.
		get { return Durability <= 0f; }
	}

	public override float DamageFactor
	{
		// Durability 0.25 gives a factor of 0.75.
		get { return 1f - Durability; }
	}

	public float RealThermalPower
	{
		get { return FirewoodItem.GetRealThermalPower(ThermalPower); }
	}

	public static bool IsMeleeWeapon(Types weaponType)
	{
		// NONE counts as melee, so an untyped weapon is treated as melee; FISHING_ROD and FIREARM
		// are not.
		return weaponType == Types.NONE || weaponType == Types.MELEE || weaponType == Types.AXE ||
			weaponType == Types.PICKAXE || weaponType == Types.STICK || weaponType == Types.FLASHLIGHT;
	}

	/// <summary>
	/// A weapon is used only as fuel.
	/// </summary>
	public override bool Use()
	{
		return FirewoodItem.Feed(ThermalPower);
	}

	public override bool Repair()
	{
		Durability = 1f;
		return true;
	}

	public override void Equip()
	{
		if (FPSPlayer.Instance != null)
			FPSPlayer.Instance.SynchronizeWeapons();
	}

	public override void UnEquip()
	{
		if (FPSPlayer.Instance != null)
			FPSPlayer.Instance.SynchronizeWeapons();
	}

	public WeaponModifierItem GetModifier(WeaponModifierItem.Types modifierType)
	{
		WeaponModifierItem modifier;
		return modifiers.TryGetValue(modifierType, out modifier) ? modifier : null;
	}

	/// <summary>
	/// Installs one unit of the modifier; false when one of its type is already installed.
	/// </summary>
	public bool InstallModifier(WeaponModifierItem modifier)
	{
		// A second modifier of a type already held is refused, and the installed one stays.
		if (modifiers.ContainsKey(modifier.ModifierType))
			return false;

		// The stored modifier is a clone with Amount 1 and SlotID 0, so this method never changes
		// the caller's object.
		WeaponModifierItem installed = (WeaponModifierItem)modifier.Clone();
		installed.Amount = 1;
		installed.SlotID = 0;
		modifiers.Add(modifier.ModifierType, installed);
		return true;
	}

	/// <summary>
	/// Takes the modifier of this type off the weapon; null when there is none.
	/// </summary>
	public WeaponModifierItem RemoveModifier(WeaponModifierItem.Types modifierType)
	{
		WeaponModifierItem modifier = GetModifier(modifierType);
		if (modifier != null)
			modifiers.Remove(modifierType);
		return modifier;
	}

	public new enum Types
	{
		NONE,
		MELEE,
		AXE,
		PICKAXE,
		STICK,
		FLASHLIGHT,
		FISHING_ROD,
		FIREARM
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);

		writer.Write((int)WeaponType);
		writer.Write(Durability);
		writer.Write(DurabilityPerAttack);
		writer.Write(SpecialEffectDurabilityCost);
		writer.Write(ThermalPower);

		// The count goes first so that Load knows how many modifiers to read.
		writer.Write(modifiers.Count);
		foreach (KeyValuePair<WeaponModifierItem.Types, WeaponModifierItem> pair in modifiers)
			pair.Value.Save(writer);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();

		WeaponType = (Types)reader.ReadInt32();
		Durability = reader.ReadSingle();
		DurabilityPerAttack = reader.ReadSingle();
		SpecialEffectDurabilityCost = reader.ReadSingle();
		ThermalPower = reader.ReadSingle();

		// Cleared first, so loading into an existing item replaces its modifiers instead of
		// merging them. Indexer assignment keeps the last modifier when the data repeats a type.
		modifiers.Clear();
		int modifiersCount = reader.ReadInt32();
		for (int index = 0; index < modifiersCount; index++)
		{
			// Created as a weapon-modifier item, then filled by its own Load.
			WeaponModifierItem modifier = new WeaponModifierItem(Item.Types.WEAPON_MODIFIER);
			modifier.Load(reader);
			modifiers[modifier.ModifierType] = modifier;
		}
	}
}
