/*
 * Serializes and builds a sanctuary item. Construct takes the built object's Sanctuary component,
 * sets its ManualConstructionItemID to -1 and passes it this item, so the sanctuary copies the
 * item's prefab name and ID. Save writes a version byte after the base item's data, and Load reads
 * it back in the same order.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The item that builds a sanctuary: Construct initializes the built Sanctuary with it.
/// </summary>
[Serializable]
public class SanctuaryItem : Item
{
	private byte innerVersion = 0;

	public SanctuaryItem():base()
	{
	}

	public SanctuaryItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	/// <summary>
	/// Only a fresh SanctuaryItem is created here, because the class holds no fields beyond its
	/// version byte.
	/// </summary>
	protected override Item cloneItem()
	{
		SanctuaryItem newItem = new SanctuaryItem();

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Construct(GameObject construction)
	{
		Sanctuary component = construction.GetComponent<Sanctuary>();

		component.ManualConstructionItemID = -1;
		component.Initialize(this);

		return true;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		// Read right after the base data, matching Save, so the stream stays in step.
		byte version = reader.ReadByte();
	}
}
