using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Fuel: used near a fire, it makes the fire burn ThermalPower units longer.
/// </summary>
[Serializable]
public class FirewoodItem : Item
{
	private byte innerVersion = 0;

	public float ThermalPower = 0f;

	public FirewoodItem():base()
	{
	}

	public FirewoodItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		FirewoodItem newItem = new FirewoodItem();

		newItem.ThermalPower = ThermalPower;

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		ItemCharacteristic powerCharacteristic = new ItemCharacteristic(Locale.Instance.Get("UI/Characteristics/ThermalPower"), DayController.RSecondsToString(RealThermalPower));
		characteristicsList.Add(powerCharacteristic);

		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	/// <summary>
	/// The burning seconds this fuel gives the nearest fire.
	/// </summary>
	public float RealThermalPower
	{
		get { return GetRealThermalPower(ThermalPower); }
	}

	public override bool Use()
	{
		return Feed(ThermalPower);
	}

	/// <summary>
	/// The fire the player stands at (a campfire, else a fireplace, else a stove), or null.
	/// </summary>
	public static ICampfireConstruction GetNearestFire()
	{
		if (FPSPlayer.Instance == null)
			return null;

		float distance;
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		PlayerData data = GameClient.player.PlayerData;

		ICampfireConstruction fire = data.IsAroundCamp ? data.GetClosestCampfire(position, true, out distance) : null;
		if (fire == null && data.IsNearFireplace)
			fire = data.GetClosestFireplace(position, true, out distance);
		if (fire == null && data.IsNearStove)
			fire = Stove.GetNearest(position, true, out distance);
		return fire;
	}

	public static float GetRealThermalPower(float thermalPower)
	{
		ICampfireConstruction fire = GetNearestFire();
		return fire != null ? thermalPower * fire.Efficiency : thermalPower;
	}

	/// <summary>
	/// Puts this much fuel into the nearest fire; false when there is none.
	/// </summary>
	public static bool Feed(float thermalPower)
	{
		ICampfireConstruction fire = GetNearestFire();
		if (fire == null || thermalPower <= 0f)
			return false;

		fire.Feed(thermalPower);
		return true;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);

		writer.Write(ThermalPower);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();

		ThermalPower = reader.ReadSingle();
	}
}
