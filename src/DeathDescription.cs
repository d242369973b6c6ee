/*
 * One death record, written as the version, the reason as a byte, the time, then the x, y and z
 * floats of the position. Load reads them back in that order.
 */
using System;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// One death of the player: why, when and where.
/// </summary>
public class DeathDescription : ISerializable
{
	private byte version = 0;

	public DeathReason Reason = DeathReason.UNKNOWN;
	public DateTime DTime;
	public Vector3 Position;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write((byte)Reason);
		// ToBinary packs the ticks and Kind into one Int64, which FromBinary in Load turns back
		// into a DateTime.
		writer.Write(DTime.ToBinary());
		writer.Write(Position.x);
		writer.Write(Position.y);
		writer.Write(Position.z);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		Reason = (DeathReason)reader.ReadByte();
		DTime = DateTime.FromBinary(reader.ReadInt64());
		Position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
	}
}
