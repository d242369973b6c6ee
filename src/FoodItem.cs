/*
 * Food whose ItemEffects drive both display and use: the effects come first in the
 * characteristics, followed by weight, expiration and description. Use applies them to the player
 * and returns false without applying them when no FPSPlayer instance exists.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Food: eating it applies its effects (satiation, morale, ...) to the player.
/// </summary>
[Serializable]
public class FoodItem : Item
{
	private byte innerVersion = 0;

	public ItemEffects MyEffects = new ItemEffects();

	public FoodItem():base()
	{
	}

	public FoodItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		FoodItem newItem = new FoodItem();

		newItem.MyEffects = MyEffects.Clone();

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		MyEffects.GetCharacteristics(ref characteristicsList);

		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Use()
	{
		if (FPSPlayer.Instance == null)
			return false;

		MyEffects.ApplyToPlayer();
		return true;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);

		// The effects follow the version byte; Load reads them back in the same order.
		MyEffects.Save(writer);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();

		MyEffects.Load(reader);
	}
}
