using System.IO;
using Shared;

/// <summary>
/// The item a used craft ingredient gives back (GameSettings.CraftIngredientsReplacementMap).
/// </summary>
public class CraftReplacementData : ISerializable
{
	private byte version = 0;

	public int ItemID = -1;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ItemID);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ItemID = reader.ReadInt32();
	}
}
