using System;
using System.IO;
using Debuffs;
using Shared;

/// <summary>
/// The values a debuff is made from (DebuffsFactory, then BaseDebuff.FromParams).
/// </summary>
[Serializable]
public class AllDebuffParameters : ISerializable
{
	private byte version = 0;

	public DebuffType type = DebuffType.NONE;
	public DamageType DamageType = DamageType.NOTYPE;
	/// <summary>
	/// Chance from 0 to 1 that the debuff lands.
	/// </summary>
	public float Probability = 1f;
	/// <summary>
	/// Main amount: damage, heal, morale, satiation or radiation, as the debuff type reads it.
	/// </summary>
	public float Damage;
	public float MinDamage;
	public float MaxDamage;
	/// <summary>
	/// Total damage a damage over time may deal; 0 is no limit.
	/// </summary>
	public float DamageLimit;
	public float Duration;
	public float Delay;
	public float Period = 1f;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write((int)type);
		writer.Write((byte)DamageType);
		writer.Write(Probability);
		writer.Write(Damage);
		writer.Write(MinDamage);
		writer.Write(MaxDamage);
		writer.Write(DamageLimit);
		writer.Write(Duration);
		writer.Write(Delay);
		writer.Write(Period);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		type = (DebuffType)reader.ReadInt32();
		DamageType = (DamageType)reader.ReadByte();
		Probability = reader.ReadSingle();
		Damage = reader.ReadSingle();
		MinDamage = reader.ReadSingle();
		MaxDamage = reader.ReadSingle();
		DamageLimit = reader.ReadSingle();
		Duration = reader.ReadSingle();
		Delay = reader.ReadSingle();
		Period = reader.ReadSingle();
	}
}
