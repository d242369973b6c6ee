/*
 * Item that, when used, gives the player the items of the chest its DroplistID points to. Save and
 * Load add a version byte and that ID after the base data.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class PackedItem : Item
{
	private byte innerVersion = 0;

	public int DroplistID = -1;

	public PackedItem():base()
	{
	}

	public PackedItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		PackedItem newItem = new PackedItem();

		newItem.DroplistID = DroplistID;

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Use()
	{
		if (FPSPlayer.Instance == null)
			return false;

		// Unlike OpenableQuestItem, a negative ID makes Use report failure (false) instead of
		// success.
		if (DroplistID >= 0)
		{
			GameClient.player.GiveItemsFromChest(DroplistID);
			return true;
		}
		return false;
	}
	
	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		
		writer.Write(innerVersion);

		writer.Write(DroplistID);
	}
	
	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		
		// The version byte is read so the stream position matches Save before the ID is read.
		byte version = reader.ReadByte();

		DroplistID = reader.ReadInt32();
	}
}
