using System.IO;
using UnityEngine;

/// <summary>
/// The bag of items the player drops on death, with the place where it lies.
/// </summary>
public class DroppedItemsStorage : ItemsStorage
{
	private byte innerVersion = 0;

	public Vector3 SpawnPosition;
	public Vector3 EulerAngles;

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);
		UsefulServer.SerializeVector3(writer, SpawnPosition);
		UsefulServer.SerializeVector3(writer, EulerAngles);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();
		SpawnPosition = UsefulServer.DeSerializeVector3(reader);
		EulerAngles = UsefulServer.DeSerializeVector3(reader);
	}
}
