using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// An artifact: its stats, and its activation, which takes ActivationPeriod seconds in the warehouse
/// and costs ActivationCost. Two artifacts transmute into a stronger one.
/// </summary>
[Serializable]
public class ArtifactItem : Item
{
	private byte innerVersion = 0;

	public States State = States.INACTIVE;
	public DateTime ActivationTime = DateTime.MinValue;	// Server time when the activation ends
	public float ActivationPeriod = 0f;	// Seconds
	public long ActivationCost = 0;
	public Dictionary<ArtifactStatName, float> Stats = new Dictionary<ArtifactStatName, float>();

	[NonSerialized]
	public float CurrentReactionState = 0f;	// How strongly it reacts to a near anomaly, 0 for none

	public enum States
	{
		INACTIVE,
		BEING_ACTIVATED,
		ACTIVE
	}

	public ArtifactItem():base()
	{
	}

	public ArtifactItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	public override long ActivationPrice
	{
		get { return ActivationCost; }
	}

	protected override Item cloneItem()
	{
		ArtifactItem newItem = new ArtifactItem();

		newItem.State = State;
		newItem.ActivationTime = ActivationTime;
		newItem.ActivationPeriod = ActivationPeriod;
		newItem.ActivationCost = ActivationCost;
		foreach (KeyValuePair<ArtifactStatName, float> pair in Stats)
			newItem.Stats.Add(pair.Key, pair.Value);

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		foreach (KeyValuePair<ArtifactStatName, float> pair in Stats)
			characteristicsList.Add(new ItemCharacteristic(Locale.Instance.Get("UI/Characteristics/ArtifactStats/" + pair.Key), pair.Value.ToString("0.##")));

		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	/// <summary>
	/// A new inactive artifact of this one's kind, a grade above the better of the two, whose stats
	/// are the sums of both (each capped by AllArtifactsStats).
	/// </summary>
	public ArtifactItem Transmutate(ArtifactItem anotherArtifact)
	{
		ArtifactItem result = (ArtifactItem)Clone();
		result.Amount = 1;
		result.SlotID = 0;
		result.State = States.INACTIVE;
		result.Grade = Mathf.Max(Grade, anotherArtifact.Grade) + 1;

		foreach (KeyValuePair<ArtifactStatName, float> pair in anotherArtifact.Stats)
		{
			float value;
			result.Stats.TryGetValue(pair.Key, out value);
			result.Stats[pair.Key] = Mathf.Min(value + pair.Value, AllArtifactsStats.S.GetMaxValue(pair.Key));
		}

		return result;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);

		writer.Write((byte)State);
		writer.Write(ActivationTime.Ticks);
		writer.Write(ActivationPeriod);
		writer.Write(ActivationCost);
		writer.Write(Stats.Count);
		foreach (KeyValuePair<ArtifactStatName, float> pair in Stats)
		{
			writer.Write((int)pair.Key);
			writer.Write(pair.Value);
		}
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();

		State = (States)reader.ReadByte();
		ActivationTime = new DateTime(reader.ReadInt64());
		ActivationPeriod = reader.ReadSingle();
		ActivationCost = reader.ReadInt64();
		Stats.Clear();
		int statsCount = reader.ReadInt32();
		for (int index = 0; index < statsCount; index++)
		{
			ArtifactStatName stat = (ArtifactStatName)reader.ReadInt32();
			Stats[stat] = reader.ReadSingle();
		}
	}
}
