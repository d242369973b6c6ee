/*
 * Item that builds a pot still: Construct takes the PotStill of the built object, sets its
 * ManualConstructionItemID to -1 and initializes it with this item's prefab name and ID. The class
 * holds no data of its own beyond a version byte written after the base data.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The item that builds a pot still: Construct initializes the built PotStill with it.
/// </summary>
[Serializable]
public class PotStillItem : Item
{
	private byte innerVersion = 0;

	public PotStillItem():base()
	{
	}

	public PotStillItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		// Nothing of this class needs copying, so a bare instance is returned.
		PotStillItem newItem = new PotStillItem();

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Construct(GameObject construction)
	{
		PotStill component = construction.GetComponent<PotStill>();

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

		// The byte is read so the stream stays in step with what Save wrote.
		byte version = reader.ReadByte();
	}
}
