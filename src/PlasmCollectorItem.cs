/*
 * Equippable collector item whose MaxPlasm and Multiplicator are carried through clones and saves.
 * Equipping and unequipping forward the item to the player after the base handling.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class PlasmCollectorItem : Item
{
	private byte innerVersion = 0;
	
	public int MaxPlasm = 1000000;
	public float Multiplicator = 1.5f;
	
	public PlasmCollectorItem():base()
	{
	}

	public PlasmCollectorItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		PlasmCollectorItem newItem = new PlasmCollectorItem();

		newItem.MaxPlasm = MaxPlasm;
		newItem.Multiplicator = Multiplicator;

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		ItemCharacteristic maxPlasmCharacterisitc = new ItemCharacteristic();
		maxPlasmCharacterisitc.Title = Locale.Instance.Get("UI/Characteristics/MaxPlasm");
		// MaxPlasm is shown as an integer string, so 1000000 gives "1000000"; Multiplicator is not
		// listed.
		maxPlasmCharacterisitc.Value = Mathf.FloorToInt(MaxPlasm).ToString();
		maxPlasmCharacterisitc.OldValue = string.Empty;
		
		characteristicsList.Add(maxPlasmCharacterisitc);

		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override void Equip()
	{
		// Base equip state is applied before the player is told, and UnEquip keeps the same order.
		base.Equip();
		
		GameClient.player.EquipPlasmCollector(this);
	}

	public override void UnEquip()
	{
		base.UnEquip();
		
		GameClient.player.UnEquipPlasmCollector(this);
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);
		
		// Written as Int32 then Single, matching the ReadInt32 and ReadSingle order in Load.
		writer.Write(MaxPlasm);
		writer.Write(Multiplicator);
	}
	
	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		
		byte version = reader.ReadByte();
		
		MaxPlasm = reader.ReadInt32();
		Multiplicator = reader.ReadSingle();
	}
}
