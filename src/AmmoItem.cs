/*
 * Ammunition item with no fields of its own. It lists weight, expiration and description, and
 * writes only a version byte after the base item's data.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Ammunition: spent by the weapons that fire it.
/// </summary>
[Serializable]
public class AmmoItem : Item
{
	private byte innerVersion = 0;

	public AmmoItem():base()
	{
	}

	public AmmoItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		// There are no fields to copy, so cloning just makes an empty instance.
		AmmoItem newItem = new AmmoItem();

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

		writer.Write(innerVersion);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		// The version byte is read to keep the stream aligned but is not used.
		byte version = reader.ReadByte();
	}
}
