/*
 * Builds a turret: Construct takes the Turret on the built object, sets its
 * ManualConstructionItemID to -1 and initializes it from this item. Save writes one version byte
 * after the base item data, and Load reads it back in that same order.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The item that builds a turret: Construct initializes the built Turret with it.
/// </summary>
[Serializable]
public class TurretItem : Item
{
	private byte innerVersion = 0;

	public TurretItem():base()
	{
	}

	public TurretItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		TurretItem newItem = new TurretItem();

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Construct(GameObject construction)
	{
		Turret component = construction.GetComponent<Turret>();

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

		// Reading the version byte keeps the reader in step with the byte Save wrote after the
		// base data.
		byte version = reader.ReadByte();
	}
}
