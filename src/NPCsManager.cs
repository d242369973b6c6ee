using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The dialogue NPCs by ID, loaded from updatable data, held as a lazy singleton.
/// </summary>
public class NPCsManager : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<int, NPCData> NPCsMap = new Dictionary<int, NPCData>();

	#region INSTANCE
	static NPCsManager instance = null;

	public static NPCsManager S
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

	/// <summary>
	/// Reloads in place when loaded, so existing references to S see the new NPCs.
	/// </summary>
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
		instance = new NPCsManager();
		instance.LoadData();
	}
	#endregion

	/// <summary>
	/// The NPC with this ID, or null.
	/// </summary>
	public NPCData this[int npcID]
	{
		get
		{
			NPCData npc;
			return NPCsMap.TryGetValue(npcID, out npc) ? npc : null;
		}
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.NPCs, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(NPCsMap.Count);
		foreach (NPCData npc in NPCsMap.Values)
		{
			npc.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared before reading so a reload replaces the NPCs instead of adding to them.
		NPCsMap.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			NPCData npc = new NPCData();
			npc.Load(reader);
			NPCsMap[npc.ID] = npc;
		}
	}
	#endregion
}
