using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// Groups of interchangeable prefabs (variants of one object), loaded from updatable data as a lazy
/// singleton; a spawn of a group places one of its prefabs.
/// </summary>
public class PrefabGroupsDescriptions : ISerializable
{
	byte version;
	public Dictionary<int, List<string>> Groups = new Dictionary<int, List<string>>();

	#region INSTANCE
	static PrefabGroupsDescriptions instance = null;

	public static PrefabGroupsDescriptions S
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
		instance = new PrefabGroupsDescriptions();
		instance.LoadData();
	}
	#endregion

	/// <summary>
	/// A random prefab of the group, or null for an unknown or empty group.
	/// </summary>
	public string PickPrefab(int groupID)
	{
		List<string> prefabs;
		if (!Groups.TryGetValue(groupID, out prefabs) || prefabs.Count == 0)
		{
			return null;
		}
		return prefabs[Random.Range(0, prefabs.Count)];
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.PrefabGroups, "Data", this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(Groups.Count);
		foreach (KeyValuePair<int, List<string>> pair in Groups)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value.Count);
			for (int i = 0; i < pair.Value.Count; i++)
			{
				writer.Write(pair.Value[i]);
			}
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		Groups.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			int id = reader.ReadInt32();
			int prefabsCount = reader.ReadInt32();
			List<string> prefabs = new List<string>(prefabsCount);
			for (int j = 0; j < prefabsCount; j++)
			{
				prefabs.Add(reader.ReadString());
			}
			Groups[id] = prefabs;
		}
	}
	#endregion
}
