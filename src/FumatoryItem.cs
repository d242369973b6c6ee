/*
 * An item that builds a fumatory. It keeps no state beyond the base item, and its characteristics
 * show only expiration and description, with no weight line.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The item that builds a fumatory: Construct initializes the built Fumatory with it.
/// </summary>
[Serializable]
public class FumatoryItem : Item
{
	private byte innerVersion = 0;

	public FumatoryItem():base()
	{
	}

	public FumatoryItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		FumatoryItem newItem = new FumatoryItem();

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Construct(GameObject construction)
	{
		// The built object is expected to carry a Fumatory component, which is set up from this
		// item.
		Fumatory component = construction.GetComponent<Fumatory>();

		component.ManualConstructionItemID = -1;
		component.Initialize(this);

		// Once the component is initialized, the construction counts as successful.
		return true;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		// Written after the base data, matching the read in Load.
		writer.Write(innerVersion);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();
	}
}
