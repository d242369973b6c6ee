/*
 * Holds one challenge's goal and rewards and reads and writes them as a versioned binary record.
 * It fills ChallengeTaskData objects from them, both for new tasks and for tasks restored from a
 * save.
 */
using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// The description of a challenge: its goal and its rewards.
/// </summary>
public class ChallengeTaskDescriptor : ISerializable
{
	private byte version = 0;

	public int ChallengeTaskID = -1;
	public TaskTypes TaskType;
	public int TargetID = -1;
	public int TargetObjectsCount = 1;
	public int Difficulty;
	public List<ChallengeTaskReward> RewardsList = new List<ChallengeTaskReward>();

	public ChallengeTaskData GenerateTask()
	{
		// Only this path sets the ID. Describe copies the goal fields but not the rewards, so the
		// same method also serves loaded tasks.
		ChallengeTaskData task = new ChallengeTaskData();
		task.ID = ChallengeTaskID;
		Describe(task);
		return task;
	}

	public void Describe(ChallengeTaskData task)
	{
		task.Type = TaskType;
		task.TargetID = TargetID;
		task.TargetObjectsCount = TargetObjectsCount;
		task.Difficulty = Difficulty;
	}

	#region SERIALIZATION
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ChallengeTaskID);
		writer.Write((int)TaskType);
		writer.Write(TargetID);
		writer.Write(TargetObjectsCount);
		writer.Write(Difficulty);
		// The reward count goes first so Load knows how many records follow.
		writer.Write(RewardsList.Count);
		for (int index = 0; index < RewardsList.Count; index++)
		{
			RewardsList[index].Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ChallengeTaskID = reader.ReadInt32();
		TaskType = (TaskTypes)reader.ReadInt32();
		TargetID = reader.ReadInt32();
		TargetObjectsCount = reader.ReadInt32();
		Difficulty = reader.ReadInt32();
		// Cleared first so loading into an existing descriptor replaces its rewards.
		RewardsList.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			ChallengeTaskReward reward = new ChallengeTaskReward();
			reward.Load(reader);
			RewardsList.Add(reward);
		}
	}
	#endregion
}
