using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// What every task kind shares: its type and target, its progress and state, its difficulty and
/// its time limits.
/// </summary>
public abstract class BaseTaskData : Tasks
{
	public int ID = -1;
	public TaskTypes Type;
	public States State = States.NOT_COMPLETED;
	/// <summary>
	/// The item, mob, zone or object type the task is about; a negative ID matches any target.
	/// </summary>
	public int TargetID = -1;
	public int TargetObjectsCount = 1;
	public int CurrentAmount;
	/// <summary>
	/// 0 easy, 1 normal, 2 hard: also the phase of the task's progress background.
	/// </summary>
	public int Difficulty;
	public bool IsProgressHidden;
	/// <summary>
	/// Seconds the task lasts once started; negative means no limit.
	/// </summary>
	public float TimeLimit = -1f;
	/// <summary>
	/// Server time at which a started task with a time limit expires.
	/// </summary>
	public DateTime ExpirationTime;
	/// <summary>
	/// Game time (Time.time) at which a timed quest ends; 0 when it has no countdown.
	/// </summary>
	public float CompletionTime;

	public int GetDifficultyPhase()
	{
		return Difficulty;
	}

	/// <summary>
	/// Whether the HUD shows a progress counter (or, for timed types, the time left).
	/// </summary>
	public bool IsProgressRequired()
	{
		return (Type == TaskTypes.HOLD_OUT && CompletionTime > 0f) || Type == TaskTypes.LEARN_RECIPE || (Type != TaskTypes.REACH_ZONE && TargetObjectsCount > 1);
	}

	public bool IsExpired
	{
		get { return TimeLimit >= 0f && ServerTime.S.DateTime > ExpirationTime; }
	}

	/// <summary>
	/// Whether an event of this type on this target moves the task on.
	/// </summary>
	public bool Matches(TaskTypes type, int targetID)
	{
		return State == States.ACTIVE && Type == type && (TargetID < 0 || TargetID == targetID);
	}

	/// <summary>
	/// Adds to the progress, kept between 0 and the target count. Returns true when this completes
	/// the task.
	/// </summary>
	public bool AddProgress(int amount)
	{
		CurrentAmount = Mathf.Clamp(CurrentAmount + amount, 0, TargetObjectsCount);
		if (State != States.ACTIVE || CurrentAmount < TargetObjectsCount)
		{
			return false;
		}
		State = States.COMPLETED;
		return true;
	}

	/// <summary>
	/// Starts the time limit, if there is one, from now.
	/// </summary>
	public void StartTimeLimit()
	{
		if (TimeLimit >= 0f)
		{
			ExpirationTime = ServerTime.S.DateTime.AddSeconds(TimeLimit);
		}
	}

	/// <summary>
	/// A reward chest holding the listed items, or null for an empty list.
	/// </summary>
	public static ItemsStorage CreateChest(List<PlayerItemData> items)
	{
		if (items.Count == 0)
		{
			return null;
		}
		ItemsStorage chest = new ItemsStorage();
		chest.WeightLimit = int.MaxValue;
		for (int index = 0; index < items.Count; index++)
		{
			Item item = ShopsManager.S.GetAnyShopItem(items[index].ItemID);
			if (item == null)
			{
				item = ArtifactsDescriptions.S.GetItemByID(items[index].ItemID);
			}
			item = item.Clone();
			item.Amount = items[index].Amount;
			chest.AddItem(item);
		}
		return chest;
	}

	#region SERIALIZATION
	/// <summary>
	/// The progress part that every saved task writes: ID, state, amount and expiration.
	/// </summary>
	protected void saveProgress(BinaryWriter writer)
	{
		writer.Write(ID);
		writer.Write((int)State);
		writer.Write(CurrentAmount);
		writer.Write(ExpirationTime.ToBinary());
	}

	protected void loadProgress(BinaryReader reader)
	{
		ID = reader.ReadInt32();
		State = (States)reader.ReadInt32();
		CurrentAmount = reader.ReadInt32();
		ExpirationTime = DateTime.FromBinary(reader.ReadInt64());
	}
	#endregion

	/// <summary>
	/// Where a keyword of a task description lies, in the space of its label's parent, so a touch
	/// area can be put over it.
	/// </summary>
	public class OffsetData
	{
		public int MobID;
		public Vector3 Position;
		public Vector2 Size;
	}
}
