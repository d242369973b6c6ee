using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The description of one quest task of a map (QuestTasksSettings): its goal, the quests it waits
/// for, its rewards, sounds, dialogue NPC and what it unlocks.
/// </summary>
public class QuestTaskDescriptor : ISerializable
{
	private byte version = 0;

	public int ID = -1;
	public int MapID = -1;
	public TaskTypes TaskType;
	public int TargetID = -1;
	public int TargetObjectsCount = 1;
	public int Difficulty;
	/// <summary>
	/// For HOLD_OUT quests the seconds to hold out; for generated quests the seconds they stay
	/// open. 0 or less means none.
	/// </summary>
	public float TimeLimit;
	public bool IsPrimaryQuest;
	public bool IsFinalPrimaryQuest;
	public bool IsTutorialQuest;
	/// <summary>
	/// A template that the quests offered as contracts are made from, never given by itself.
	/// </summary>
	public bool IsGenerated;
	/// <summary>
	/// Completed without being shown among the story's quests.
	/// </summary>
	public bool IsSkipped;
	public bool IsProgressHidden;
	public bool IsIndicationForbidden;
	public int CompletionZoneID = -1;
	public int DialogNPCID = -1;
	public long MonetaryReward;
	public int ExperienceReward;
	public int SkillPointsReward;
	public List<PlayerItemData> RewardItemsList = new List<PlayerItemData>();
	/// <summary>
	/// Quests to complete before this one is given.
	/// </summary>
	public List<int> RequiredQuestIDsList = new List<int>();
	public List<int> UnlockedRecipeIDsList = new List<int>();
	public List<int> LinkedLocations = new List<int>();
	/// <summary>
	/// Item ID to amount taken from the player on completion.
	/// </summary>
	public Dictionary<int, int> ItemsRemovedOnCompletionMap = new Dictionary<int, int>();
	public UnlockedActionTypes UnlockedActionType = UnlockedActionTypes.NONE;
	public string ActivationSoundPath = string.Empty;
	public string CompletionSoundPath = string.Empty;
	public string MessageIconPath = string.Empty;

	public string QuestTitle
	{
		get { return QuestTaskData.GetHilightedTitle(ID); }
	}

	/// <summary>
	/// A new quest task of this description. With registerMode the quest's own clock starts now
	/// (the time a generated quest stays open).
	/// </summary>
	public QuestTaskData GenerateTask(Player player, bool registerMode)
	{
		QuestTaskData quest = new QuestTaskData();
		quest.ID = ID;
		Describe(quest);
		if (registerMode && IsGenerated && TimeLimit > 0f)
		{
			quest.CompletionTime = Time.time + TimeLimit;
		}
		return quest;
	}

	/// <summary>
	/// Sets the parts of a quest task that come from its description.
	/// </summary>
	public void Describe(QuestTaskData quest)
	{
		quest.Type = TaskType;
		quest.TargetID = TargetID;
		quest.TargetObjectsCount = TargetObjectsCount;
		quest.Difficulty = Difficulty;
		quest.TimeLimit = TimeLimit;
		quest.IsProgressHidden = IsProgressHidden;
		quest.IsPrimaryQuest = IsPrimaryQuest;
		quest.IsTutorialQuest = IsTutorialQuest;
		quest.IsGeneratedQuest = IsGenerated;
		quest.IsIndicationForbidden = IsIndicationForbidden;
		quest.CompletionZoneID = CompletionZoneID;
		quest.MonetaryReward = MonetaryReward;
		quest.ExperienceReward = ExperienceReward;
		quest.SkillPointsReward = SkillPointsReward;
		quest.RewardsChest = BaseTaskData.CreateChest(RewardItemsList);
		quest.LinkedLocations = LinkedLocations;
		quest.UnlockedRecipeIDsList = UnlockedRecipeIDsList;
	}

	#region SERIALIZATION
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write(MapID);
		writer.Write((int)TaskType);
		writer.Write(TargetID);
		writer.Write(TargetObjectsCount);
		writer.Write(Difficulty);
		writer.Write(TimeLimit);
		writer.Write(IsPrimaryQuest);
		writer.Write(IsFinalPrimaryQuest);
		writer.Write(IsTutorialQuest);
		writer.Write(IsGenerated);
		writer.Write(IsSkipped);
		writer.Write(IsProgressHidden);
		writer.Write(IsIndicationForbidden);
		writer.Write(CompletionZoneID);
		writer.Write(DialogNPCID);
		writer.Write(MonetaryReward);
		writer.Write(ExperienceReward);
		writer.Write(SkillPointsReward);
		DataLists.SaveItems(writer, RewardItemsList);
		DataLists.SaveInts(writer, RequiredQuestIDsList);
		DataLists.SaveInts(writer, UnlockedRecipeIDsList);
		DataLists.SaveInts(writer, LinkedLocations);
		DataLists.SaveMap(writer, ItemsRemovedOnCompletionMap);
		writer.Write((int)UnlockedActionType);
		writer.Write(ActivationSoundPath);
		writer.Write(CompletionSoundPath);
		writer.Write(MessageIconPath);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		MapID = reader.ReadInt32();
		TaskType = (TaskTypes)reader.ReadInt32();
		TargetID = reader.ReadInt32();
		TargetObjectsCount = reader.ReadInt32();
		Difficulty = reader.ReadInt32();
		TimeLimit = reader.ReadSingle();
		IsPrimaryQuest = reader.ReadBoolean();
		IsFinalPrimaryQuest = reader.ReadBoolean();
		IsTutorialQuest = reader.ReadBoolean();
		IsGenerated = reader.ReadBoolean();
		IsSkipped = reader.ReadBoolean();
		IsProgressHidden = reader.ReadBoolean();
		IsIndicationForbidden = reader.ReadBoolean();
		CompletionZoneID = reader.ReadInt32();
		DialogNPCID = reader.ReadInt32();
		MonetaryReward = reader.ReadInt64();
		ExperienceReward = reader.ReadInt32();
		SkillPointsReward = reader.ReadInt32();
		DataLists.LoadItems(reader, RewardItemsList);
		DataLists.LoadInts(reader, RequiredQuestIDsList);
		DataLists.LoadInts(reader, UnlockedRecipeIDsList);
		DataLists.LoadInts(reader, LinkedLocations);
		DataLists.LoadMap(reader, ItemsRemovedOnCompletionMap);
		UnlockedActionType = (UnlockedActionTypes)reader.ReadInt32();
		ActivationSoundPath = reader.ReadString();
		CompletionSoundPath = reader.ReadString();
		MessageIconPath = reader.ReadString();
	}
	#endregion

	/// <summary>
	/// A game function that taking the quest makes available.
	/// </summary>
	public enum UnlockedActionTypes
	{
		NONE,
		ALLOW_INVENTORY_ACCESS,
		ALLOW_THROWABLE_WEAPONS,
	}

	/// <summary>
	/// The side of a HUD element where UIHilight puts its arrow.
	/// </summary>
	public enum UIHilightTypes
	{
		BOTTOM,
		LEFT,
		RIGHT,
		TOP,
	}

	/// <summary>
	/// The HUD elements UIHilight can point at.
	/// </summary>
	public enum UIHilightedElementTypes
	{
		HUD_FIRE_BUTTON,
		HUD_FIRST_BELT_SLOT,
		HUD_FIRST_CRAFT_SHORTCUT,
		HUD_FIRST_FILLED_BELT_SLOT,
		HUD_FIRST_CAMPFIRE_FUEL_BUTTON,
		HUD_INVENTORY_BUTTON,
		HUD_QUEST_SELECTOR,
		HUD_RECIPES_BUTTON,
		HUD_SETTINGS_BUTTON,
		HUD_TARGET_BELT_SLOT,
		HUD_TASKS_BUTTON,
		HUD_THROW_BUTTON,
	}
}
