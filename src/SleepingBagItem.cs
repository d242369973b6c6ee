/*
 * A sleeping bag item whose sleep values are copied into a new SleepSettingsData on each use and
 * passed to FPSPlayer.Instance.Sleep, and Use returns that call's result. cloneItem copies every
 * field. GetCharacteristics shows durability as a rounded percentage before weight, expiration and
 * description. Save and Load handle the fields in one fixed order after the base item's data.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A sleeping bag: using it puts the player to sleep with these settings; each use wears it by
/// DurabilityPerUse (1 is new).
/// </summary>
[Serializable]
public class SleepingBagItem : Item
{
	private byte innerVersion = 0;

	/// <summary>
	/// Durability is 1 for a new bag; GetCharacteristics rounds it times 100, so 0.756 shows as
	/// 76%.
	/// </summary>
	public float Durability = 1f;
	public float DurabilityPerUse = 0f;
	public int SleepingHours = 8;
	public float HitPointsRecovery = 0f;
	public float MaxHitPointsRecovery = 0f;
	public float MoraleRecovery = 0f;
	public float SatiationReduction = 0f;
	public float MinSatiationReduction = 0f;

	public SleepingBagItem():base()
	{
	}

	public SleepingBagItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		SleepingBagItem newItem = new SleepingBagItem();

		newItem.Durability = Durability;
		newItem.DurabilityPerUse = DurabilityPerUse;
		newItem.SleepingHours = SleepingHours;
		newItem.HitPointsRecovery = HitPointsRecovery;
		newItem.MaxHitPointsRecovery = MaxHitPointsRecovery;
		newItem.MoraleRecovery = MoraleRecovery;
		newItem.SatiationReduction = SatiationReduction;
		newItem.MinSatiationReduction = MinSatiationReduction;

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		ItemCharacteristic durabilityCharacteristic = new ItemCharacteristic(Locale.Instance.Get("UI/Characteristics/Durability"), Mathf.RoundToInt(Durability * 100f) + "%");
		characteristicsList.Add(durabilityCharacteristic);

		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Use()
	{
		// Without a player in the scene the use fails and returns false before any settings are
		// built.
		if (FPSPlayer.Instance == null)
			return false;

		// A new settings object is filled from this item's fields on every use.
		SleepSettingsData settings = new SleepSettingsData();
		settings.SleepingHours = SleepingHours;
		settings.HitPointsRecovery = HitPointsRecovery;
		settings.MaxHitPointsRecovery = MaxHitPointsRecovery;
		settings.MoraleRecovery = MoraleRecovery;
		settings.SatiationReduction = SatiationReduction;
		settings.MinSatiationReduction = MinSatiationReduction;
		return FPSPlayer.Instance.Sleep(settings);
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);

		// The fields must be written in exactly the order Load reads them, so a new field has to
		// go into both methods at the same position.
		writer.Write(Durability);
		writer.Write(DurabilityPerUse);
		writer.Write(SleepingHours);
		writer.Write(HitPointsRecovery);
		writer.Write(MaxHitPointsRecovery);
		writer.Write(MoraleRecovery);
		writer.Write(SatiationReduction);
		writer.Write(MinSatiationReduction);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		// This byte is read right after the base data, matching Save, before the fields that
		// follow it.
		byte version = reader.ReadByte();

		Durability = reader.ReadSingle();
		DurabilityPerUse = reader.ReadSingle();
		SleepingHours = reader.ReadInt32();
		HitPointsRecovery = reader.ReadSingle();
		MaxHitPointsRecovery = reader.ReadSingle();
		MoraleRecovery = reader.ReadSingle();
		SatiationReduction = reader.ReadSingle();
		MinSatiationReduction = reader.ReadSingle();
	}
}
