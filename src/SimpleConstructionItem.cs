/*
 * Serializes and builds a simple construction item. Construct takes the built object's
 * SimpleConstruction component, sets its ManualConstructionItemID to -1 and hands it this item,
 * whose prefab name and ID the construction copies. The item shows its expiration and description
 * as characteristics, and it saves and loads one version byte after the base item's data.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The item that builds a simple construction: Construct initializes the built SimpleConstruction with it.
/// </summary>
[Serializable]
public class SimpleConstructionItem : Item
{
	private byte innerVersion = 0;

	public SimpleConstructionItem():base()
	{
	}

	public SimpleConstructionItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		SimpleConstructionItem newItem = new SimpleConstructionItem();

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	/// <summary>
	/// The construction object is expected to carry a SimpleConstruction component, and Construct
	/// reports success every time it returns.
	/// </summary>
	public override bool Construct(GameObject construction)
	{
		SimpleConstruction component = construction.GetComponent<SimpleConstruction>();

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
