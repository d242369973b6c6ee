using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The rules of the contracts boards: the locations with a board, how many contracts a board
/// offers, how long an offer and a taken contract last, the templates contracts are made from, and
/// the share of a quest's money left when the player died after completing it. Loaded from
/// updatable data, held as a lazy singleton.
/// </summary>
public class TasksGeneratorSettingsReal : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	/// <summary>
	/// The locations with a contracts board, in the order the board steps through them.
	/// </summary>
	public List<int> LocationsList = new List<int>();
	/// <summary>
	/// Percent of the money reward given when the player died after completing the task.
	/// </summary>
	public int DeathPenalty = 100;
	public int ContractsLimit;
	/// <summary>
	/// Seconds an untaken offer stays on the board.
	/// </summary>
	public int OfferLifetime;
	/// <summary>
	/// Seconds a taken contract lasts; negative means no limit.
	/// </summary>
	public float ContractTimeLimit = -1f;
	public List<ContractTemplate> Templates = new List<ContractTemplate>();

	#region INSTANCE
	static TasksGeneratorSettingsReal instance = null;

	public static TasksGeneratorSettingsReal S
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
	/// Reloads in place when loaded, so existing references to S see the new rules.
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
		instance = new TasksGeneratorSettingsReal();
		instance.LoadData();
	}
	#endregion

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.TaskGeneratorSet, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		DataLists.SaveInts(writer, LocationsList);
		writer.Write(DeathPenalty);
		writer.Write(ContractsLimit);
		writer.Write(OfferLifetime);
		writer.Write(ContractTimeLimit);
		writer.Write(Templates.Count);
		for (int index = 0; index < Templates.Count; index++)
		{
			Templates[index].Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		DataLists.LoadInts(reader, LocationsList);
		DeathPenalty = reader.ReadInt32();
		ContractsLimit = reader.ReadInt32();
		OfferLifetime = reader.ReadInt32();
		ContractTimeLimit = reader.ReadSingle();
		Templates.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			ContractTemplate template = new ContractTemplate();
			template.Load(reader);
			Templates.Add(template);
		}
	}
	#endregion

	/// <summary>
	/// A kind of contract a location's board can offer: the goal, the range of its count and the
	/// rewards for each object.
	/// </summary>
	public class ContractTemplate : ISerializable
	{
		public int LocationID = -1;
		public TaskTypes Type;
		public int TargetID = -1;
		public int MinCount = 1;
		public int MaxCount = 1;
		public int ExperiencePerObject;
		public int MoneyPerObject;

		public void Save(BinaryWriter writer)
		{
			writer.Write(LocationID);
			writer.Write((int)Type);
			writer.Write(TargetID);
			writer.Write(MinCount);
			writer.Write(MaxCount);
			writer.Write(ExperiencePerObject);
			writer.Write(MoneyPerObject);
		}

		public void Load(BinaryReader reader)
		{
			LocationID = reader.ReadInt32();
			Type = (TaskTypes)reader.ReadInt32();
			TargetID = reader.ReadInt32();
			MinCount = reader.ReadInt32();
			MaxCount = reader.ReadInt32();
			ExperiencePerObject = reader.ReadInt32();
			MoneyPerObject = reader.ReadInt32();
		}
	}
}
