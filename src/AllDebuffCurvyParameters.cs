/*
 * Holds each debuff value as a curve over normalized distance and turns them into a flat
 * AllDebuffParameters for one distance. It also writes the curves as raw keyframes and reads them
 * back, in a fixed order that Save and Load must both keep.
 */
using System;
using System.IO;
using UnityEngine;
using Debuffs;

/// <summary>
/// Debuff values as curves over the victim's normalized distance (0 at the centre, 1 at the edge),
/// as anomalies and explosions set them; ToParameters samples them at one distance.
/// </summary>
[Serializable]
public class AllDebuffCurvyParameters
{
	private const byte version = 0;

	public DebuffType Type = DebuffType.NONE;
	public DamageType DamageType = DamageType.NOTYPE;
	/// <summary>
	/// Curves start as flat lines from 0 to 1, so an unedited value is the same at every distance.
	/// Probability and Period start at 1, the rest at 0.
	/// </summary>
	public AnimationCurve Probability = flat(1f);
	public AnimationCurve Damage = flat(0f);
	public AnimationCurve MinDamage = flat(0f);
	public AnimationCurve MaxDamage = flat(0f);
	public AnimationCurve DamageLimit = flat(0f);
	public AnimationCurve Duration = flat(0f);
	public AnimationCurve Delay = flat(0f);
	public AnimationCurve Period = flat(1f);

	public AllDebuffParameters ToParameters(float normDistance)
	{
		AllDebuffParameters result = new AllDebuffParameters();
		result.type = Type;
		result.DamageType = DamageType;
		result.Probability = Probability.Evaluate(normDistance);
		result.Damage = Damage.Evaluate(normDistance);
		result.MinDamage = MinDamage.Evaluate(normDistance);
		result.MaxDamage = MaxDamage.Evaluate(normDistance);
		result.DamageLimit = DamageLimit.Evaluate(normDistance);
		result.Duration = Duration.Evaluate(normDistance);
		result.Delay = Delay.Evaluate(normDistance);
		result.Period = Period.Evaluate(normDistance);
		return result;
	}

	#region SERIALIZATION
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write((int)Type);
		// DamageType is stored as one byte, so its values must fit in 0 to 255.
		writer.Write((byte)DamageType);
		// The array order is the file order. Load reads the curves back in exactly this sequence,
		// so reordering either side breaks existing data.
		AnimationCurve[] curves = { Probability, Damage, MinDamage, MaxDamage, DamageLimit, Duration, Delay, Period };
		for (int i = 0; i < curves.Length; i++)
		{
			Keyframe[] keys = curves[i].keys;
			writer.Write(keys.Length);
			for (int k = 0; k < keys.Length; k++)
			{
				writer.Write(keys[k].time);
				writer.Write(keys[k].value);
				writer.Write(keys[k].inTangent);
				writer.Write(keys[k].outTangent);
			}
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		Type = (DebuffType)reader.ReadInt32();
		DamageType = (DamageType)reader.ReadByte();
		Probability = loadCurve(reader);
		Damage = loadCurve(reader);
		MinDamage = loadCurve(reader);
		MaxDamage = loadCurve(reader);
		DamageLimit = loadCurve(reader);
		Duration = loadCurve(reader);
		Delay = loadCurve(reader);
		Period = loadCurve(reader);
	}

	private static AnimationCurve loadCurve(BinaryReader reader)
	{
		// Each curve is stored as a key count, then four floats per key: time, value, in tangent
		// and out tangent. Wrap modes are not stored.
		Keyframe[] keys = new Keyframe[reader.ReadInt32()];
		for (int k = 0; k < keys.Length; k++)
		{
			keys[k] = new Keyframe(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		}
		return new AnimationCurve(keys);
	}
	#endregion

	private static AnimationCurve flat(float value)
	{
		return AnimationCurve.Linear(0f, value, 1f, value);
	}
}
