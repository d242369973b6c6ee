/*
 * An inventory item that places an anvil: Construct takes the built object's Anvil component, sets
 * its ManualConstructionItemID to -1 and initializes it with this item. Saving and loading add
 * only a version byte after the base item data.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The item that builds an anvil: Construct initializes the built Anvil with it.
/// </summary>
[Serializable]
public class AnvilItem : Item
{
	private byte innerVersion = 0;

	public AnvilItem():base()
	{
	}

	public AnvilItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		AnvilItem newItem = new AnvilItem();

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	/// <summary>
	/// Expects the object to carry an Anvil component, and always reports success.
	/// </summary>
	public override bool Construct(GameObject construction)
	{
		Anvil component = construction.GetComponent<Anvil>();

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

		byte version = reader.ReadByte();
	}
}
