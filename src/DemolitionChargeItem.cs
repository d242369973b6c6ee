/*
 * A demolition charge item with no fields of its own. cloneItem supplies only a fresh instance of
 * this type, and its characteristics show weight, expiration and description in that order.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A demolition charge.
/// </summary>
[Serializable]
public class DemolitionChargeItem : Item
{
	private byte innerVersion = 0;

	public DemolitionChargeItem():base()
	{
	}

	public DemolitionChargeItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		DemolitionChargeItem newItem = new DemolitionChargeItem();

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		// The subclass version byte follows the base item's data, so Load must read it right after
		// base.Load.
		writer.Write(innerVersion);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();
	}
}
