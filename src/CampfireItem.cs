/*
 * Holds a fire-building item's burn settings, copies them into clones and writes them after the
 * base item's data. Construct finds the fire component that matches the item's type on the spawned
 * object and hands the item to that component's Initialize, which reads these fields.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The item that builds a campfire, a fireplace or a stove (by its type): how long the fire burns and what it gives.
/// </summary>
[Serializable]
public class CampfireItem : Item
{
	private byte innerVersion = 0;

	public float MaxLifetime = 120f;	// Seconds
	public float LifeLoss = 0f;
	public float LifeRegenMod = 0.4f;	// Burning seconds per unit of fuel
	public float HPPerSecond = 0f;
	public float MoralePerSecond = 0f;

	public CampfireItem():base()
	{
	}

	public CampfireItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	/// <summary>
	/// Only the five fire fields are set here.
	/// </summary>
	protected override Item cloneItem()
	{
		CampfireItem newItem = new CampfireItem();

		newItem.MaxLifetime = MaxLifetime;
		newItem.LifeLoss = LifeLoss;
		newItem.LifeRegenMod = LifeRegenMod;
		newItem.HPPerSecond = HPPerSecond;
		newItem.MoralePerSecond = MoralePerSecond;

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		// Shows the configured maximum burning time, without the craft-mastery scaling a placed
		// fire receives.
		ItemCharacteristic lifetimeCharacteristic = new ItemCharacteristic(Locale.Instance.Get("UI/Characteristics/BurningTime"), DayController.RSecondsToString(MaxLifetime));
		characteristicsList.Add(lifetimeCharacteristic);

		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Construct(GameObject construction)
	{
		Construction fire = null;
		// Any type other than FIREPLACE or STOVE is treated as a campfire.
		switch (Type)
		{
			case Types.FIREPLACE: fire = construction.GetComponent<Fireplace>(); break;
			case Types.STOVE: fire = construction.GetComponent<Stove>(); break;
			default: fire = construction.GetComponent<Campfire>(); break;
		}

		// Set to -1 before Initialize runs; the method always reports success.
		fire.ManualConstructionItemID = -1;
		fire.Initialize(this);

		return true;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		// Load reads the version byte and the five floats in this same order.
		writer.Write(innerVersion);

		writer.Write(MaxLifetime);
		writer.Write(LifeLoss);
		writer.Write(LifeRegenMod);
		writer.Write(HPPerSecond);
		writer.Write(MoralePerSecond);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();

		MaxLifetime = reader.ReadSingle();
		LifeLoss = reader.ReadSingle();
		LifeRegenMod = reader.ReadSingle();
		HPPerSecond = reader.ReadSingle();
		MoralePerSecond = reader.ReadSingle();
	}
}
