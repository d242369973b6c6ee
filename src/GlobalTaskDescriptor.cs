using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// The description of a global task: its goal, the game modes it belongs to, its reward and its
/// Google Play Games achievement.
/// </summary>
public class GlobalTaskDescriptor : ISerializable
{
	private byte version = 0;

	public int GlobalTaskID = -1;
	public string GooglePlayGamesID = string.Empty;
	public List<GameModes> SupportedGameModesList = new List<GameModes>();
	public TaskTypes TaskType;
	public int TargetID = -1;
	public int TargetObjectsCount = 1;
	public int Difficulty;
	/// <summary>
	/// Seconds the task lasts once given; negative means no limit.
	/// </summary>
	public float TimeLimit = -1f;
	public int RewardItemID = -1;
	public int RewardItemAmountOverride;
	public List<PlayerItemData> RewardItemsList = new List<PlayerItemData>();

	/// <summary>
	/// A new global task of this description; with registerMode its time limit starts now.
	/// </summary>
	public GlobalTaskData GenerateTask(Player player, bool registerMode)
	{
		GlobalTaskData task = new GlobalTaskData();
		task.ID = GlobalTaskID;
		Describe(task);
		if (registerMode)
		{
			task.StartTimeLimit();
		}
		return task;
	}

	public void Describe(GlobalTaskData task)
	{
		task.Type = TaskType;
		task.TargetID = TargetID;
		task.TargetObjectsCount = TargetObjectsCount;
		task.Difficulty = Difficulty;
		task.TimeLimit = TimeLimit;
		task.RewardItemID = RewardItemID;
		task.RewardItemAmountOverride = RewardItemAmountOverride;
		task.RewardsChest = BaseTaskData.CreateChest(RewardItemsList);
	}

	#region SERIALIZATION
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(GlobalTaskID);
		writer.Write(GooglePlayGamesID);
		writer.Write(SupportedGameModesList.Count);
		for (int index = 0; index < SupportedGameModesList.Count; index++)
		{
			writer.Write((int)SupportedGameModesList[index]);
		}
		writer.Write((int)TaskType);
		writer.Write(TargetID);
		writer.Write(TargetObjectsCount);
		writer.Write(Difficulty);
		writer.Write(TimeLimit);
		writer.Write(RewardItemID);
		writer.Write(RewardItemAmountOverride);
		DataLists.SaveItems(writer, RewardItemsList);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		GlobalTaskID = reader.ReadInt32();
		GooglePlayGamesID = reader.ReadString();
		SupportedGameModesList.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			SupportedGameModesList.Add((GameModes)reader.ReadInt32());
		}
		TaskType = (TaskTypes)reader.ReadInt32();
		TargetID = reader.ReadInt32();
		TargetObjectsCount = reader.ReadInt32();
		Difficulty = reader.ReadInt32();
		TimeLimit = reader.ReadSingle();
		RewardItemID = reader.ReadInt32();
		RewardItemAmountOverride = reader.ReadInt32();
		DataLists.LoadItems(reader, RewardItemsList);
	}
	#endregion
}
