using System;
using System.IO;
using Shared;

/// <summary>
/// A contract of a location's board (or the recovery of the dropped inventory): taken by the
/// player, rewarded when reported.
/// </summary>
public class TaskData : BaseTaskData, ISerializable
{
	private byte version = 0;

	public int ServerID = -1;
	public int LocationID = -1;
	/// <summary>
	/// The index of the dropped inventory that a recovery task is about.
	/// </summary>
	public int UserIndex = -1;
	/// <summary>
	/// Server time at which the offer leaves the board untaken.
	/// </summary>
	public DateTime ContractBoardExpirationDate;
	public bool HasPlayerDiedAfterCompletion;
	public bool IsReported;
	public Rewards RewardsData = new Rewards();

	/// <summary>
	/// A new task takes a new server ID from the player's account; a null player (for loading)
	/// leaves it to Load.
	/// </summary>
	public TaskData(Player player)
	{
		if (player != null)
		{
			ServerID = player.Account.GetNewTaskServerID();
		}
	}

	public TaskData(Player player, int locationID, TaskTypes type, int targetID, int targetObjectsCount) : this(player)
	{
		LocationID = locationID;
		Type = type;
		TargetID = targetID;
		TargetObjectsCount = targetObjectsCount;
	}

	#region SERIALIZATION
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		saveProgress(writer);
		writer.Write((int)Type);
		writer.Write(TargetID);
		writer.Write(TargetObjectsCount);
		writer.Write(Difficulty);
		writer.Write(IsProgressHidden);
		writer.Write(TimeLimit);
		writer.Write(ServerID);
		writer.Write(LocationID);
		writer.Write(UserIndex);
		writer.Write(ContractBoardExpirationDate.ToBinary());
		writer.Write(HasPlayerDiedAfterCompletion);
		writer.Write(IsReported);
		writer.Write(RewardsData.Experience);
		writer.Write(RewardsData.Money);
		writer.Write(RewardsData.Chest != null);
		if (RewardsData.Chest != null)
		{
			RewardsData.Chest.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		loadProgress(reader);
		Type = (TaskTypes)reader.ReadInt32();
		TargetID = reader.ReadInt32();
		TargetObjectsCount = reader.ReadInt32();
		Difficulty = reader.ReadInt32();
		IsProgressHidden = reader.ReadBoolean();
		TimeLimit = reader.ReadSingle();
		ServerID = reader.ReadInt32();
		LocationID = reader.ReadInt32();
		UserIndex = reader.ReadInt32();
		ContractBoardExpirationDate = DateTime.FromBinary(reader.ReadInt64());
		HasPlayerDiedAfterCompletion = reader.ReadBoolean();
		IsReported = reader.ReadBoolean();
		RewardsData.Experience = reader.ReadInt32();
		RewardsData.Money = reader.ReadInt64();
		RewardsData.Chest = null;
		if (reader.ReadBoolean())
		{
			RewardsData.Chest = new ItemsStorage();
			RewardsData.Chest.WeightLimit = int.MaxValue;
			RewardsData.Chest.Load(reader);
		}
	}
	#endregion

	/// <summary>
	/// What reporting the completed task gives.
	/// </summary>
	public class Rewards
	{
		public int Experience;
		public long Money;
		public ItemsStorage Chest;
	}
}
