using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// What the helper knows of this player: the messages already shown and the deaths so far. Saved in
/// its own file by FPSPlayer.
/// </summary>
public class HelperState : ISerializable
{
	private byte version = 0;

	public HashSet<int> ShownMessageIDs = new HashSet<int>();
	public int DeathsCount;

	public void ProcessPlayerDeath()
	{
		DeathsCount++;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ShownMessageIDs.Count);
		foreach (int id in ShownMessageIDs)
		{
			writer.Write(id);
		}
		writer.Write(DeathsCount);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ShownMessageIDs.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			ShownMessageIDs.Add(reader.ReadInt32());
		}
		DeathsCount = reader.ReadInt32();
	}
}
