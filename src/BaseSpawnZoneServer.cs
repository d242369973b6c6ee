/*
 * Plain data for a spawn zone: its name, position, box size and placement settings. CopyData
 * copies these field by field into another instance, and Save and Load write and read a version
 * byte followed by every field in one order. All three methods are virtual.
 */
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// A spawn zone's box and placement rules as data, without a scene object: built from a
/// BaseSpawnZone or read from a map's spawn data.
/// </summary>
public class BaseSpawnZoneServer : ISerializable
{
	private const byte VERSION = 0;

	public string name = string.Empty;
	public Vector3 position;
	public float Width = 10f;
	public float Depth = 10f;
	public float Height = 2f;
	public int SpawnIterationsCount = 3;
	public float MaxHeight = 20f;
	public bool MaxHeightIsOffset;
	public float HeightMargin = 0.1f;
	public bool ConsiderCollision = true;

	/// <summary>
	/// Overwrites every field of the target, so a field added to this class also has to be added
	/// here, in Save and in Load.
	/// </summary>
	public virtual void CopyData(BaseSpawnZoneServer target)
	{
		target.name = name;
		target.position = position;
		target.Width = Width;
		target.Depth = Depth;
		target.Height = Height;
		target.SpawnIterationsCount = SpawnIterationsCount;
		target.MaxHeight = MaxHeight;
		target.MaxHeightIsOffset = MaxHeightIsOffset;
		target.HeightMargin = HeightMargin;
		target.ConsiderCollision = ConsiderCollision;
	}

	public virtual void Save(BinaryWriter writer)
	{
		writer.Write(VERSION);
		writer.Write(name);
		UsefulServer.SerializeVector3(writer, position);
		writer.Write(Width);
		writer.Write(Depth);
		writer.Write(Height);
		writer.Write(SpawnIterationsCount);
		writer.Write(MaxHeight);
		writer.Write(MaxHeightIsOffset);
		writer.Write(HeightMargin);
		writer.Write(ConsiderCollision);
	}

	public virtual void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		name = reader.ReadString();
		// The position goes through the shared vector helpers, matching the way Save writes it.
		position = UsefulServer.DeSerializeVector3(reader);
		Width = reader.ReadSingle();
		Depth = reader.ReadSingle();
		Height = reader.ReadSingle();
		SpawnIterationsCount = reader.ReadInt32();
		MaxHeight = reader.ReadSingle();
		MaxHeightIsOffset = reader.ReadBoolean();
		HeightMargin = reader.ReadSingle();
		ConsiderCollision = reader.ReadBoolean();
	}
}
