/*
 * Records a heard sound: range, position, time, memory span, aggression weight and an activation
 * flag. Save and Load exchange a version byte plus range, memory time, aggression and the flag;
 * position and time are not in the stream.
 */
using System.IO;
using UnityEngine;
using Shared;

public struct HeardSoundData : ISerializable
{
	private const byte VERSION_0 = 0;

	public float SoundHearingRange;
	public Vector3 SoundPosition;
	public float SoundTime;
	public float SoundMemoryTime;
	public float AggresionPoints;
	public bool CanActivate;

	public HeardSoundData(float SoundHearingRange, Vector3 SoundPosition, float SoundMemoryTime, float AggresionPoints, bool CanActivate = false)
	{
		this.SoundHearingRange = SoundHearingRange;
		this.SoundPosition = SoundPosition;
		this.SoundMemoryTime = SoundMemoryTime;
		this.AggresionPoints = AggresionPoints;
		this.CanActivate = CanActivate;
		// The timestamp is always the current Time.time, never a parameter.
		SoundTime = Time.time;
	}

	byte version
	{
		get
		{
			return VERSION_0;
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(SoundHearingRange);
		writer.Write(SoundMemoryTime);
		writer.Write(AggresionPoints);
		writer.Write(CanActivate);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		SoundHearingRange = reader.ReadSingle();
		SoundMemoryTime = reader.ReadSingle();
		AggresionPoints = reader.ReadSingle();
		CanActivate = reader.ReadBoolean();
	}

	public HeardSoundData Clone()
	{
		// Goes through the constructor, so the copy's SoundTime is the time of cloning, not the
		// original's.
		return new HeardSoundData(SoundHearingRange, SoundPosition, SoundMemoryTime, AggresionPoints, CanActivate);
	}
}
