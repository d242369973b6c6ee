/*
 * A health kit item that heals the player by HealAmount when used, lists that heal among its
 * characteristics, and saves it after the base item's data.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A health kit: using it heals the player by HealAmount.
/// </summary>
[Serializable]
public class HealthKitItem : Item
{
	private byte innerVersion = 0;

	public float HealAmount = 0f;

	public HealthKitItem():base()
	{
	}

	public HealthKitItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	/// <summary>
	/// Only HealAmount is copied onto the new kit here.
	/// </summary>
	protected override Item cloneItem()
	{
		HealthKitItem newItem = new HealthKitItem();

		newItem.HealAmount = HealAmount;

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		// The heal is rounded and shown with a plus sign; for example, 27.6 shows as "+28".
		ItemCharacteristic healCharacteristic = new ItemCharacteristic(Locale.Instance.Get("UI/Characteristics/Health"), "+" + Mathf.RoundToInt(HealAmount));
		characteristicsList.Add(healCharacteristic);

		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	/// <summary>
	/// Does nothing and reports failure when no player exists; otherwise it asks the player to heal
	/// and reports success.
	/// </summary>
	public override bool Use()
	{
		if (FPSPlayer.Instance == null)
			return false;

		FPSPlayer.Instance.HealPlayer(HealAmount);
		return true;
	}

	/// <summary>
	/// The base item's data comes first, then this class's version byte, then HealAmount; Load
	/// reads them back in this same order.
	/// </summary>
	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);

		writer.Write(HealAmount);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();

		HealAmount = reader.ReadSingle();
	}
}
