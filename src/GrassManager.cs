/*
 * Maps byte grass IDs to prefab names. S creates the instance on first use, and Reload rereads the
 * data into that same instance. Load clears the map first, so a reload replaces the entries
 * instead of merging with them.
 */
using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// The grass kinds: the prefab of each grass ID (a byte, as CachedGrassGameObject keeps it), loaded
/// from updatable data as a lazy singleton.
/// </summary>
public class GrassManager : ISerializable
{
	byte version;
	public Dictionary<byte, string> Prefabs = new Dictionary<byte, string>();

	#region INSTANCE
	static GrassManager instance = null;

	public static GrassManager S
	{
		get
		{
			if (instance == null)
			{
				createInstance();
			}
			return instance;
		}
	}

	public static void Reload()
	{
		if (instance != null)
		{
			instance.LoadData();
		}
		else
		{
			createInstance();
		}
	}

	static void createInstance()
	{
		instance = new GrassManager();
		instance.LoadData();
	}
	#endregion

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.GrassData, "Data", this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		// The count goes first so Load knows how many pairs to read.
		writer.Write(Prefabs.Count);
		foreach (KeyValuePair<byte, string> pair in Prefabs)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		Prefabs.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			byte id = reader.ReadByte();
			// Indexer assignment lets a duplicate ID keep its last name, where Add would throw.
			Prefabs[id] = reader.ReadString();
		}
	}
	#endregion
}
