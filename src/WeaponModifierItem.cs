/*
 * Describes a weapon modifier item whose ModifierType, SIGHT by default, decides which slot of a
 * weapon it fills. Cloning sets only ModifierType on top of what the base does. Save and Load add
 * a version byte and then the type after the base item data, and they read back in that same
 * order.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A weapon modifier: installed on a weapon, one of each type.
/// </summary>
[Serializable]
public class WeaponModifierItem : Item
{
	private byte innerVersion = 0;

	public Types ModifierType = Types.SIGHT;

	public WeaponModifierItem():base()
	{
	}

	public WeaponModifierItem(Item.Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		WeaponModifierItem newItem = new WeaponModifierItem();

		newItem.ModifierType = ModifierType;

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public new enum Types
	{
		SIGHT,
		SILENCER,
		MAGAZINE,
		BARREL,
		STOCK
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);

		// Stored as an int, so reordering Types changes what saved data loads as.
		writer.Write((int)ModifierType);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();

		ModifierType = (Types)reader.ReadInt32();
	}
}
