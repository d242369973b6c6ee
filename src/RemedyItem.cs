/*
 * A remedy item whose clone, use and binary form extend the base Item: its own cooldown and
 * effects are written after the base data, behind a version byte of their own.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A remedy: using it applies its effects to the player, then it rests for CooldownTime seconds.
/// </summary>
[Serializable]
public class RemedyItem : Item
{
	private byte innerVersion = 0;

	public float CooldownTime = 0f;	// Seconds
	public ItemEffects MyEffects = new ItemEffects();

	public RemedyItem():base()
	{
	}

	public RemedyItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		RemedyItem newItem = new RemedyItem();

		newItem.CooldownTime = CooldownTime;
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
		PlayerData data = GameClient.player.PlayerData;
		// Any cooldown end time of 0 or more blocks use, as does a missing FPSPlayer instance;
		// either way nothing is applied or registered and the result is false.
		if (FPSPlayer.Instance == null || data.GetItemCooldownEndTime(ID) >= 0f)
			return false;

		MyEffects.ApplyToPlayer();
		data.RegisterItemCooldown(ID, CooldownTime);
		return true;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		// Load reads in the same order: the base data, then this byte, then the cooldown and the
		// effects.
		writer.Write(innerVersion);

		writer.Write(CooldownTime);
		MyEffects.Save(writer);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();

		CooldownTime = reader.ReadSingle();
		MyEffects.Load(reader);
	}
}
