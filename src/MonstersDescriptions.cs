using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The monsters the spawners can place: each one's prefab and mob type, loaded from updatable data
/// as a lazy singleton.
/// </summary>
public class MonstersDescriptions : ISerializable
{
	public class Monster : ISerializable
	{
		public string PrefabName = string.Empty;
		public int TypeID = -1;

		public void Save(BinaryWriter writer)
		{
			writer.Write(PrefabName);
			writer.Write(TypeID);
		}

		public void Load(BinaryReader reader)
		{
			PrefabName = reader.ReadString();
			TypeID = reader.ReadInt32();
		}
	}

	byte version;
	public Dictionary<int, Monster> Descriptions = new Dictionary<int, Monster>();

	#region INSTANCE
	static MonstersDescriptions instance = null;

	public static MonstersDescriptions S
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
		instance = new MonstersDescriptions();
		instance.LoadData();
	}
	#endregion

	/// <summary>
	/// The monster's prefab, the template a spawn instantiates; null for an unknown monster.
	/// </summary>
	public GameObject GenerateMonsterById(int id)
	{
		Monster monster;
		if (!Descriptions.TryGetValue(id, out monster))
		{
			Debug.LogError("Unknown monster " + id);
			return null;
		}
		return ResourcesLoader.LoadGameObject(monster.PrefabName);
	}

	/// <summary>
	/// Gives a spawned monster its identity and the aggression its spawner starts it with.
	/// </summary>
	public void CompleteMonsterSpawn(int id, GameObject inst, float startAgression)
	{
		Monster monster;
		Descriptions.TryGetValue(id, out monster);

		CharacterDamage damage = inst.GetComponent<CharacterDamage>();
		if (damage != null)
		{
			damage.ID = id;
		}

		BetterAI betterAI = inst.GetComponent<BetterAI>();
		if (betterAI != null)
		{
			betterAI.MyMobType = monster != null ? monster.TypeID : -1;
			betterAI.AgressionProperties.Agression = startAgression;
			return;
		}

		AI ai = inst.GetComponent<AI>();
		if (ai != null)
		{
			ai.Agression = startAgression;
		}
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.Monsters, "Data", this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(Descriptions.Count);
		foreach (KeyValuePair<int, Monster> pair in Descriptions)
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
			Monster monster = new Monster();
			monster.Load(reader);
			Descriptions[id] = monster;
		}
	}
	#endregion
}
