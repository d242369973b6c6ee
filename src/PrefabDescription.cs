using System.IO;
using Shared;

/// <summary>
/// A prefab an anomaly property places around itself, by its resources path.
/// </summary>
public class PrefabDescription : ISerializable
{
	private const byte VERSION = 0;

	public string PrefabName = string.Empty;

	public void Save(BinaryWriter writer)
	{
		writer.Write(VERSION);
		writer.Write(PrefabName);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		PrefabName = reader.ReadString();
	}
}
