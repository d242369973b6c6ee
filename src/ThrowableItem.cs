using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A throwable weapon; the HUD offers throwables by Priority (lower first).
/// </summary>
[Serializable]
public class ThrowableItem : Item
{
	private byte innerVersion = 0;

	public int Priority = 0;

	public ThrowableItem():base()
	{
	}

	public ThrowableItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		ThrowableItem newItem = new ThrowableItem();

		newItem.Priority = Priority;

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	/// <summary>
	/// The throw itself is done by the HUD and the weapons; using the item spends one.
	/// </summary>
	public override bool Use()
	{
		return FPSPlayer.Instance != null;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);

		writer.Write(Priority);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();

		Priority = reader.ReadInt32();
	}
}
