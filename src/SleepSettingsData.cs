using System.IO;
using Shared;

/// <summary>
/// What one sleep does to the player (FPSPlayer.Sleep): hours slept, health and morale gained, and
/// satiation lost, each with its limit.
/// </summary>
public class SleepSettingsData : ISerializable
{
	private const byte VERSION = 0;

	public int SleepingHours = 8;
	public float HitPointsRecovery;
	public float MaxHitPointsRecovery = 100f;
	public float MoraleRecovery;
	public float SatiationReduction;
	public float MinSatiationReduction;

	public void Save(BinaryWriter writer)
	{
		writer.Write(VERSION);
		writer.Write(SleepingHours);
		writer.Write(HitPointsRecovery);
		writer.Write(MaxHitPointsRecovery);
		writer.Write(MoraleRecovery);
		writer.Write(SatiationReduction);
		writer.Write(MinSatiationReduction);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		SleepingHours = reader.ReadInt32();
		HitPointsRecovery = reader.ReadSingle();
		MaxHitPointsRecovery = reader.ReadSingle();
		MoraleRecovery = reader.ReadSingle();
		SatiationReduction = reader.ReadSingle();
		MinSatiationReduction = reader.ReadSingle();
	}
}
