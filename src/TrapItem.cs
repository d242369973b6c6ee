using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The item that builds a trap: Construct initializes the built TrapTrigger with it.
/// </summary>
[Serializable]
public class TrapItem : Item
{
	private byte innerVersion = 0;

	/// <summary>Seconds between two catches of the built trap.</summary>
	public float CatchPeriod;
	/// <summary>The drop list a catch is drawn from.</summary>
	public int DropListID = -1;
	/// <summary>Durability percent a catch wears off.</summary>
	public int DurabilityLossPerCatch;

	public TrapItem():base()
	{
	}

	public TrapItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		TrapItem newItem = new TrapItem();
		newItem.CatchPeriod = CatchPeriod;
		newItem.DropListID = DropListID;
		newItem.DurabilityLossPerCatch = DurabilityLossPerCatch;

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Construct(GameObject construction)
	{
		TrapTrigger component = construction.GetComponent<TrapTrigger>();

		component.ManualConstructionItemID = -1;
		component.Initialize(this);

		return true;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);
		writer.Write(CatchPeriod);
		writer.Write(DropListID);
		writer.Write(DurabilityLossPerCatch);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();
		CatchPeriod = reader.ReadSingle();
		DropListID = reader.ReadInt32();
		DurabilityLossPerCatch = reader.ReadInt32();
	}
}
