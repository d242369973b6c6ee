using UnityEngine;
using System.IO;
using System;
using Shared;

/// <summary>
/// 
/// Class for player debuff resistance saving/loading and modification
/// </summary>
public class Resistance : ISerializable
{
	/// <summary>
	/// Defaults to NOTYPE until set by the constructor or Load.
	/// </summary>
	public Debuffs.DamageType Type = Debuffs.DamageType.NOTYPE;
	/// <summary>
	/// Resistance in percent 
	/// </summary>
	public int Percent;
	private byte version = 0;

	/// <summary>
	/// Default class constructor
	/// </summary>
	public Resistance()
	{}	
	
	/// <summary>
	/// Constructor with specific type and value
	/// </summary>
	/// <param name="type">
	/// Debuff type
	/// </param>
	/// <param name="percent">
	/// Percent
	/// </param>
	public Resistance(Debuffs.DamageType type, int percent)
	{
		Type = type;
		Percent = percent;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		
		// Writing data
		writer.Write((byte)Type);
		writer.Write(Percent);
	}

	/// <summary>
	/// Order must match Save: version byte, type byte, then percent as Int32.
	/// </summary>
	public void Load(BinaryReader reader)
	{
		byte version = reader.ReadByte();
		
		// Reading data
		Type = (Debuffs.DamageType)reader.ReadByte();
		Percent = reader.ReadInt32();
	}
}
