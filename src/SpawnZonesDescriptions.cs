using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The spawn zones' contents, loaded from updatable data as a lazy singleton. A zone is a list of
/// entries, each spawning with a probability and a rolled amount; mob groups, prefab groups and
/// nested zones are expanded into single objects when a zone is generated.
/// </summary>
public class SpawnZonesDescriptions : ISerializable
{
	/// <summary>
	/// A zone entry: the object, its chance in percent and its amount (both bounds included).
	/// </summary>
	public class Entry : SpawnZonePosition, ISerializable
	{
		public float Probability = 100f;
		public int MinAmount = 1;
		public int MaxAmount = 1;

		public void Save(BinaryWriter writer)
		{
			writer.Write((byte)type);
			writer.Write(id);
			writer.Write(prefab);
			writer.Write((byte)sourceType);
			writer.Write(IgnoreGrid);
			writer.Write(Probability);
			writer.Write(MinAmount);
			writer.Write(MaxAmount);
		}

		public void Load(BinaryReader reader)
		{
			type = (ObjectType)reader.ReadByte();
			id = reader.ReadInt32();
			prefab = reader.ReadString();
			sourceType = (LootGroupVariant.SourceTypes)reader.ReadByte();
			IgnoreGrid = reader.ReadBoolean();
			Probability = reader.ReadSingle();
			MinAmount = reader.ReadInt32();
			MaxAmount = reader.ReadInt32();
		}
	}

	/// <summary>
	/// A static zone replays the same layout each time it spawns (its spawner keeps a seed).
	/// </summary>
	public class Zone : ISerializable
	{
		public bool IsStatic;
		public List<Entry> Entries = new List<Entry>();

		public void Save(BinaryWriter writer)
		{
			writer.Write(IsStatic);
			writer.Write(Entries.Count);
			for (int i = 0; i < Entries.Count; i++)
			{
				Entries[i].Save(writer);
			}
		}

		public void Load(BinaryReader reader)
		{
			IsStatic = reader.ReadBoolean();
			int count = reader.ReadInt32();
			Entries.Clear();
			for (int i = 0; i < count; i++)
			{
				Entry entry = new Entry();
				entry.Load(reader);
				Entries.Add(entry);
			}
		}
	}

	byte version;
	public Dictionary<int, Zone> Descriptions = new Dictionary<int, Zone>();

	#region INSTANCE
	static SpawnZonesDescriptions instance = null;

	public static SpawnZonesDescriptions S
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
		instance = new SpawnZonesDescriptions();
		instance.LoadData();
	}
	#endregion

	/// <summary>
	/// Rolls the zone's entries into single objects; null for an unknown zone. zoneID is the
	/// spawner's own ID, which the spawned objects carry and the generation does not need.
	/// </summary>
	public List<SpawnZonePosition> GenerateAsList(int selectedZone, int zoneID)
	{
		Zone zone;
		if (!Descriptions.TryGetValue(selectedZone, out zone))
		{
			return null;
		}
		List<SpawnZonePosition> result = new List<SpawnZonePosition>();
		for (int i = 0; i < zone.Entries.Count; i++)
		{
			Entry entry = zone.Entries[i];
			if (Random.Range(0f, 100f) >= entry.Probability)
			{
				continue;
			}
			int amount = Random.Range(entry.MinAmount, entry.MaxAmount + 1);
			for (int n = 0; n < amount; n++)
			{
				addExpanded(entry, zoneID, result);
			}
		}
		return result;
	}

	private void addExpanded(Entry entry, int zoneID, List<SpawnZonePosition> result)
	{
		switch (entry.type)
		{
			case ObjectType.MOBGROUP:
				List<int> monsters = MobGroupsDescriptions.S.GenerateMonsters(entry.id);
				if (monsters == null)
				{
					Debug.LogError("Unknown mob group " + entry.id);
					return;
				}
				for (int i = 0; i < monsters.Count; i++)
				{
					result.Add(new SpawnZonePosition { type = ObjectType.MONSTER, id = monsters[i], IgnoreGrid = entry.IgnoreGrid });
				}
				break;
			case ObjectType.PREFABGROUP:
				string prefab = PrefabGroupsDescriptions.S.PickPrefab(entry.id);
				if (prefab == null)
				{
					Debug.LogError("Unknown prefab group " + entry.id);
					return;
				}
				result.Add(new SpawnZonePosition { type = ObjectType.PREFAB, prefab = prefab, IgnoreGrid = entry.IgnoreGrid });
				break;
			case ObjectType.SPAWNZONE:
				List<SpawnZonePosition> nested = GenerateAsList(entry.id, zoneID);
				if (nested != null)
				{
					result.AddRange(nested);
				}
				break;
			default:
				result.Add(new SpawnZonePosition { type = entry.type, id = entry.id, prefab = entry.prefab, sourceType = entry.sourceType, IgnoreGrid = entry.IgnoreGrid });
				break;
		}
	}

	/// <summary>
	/// Whether the zone can spawn the object, looking into its mob groups and nested zones.
	/// </summary>
	public bool CheckIfContains(int selectedZone, ObjectType type, int targetID)
	{
		Zone zone;
		if (!Descriptions.TryGetValue(selectedZone, out zone))
		{
			return false;
		}
		for (int i = 0; i < zone.Entries.Count; i++)
		{
			Entry entry = zone.Entries[i];
			if (entry.type == type && entry.id == targetID)
			{
				return true;
			}
			if (entry.type == ObjectType.SPAWNZONE && CheckIfContains(entry.id, type, targetID))
			{
				return true;
			}
			List<MobGroupsDescriptions.Member> members;
			if (type == ObjectType.MONSTER && entry.type == ObjectType.MOBGROUP && MobGroupsDescriptions.S.Groups.TryGetValue(entry.id, out members))
			{
				for (int j = 0; j < members.Count; j++)
				{
					if (members[j].MonsterID == targetID)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.SpawnZones, "Data", this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(Descriptions.Count);
		foreach (KeyValuePair<int, Zone> pair in Descriptions)
		{
			writer.Write(pair.Key);
			pair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		Descriptions.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			int id = reader.ReadInt32();
			Zone zone = new Zone();
			zone.Load(reader);
			Descriptions[id] = zone;
		}
	}
	#endregion
}
