/*
 * Metal workbench item that, once placed, hands itself to the MetalWorkbench component of the
 * built object. It saves only a format byte after the base item data.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class MetalWorkbenchItem : Item
{
	private byte innerVersion = 0;

	public MetalWorkbenchItem():base()
	{
	}

	public MetalWorkbenchItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		MetalWorkbenchItem newItem = new MetalWorkbenchItem();

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}
	
	public override bool Construct(GameObject construction)
	{
		// The construction object must carry a MetalWorkbench component, because GetComponent
		// returns null otherwise and the next line would throw.
		MetalWorkbench workbench = construction.GetComponent<MetalWorkbench>();
		
		// The manual item ID is reset to -1 before Initialize receives this item.
		workbench.ManualConstructionItemID = -1;
		workbench.Initialize(this as Item);
		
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
