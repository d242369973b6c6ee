/*
 * Anomaly detector item with a pelengation range, an interference flag, and lists of the anomaly
 * property and monster IDs it supports. Cloning copies these into fresh lists. Its characteristics
 * show the range rounded to a whole number, followed by the shared weight, expiration and
 * description entries. Save and Load keep the fields in one shared order after the base item's
 * data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// An anomaly detector: how far it finds anomalies and monsters, and which ones.
/// </summary>
[Serializable]
public class AnomalyDetectorItem : Item
{
	private byte innerVersion = 0;

	public float PelengationDistance = 0f;
	public bool DoesResistInterference = false;
	public List<int> SupportedAnomalyPropertyIdentifiers = new List<int>();
	public List<int> SupportedMonsterIdentifiers = new List<int>();

	public AnomalyDetectorItem():base()
	{
	}

	public AnomalyDetectorItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		AnomalyDetectorItem newItem = new AnomalyDetectorItem();

		newItem.PelengationDistance = PelengationDistance;
		newItem.DoesResistInterference = DoesResistInterference;
		// AddRange fills the new item's own lists, so editing the clone's lists leaves this item's
		// lists untouched.
		newItem.SupportedAnomalyPropertyIdentifiers.AddRange(SupportedAnomalyPropertyIdentifiers);
		newItem.SupportedMonsterIdentifiers.AddRange(SupportedMonsterIdentifiers);

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		// RoundToInt rounds to the nearest whole number, so 12.6 shows as 13. Halves round to
		// even, so 12.5 shows as 12.
		ItemCharacteristic distanceCharacteristic = new ItemCharacteristic(Locale.Instance.Get("UI/Characteristics/PelengationDistance"), Mathf.RoundToInt(PelengationDistance).ToString());
		characteristicsList.Add(distanceCharacteristic);

		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);

		writer.Write(PelengationDistance);
		writer.Write(DoesResistInterference);
		// Each list is written as its count followed by its ints, and Load reads it back in the
		// same shape.
		writer.Write(SupportedAnomalyPropertyIdentifiers.Count);
		for (int index = 0; index < SupportedAnomalyPropertyIdentifiers.Count; index++)
			writer.Write(SupportedAnomalyPropertyIdentifiers[index]);
		writer.Write(SupportedMonsterIdentifiers.Count);
		for (int index = 0; index < SupportedMonsterIdentifiers.Count; index++)
			writer.Write(SupportedMonsterIdentifiers[index]);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();

		PelengationDistance = reader.ReadSingle();
		DoesResistInterference = reader.ReadBoolean();
		// The lists are cleared first, so loading into a used item replaces its IDs instead of
		// appending to them.
		SupportedAnomalyPropertyIdentifiers.Clear();
		int supportedAnomalyPropertyIdentifiersCount = reader.ReadInt32();
		for (int index = 0; index < supportedAnomalyPropertyIdentifiersCount; index++)
			SupportedAnomalyPropertyIdentifiers.Add(reader.ReadInt32());
		SupportedMonsterIdentifiers.Clear();
		int supportedMonsterIdentifiersCount = reader.ReadInt32();
		for (int index = 0; index < supportedMonsterIdentifiersCount; index++)
			SupportedMonsterIdentifiers.Add(reader.ReadInt32());
	}
}
