/*
 * A backpack item whose weight limit, extra artifact slots and default flag are copied on clone
 * and saved after the base item data and a version byte, in the order Load reads them back.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A backpack: how much the player carries with it and the artifact slots it adds.
/// </summary>
[Serializable]
public class BackpackItem : Item
{
	private byte innerVersion = 0;

	public int WeightLimit = 0;	// In grams
	public int AdditionalArtifactSlots = 0;
	public bool IsDefault = false;	// The backpack every player has

	public BackpackItem():base()
	{
	}

	public BackpackItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		BackpackItem newItem = new BackpackItem();

		newItem.WeightLimit = WeightLimit;
		newItem.AdditionalArtifactSlots = AdditionalArtifactSlots;
		newItem.IsDefault = IsDefault;

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		// The limit is stored in grams but shown in kilograms with one decimal: 12500 shows as
		// 12.5.
		ItemCharacteristic capacityCharacteristic = new ItemCharacteristic(Locale.Instance.Get("UI/Characteristics/Capacity"), (WeightLimit / 1000f).ToString("0.0"));
		characteristicsList.Add(capacityCharacteristic);

		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);

		// Load reads these three fields in this same order, so both methods have to change
		// together.
		writer.Write(WeightLimit);
		writer.Write(AdditionalArtifactSlots);
		writer.Write(IsDefault);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();

		WeightLimit = reader.ReadInt32();
		AdditionalArtifactSlots = reader.ReadInt32();
		IsDefault = reader.ReadBoolean();
	}
}
