/*
 * Describes a warehouse's building item: a weight limit in grams and an expiration multiplier.
 * cloneItem copies both, the characteristics list them, Save writes them after the base item's
 * data, and Construct hands them to a WarehouseTrigger's fresh storage.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The item that builds a warehouse: its weight limit and how much slower items expire inside.
/// </summary>
[Serializable]
public class WarehouseItem : Item
{
	private byte innerVersion = 0;

	public int WeightLimit = 0;	// In grams
	public float ExpirationRateMultiplicator = 0f;

	public WarehouseItem():base()
	{
	}

	public WarehouseItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		WarehouseItem newItem = new WarehouseItem();

		newItem.WeightLimit = WeightLimit;
		newItem.ExpirationRateMultiplicator = ExpirationRateMultiplicator;

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		// Capacity shows the limit divided by 1000 with one decimal: 2500 grams reads 2.5.
		ItemCharacteristic capacityCharacteristic = new ItemCharacteristic(Locale.Instance.Get("UI/Characteristics/Capacity"), (WeightLimit / 1000f).ToString("0.0"));
		characteristicsList.Add(capacityCharacteristic);

		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Construct(GameObject construction)
	{
		WarehouseTrigger component = construction.GetComponent<WarehouseTrigger>();

		// Cleared before Initialize, which gives the construction a new, empty storage sized from
		// this item.
		component.ManualConstructionItemID = -1;
		component.Initialize(this);

		return true;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		// Load reads the version byte, the limit and the multiplier in this same order after the
		// base data.
		writer.Write(innerVersion);

		writer.Write(WeightLimit);
		writer.Write(ExpirationRateMultiplicator);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();

		WeightLimit = reader.ReadInt32();
		ExpirationRateMultiplicator = reader.ReadSingle();
	}
}
