/*
 * Serializes and builds a spawner construct item. Construct takes the built object's
 * SpawnerConstruct component, sets its ManualConstructionItemID to -1 and initializes it with this
 * item. The item shows its expiration and description as characteristics, and it saves and loads
 * one version byte after the base item's data.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The item that builds a spawner construct: Construct initializes the built SpawnerConstruct with it.
/// </summary>
[Serializable]
public class SpawnConstructItem : Item
{
	private byte innerVersion = 0;

	public SpawnConstructItem():base()
	{
	}

	public SpawnConstructItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		SpawnConstructItem newItem = new SpawnConstructItem();

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	/// <summary>
	/// The construction object is expected to carry a SpawnerConstruct component, and the method
	/// returns true whenever it finishes.
	/// </summary>
	public override bool Construct(GameObject construction)
	{
		SpawnerConstruct component = construction.GetComponent<SpawnerConstruct>();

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
