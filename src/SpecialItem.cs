/*
 * Extends Item with a SpecialType and the anomaly detector and plasma collector boosts. cloneItem
 * copies these fields one by one, and Save and Load write and read them after the base item's data
 * in one fixed order. The two identifier lists are copied with AddRange into the clone's own new
 * lists, so editing a clone's list leaves the source item's list as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A special item: not kept in the inventory, its Amount is added to what SpecialType names (experience,
/// currency, plasm, skill points) or it extends the anomaly detector or the plasma collector.
/// </summary>
[Serializable]
public class SpecialItem : Item
{
	/// <summary>
	/// Written right after the base item's data, so the fields declared here carry their own
	/// version byte.
	/// </summary>
	private byte innerVersion = 0;

	public Types SpecialType = Types.SOFT_CURRENCY;
	public float AnomalyDetectorPelengationDistanceBoost = 0f;
	public bool DoesAnomalyDetectorResistInterference = false;
	public List<int> AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers = new List<int>();
	public List<int> AnomalyDetectorAdditionalSupportedMonsterIdentifiers = new List<int>();
	public int PlasmaCollectorLimitBoost = 0;

	public SpecialItem():base()
	{
	}

	public SpecialItem(Item.Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	/// <summary>
	/// Only the fields declared in this class are set on the new item here.
	/// </summary>
	protected override Item cloneItem()
	{
		SpecialItem newItem = new SpecialItem();

		newItem.SpecialType = SpecialType;
		newItem.AnomalyDetectorPelengationDistanceBoost = AnomalyDetectorPelengationDistanceBoost;
		newItem.DoesAnomalyDetectorResistInterference = DoesAnomalyDetectorResistInterference;
		newItem.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.AddRange(AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers);
		newItem.AnomalyDetectorAdditionalSupportedMonsterIdentifiers.AddRange(AnomalyDetectorAdditionalSupportedMonsterIdentifiers);
		newItem.PlasmaCollectorLimitBoost = PlasmaCollectorLimitBoost;

		return newItem;
	}

	/// <summary>
	/// A special item shows just its description, with no stat lines to compare against
	/// anotherItem.
	/// </summary>
	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	/// <summary>
	/// Hides Item.Types inside this class, which is why the second constructor spells out
	/// Item.Types. SpecialType is saved as its int value, so reordering these members changes the
	/// meaning of saved data.
	/// </summary>
	public new enum Types
	{
		SOFT_CURRENCY,
		HARD_CURRENCY,
		EXPERIENCE,
		SKILL_POINTS,
		PLASM,
		ANOMALY_DETECTOR_EXTENSION,
		PLASMA_COLLECTOR_EXTENSION
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);

		writer.Write((int)SpecialType);
		writer.Write(AnomalyDetectorPelengationDistanceBoost);
		writer.Write(DoesAnomalyDetectorResistInterference);
		// Each list's count goes before its elements so Load knows how many ints to read.
		writer.Write(AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Count);
		for (int index = 0; index < AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Count; index++)
			writer.Write(AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers[index]);
		writer.Write(AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Count);
		for (int index = 0; index < AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Count; index++)
			writer.Write(AnomalyDetectorAdditionalSupportedMonsterIdentifiers[index]);
		writer.Write(PlasmaCollectorLimitBoost);
	}

	/// <summary>
	/// Must read in exactly Save's order. The lists are cleared first, so loading into an existing
	/// item replaces their contents instead of appending.
	/// </summary>
	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		// Read to keep the stream aligned; the fields below are read the same way whatever its
		// value.
		byte version = reader.ReadByte();

		SpecialType = (Types)reader.ReadInt32();
		AnomalyDetectorPelengationDistanceBoost = reader.ReadSingle();
		DoesAnomalyDetectorResistInterference = reader.ReadBoolean();
		AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Clear();
		int anomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiersCount = reader.ReadInt32();
		for (int index = 0; index < anomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiersCount; index++)
			AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Add(reader.ReadInt32());
		AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Clear();
		int anomalyDetectorAdditionalSupportedMonsterIdentifiersCount = reader.ReadInt32();
		for (int index = 0; index < anomalyDetectorAdditionalSupportedMonsterIdentifiersCount; index++)
			AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Add(reader.ReadInt32());
		PlasmaCollectorLimitBoost = reader.ReadInt32();
	}
}
