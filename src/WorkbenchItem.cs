/*
 * Acts as the item that becomes a workbench: Construct finds the Workbench component on the built
 * object, sets its ManualConstructionItemID to -1, and initializes it from this item's prefab name
 * and ID. Beyond the base data, it saves and loads only a version byte.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The item that builds a workbench: Construct initializes the built Workbench with it.
/// </summary>
[Serializable]
public class WorkbenchItem : Item
{
	private byte innerVersion = 0;

	public WorkbenchItem():base()
	{
	}

	public WorkbenchItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		WorkbenchItem newItem = new WorkbenchItem();

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Construct(GameObject construction)
	{
		// The built object must carry a Workbench component for the next lines to work.
		Workbench component = construction.GetComponent<Workbench>();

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
