using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// Groups of monsters that spawn together (a pack), loaded from updatable data as a lazy singleton.
/// </summary>
public class MobGroupsDescriptions : ISerializable
{
	/// <summary>
	/// One kind of monster in a group and how many of it spawn (both bounds included).
	/// </summary>
	public class Member : ISerializable
	{
		public int MonsterID;
		public int MinAmount = 1;
		public int MaxAmount = 1;

		public void Save(BinaryWriter writer)
		{
			writer.Write(MonsterID);
			writer.Write(MinAmount);
			writer.Write(MaxAmount);
		}

		public void Load(BinaryReader reader)
		{
			MonsterID = reader.ReadInt32();
			MinAmount = reader.ReadInt32();
			MaxAmount = reader.ReadInt32();
		}
	}

	byte version;
	public Dictionary<int, List<Member>> Groups = new Dictionary<int, List<Member>>();

	#region INSTANCE
	static MobGroupsDescriptions instance = null;

	public static MobGroupsDescriptions S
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
		instance = new MobGroupsDescriptions();
		instance.LoadData();
	}
	#endregion

	/// <summary>
	/// The monster IDs one spawn of the group gives, each repeated by its rolled amount; null for
	/// an unknown group.
	/// </summary>
	public List<int> GenerateMonsters(int groupID)
	{
		List<Member> members;
		if (!Groups.TryGetValue(groupID, out members))
		{
			return null;
		}
		List<int> result = new List<int>();
		for (int i = 0; i < members.Count; i++)
		{
			int amount = Random.Range(members[i].MinAmount, members[i].MaxAmount + 1);
			for (int j = 0; j < amount; j++)
			{
				result.Add(members[i].MonsterID);
			}
		}
		return result;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.MobGroups, "Data", this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(Groups.Count);
		foreach (KeyValuePair<int, List<Member>> pair in Groups)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value.Count);
			for (int i = 0; i < pair.Value.Count; i++)
			{
				pair.Value[i].Save(writer);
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
			int membersCount = reader.ReadInt32();
			List<Member> members = new List<Member>(membersCount);
			for (int j = 0; j < membersCount; j++)
			{
				Member member = new Member();
				member.Load(reader);
				members.Add(member);
			}
			Groups[id] = members;
		}
	}
	#endregion
}
