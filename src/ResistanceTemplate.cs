/*
 * Holds a damage type and a two-slot percent range. Save writes them as a version byte, a type
 * byte and two Int32 values, and Load reads them back in the same order.
 */
using UnityEngine;
using System.IO;
using System;
using Shared;

/// <summary>
/// 
/// Class for definition saving/loading
/// </summary>
public class ResistanceTemplate : ISerializable
{
    public Debuffs.DamageType Type = Debuffs.DamageType.NOTYPE;
    /// <summary>
    /// Percent range
    /// Min: [0]
    /// Max: [1]
    /// </summary>
    public int[] PercentRange = new int[2];
    private byte version = 0;

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        // Writing data
        writer.Write((byte)Type);
        writer.Write(PercentRange[0]);
        writer.Write(PercentRange[1]);
    }

    public void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();

        // Reading data
        Type = (Debuffs.DamageType)reader.ReadByte();
        // Load fills the existing array in place, so PercentRange must hold at least two elements.
        PercentRange[0] = reader.ReadInt32();
        PercentRange[1] = reader.ReadInt32();
    }
}
