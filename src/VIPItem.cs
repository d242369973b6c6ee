using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A VIP service bought for a time (its expiration): its type index says which (VIPTypes).
/// </summary>
[Serializable]
public class VIPItem : Item
{
	private byte innerVersion = 0;

	public VIPItem():base()
	{
	}

	public VIPItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		VIPItem newItem = new VIPItem();

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	/// <summary>
	/// An evacuation item's use takes the player to the base (refused once it has expired); a
	/// resurrection item is offered at death instead. The item stays: its time runs out.
	/// </summary>
	public override bool Use()
	{
		return TypeIndex == (int)VIPTypes.Evacuate && GameClient.player.EvacuatePlayer();
	}

	public enum VIPTypes
	{
		None,
		Evacuate,
		Resurrect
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
