/*
 * Armour held as an inventory item. Its durability, wear rate, resistance loss, extra artifact
 * slots and resistances are copied on clone, listed as characteristics, reset by Repair and
 * written and read in one fixed order. IsBroken and DamageFactor both derive from Durability, and
 * equipping or unequipping resets the local player's characteristics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Armour: it resists the damage types of its Resistances and wears by DurabilityPerTakenDamage (1 is new);
/// below the armour threshold its resistances fall by ResistancesDecreaseFactor.
/// </summary>
[Serializable]
public class ArmorItem : Item
{
	private byte innerVersion = 0;

	public float Durability = 1f;
	public float DurabilityPerTakenDamage = 0f;
	public float ResistancesDecreaseFactor = 0f;
	public int AdditionalArtifactSlots = 0;
	public List<Resistance> Resistances = new List<Resistance>();

	public ArmorItem():base()
	{
	}

	public ArmorItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	/// <summary>
	/// Each Resistance is rebuilt from its type and percent, so the clone's list shares no entries
	/// with this one.
	/// </summary>
	protected override Item cloneItem()
	{
		ArmorItem newItem = new ArmorItem();

		newItem.Durability = Durability;
		newItem.DurabilityPerTakenDamage = DurabilityPerTakenDamage;
		newItem.ResistancesDecreaseFactor = ResistancesDecreaseFactor;
		newItem.AdditionalArtifactSlots = AdditionalArtifactSlots;
		for (int index = 0; index < Resistances.Count; index++)
			newItem.Resistances.Add(new Resistance(Resistances[index].Type, Resistances[index].Percent));

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		// Durability is a fraction, so 0.874 is rounded and shown as 87%.
		ItemCharacteristic durabilityCharacteristic = new ItemCharacteristic(Locale.Instance.Get("UI/Characteristics/Durability"), Mathf.RoundToInt(Durability * 100f) + "%");
		characteristicsList.Add(durabilityCharacteristic);

		for (int index = 0; index < Resistances.Count; index++)
		{
			Resistance resistance = Resistances[index];
			// The shown percent is cut by ResistancesDecreaseFactor: a percent of 40 with a factor
			// of 0.25 shows as 30%.
			int percent = Mathf.RoundToInt(resistance.Percent * (1f - ResistancesDecreaseFactor));
			characteristicsList.Add(new ItemCharacteristic(Locale.Instance.Get("UI/Characteristics/Resistances/" + resistance.Type), percent + "%"));
		}

		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool IsBroken
	{
		// The threshold setting is a percentage, so a threshold of 20 makes armour at durability
		// 0.2 or lower broken.
		get { return Durability <= GameSettings.S.ArmorDurabilityThreshold / 100f; }
	}

	public override float DamageFactor
	{
		get { return 1f - Durability; }
	}

	public bool HasResist(Debuffs.DamageType damageType)
	{
		for (int index = 0; index < Resistances.Count; index++)
		{
			// Only a positive percent counts, and it is the stored percent, not the one reduced by
			// ResistancesDecreaseFactor.
			if (Resistances[index].Type == damageType && Resistances[index].Percent > 0)
				return true;
		}
		return false;
	}

	public override void Equip()
	{
		GameClient.player.PlayerData.ResetCharacteristics();
	}

	public override void UnEquip()
	{
		GameClient.player.PlayerData.ResetCharacteristics();
	}

	public override bool Repair()
	{
		// Restores full durability and removes the resistance loss, and always returns true.
		Durability = 1f;
		ResistancesDecreaseFactor = 0f;
		return true;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);

		writer.Write(Durability);
		writer.Write(DurabilityPerTakenDamage);
		writer.Write(ResistancesDecreaseFactor);
		writer.Write(AdditionalArtifactSlots);

		// The count goes first so Load knows how many resistances follow, and Load must read every
		// field in this exact order.
		writer.Write(Resistances.Count);
		for (int index = 0; index < Resistances.Count; index++)
			Resistances[index].Save(writer);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();

		Durability = reader.ReadSingle();
		DurabilityPerTakenDamage = reader.ReadSingle();
		ResistancesDecreaseFactor = reader.ReadSingle();
		AdditionalArtifactSlots = reader.ReadInt32();

		// Cleared first so loading into an existing item replaces its resistances instead of
		// adding to them.
		Resistances.Clear();
		int resistancesCount = reader.ReadInt32();
		for (int index = 0; index < resistancesCount; index++)
		{
			Resistance resistance = new Resistance();
			resistance.Load(reader);
			Resistances.Add(resistance);
		}
	}
}
