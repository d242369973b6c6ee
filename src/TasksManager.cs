using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The player's tasks: taken contracts (and inventory recoveries), the quest tasks of the current
/// map, the global tasks of the game mode and the challenges. The game's events move them on; the
/// HUD and the windows hear of changes through the events below. Saved with the player.
/// </summary>
public class TasksManager : ISerializable
{
	private byte version = 0;
	private Player player;

	public ContractsBoard contractsBoard;
	/// <summary>
	/// Taken contracts and inventory recovery tasks.
	/// </summary>
	public List<TaskData> Tasks = new List<TaskData>();
	private HashSet<QuestTaskData> questTasks = new HashSet<QuestTaskData>();
	private List<GlobalTaskData> globalTasks = new List<GlobalTaskData>();
	private List<ChallengeTaskData> challengeTasks = new List<ChallengeTaskData>();
	private List<QuestTaskData> tempQuests = new List<QuestTaskData>();
	private List<QuestTaskDescriptor> tempDescriptors = new List<QuestTaskDescriptor>();

	/// <summary>
	/// Set when tasks may have become available (a new game, a load, a completed quest); the lists
	/// are filled up on their next reading.
	/// </summary>
	public bool RefreshQuestsRequest = true;

	public Action OnGlobalTasksChanged;
	public Action OnQuestTasksChanged;
	/// <summary>
	/// A taken quest is completed and delivered: the HUD reports it, then calls CompleteQuestTask.
	/// </summary>
	public Action<QuestTaskData> OnQuestTaskCompletion;
	/// <summary>
	/// A taken quest is completed but must still be brought to its completion zone.
	/// </summary>
	public Action<QuestTaskData> OnQuestTaskDeliveryStart;

	public TasksManager(Player player)
	{
		this.player = player;
		contractsBoard = new ContractsBoard(player);
	}

	public HashSet<QuestTaskData> QuestTasks
	{
		get
		{
			refresh();
			return questTasks;
		}
	}

	public List<GlobalTaskData> GlobalTasks
	{
		get
		{
			refresh();
			return globalTasks;
		}
	}

	public void Reset()
	{
		Tasks.Clear();
		questTasks.Clear();
		globalTasks.Clear();
		challengeTasks.Clear();
		contractsBoard.Reset();
		RefreshQuestsRequest = true;
	}

	#region CONTRACTS
	public void AddTask(TaskData task)
	{
		task.StartTimeLimit();
		Tasks.Add(task);
	}

	public void RevokeTask(TaskData task)
	{
		Tasks.Remove(task);
		if (task.Type != TaskTypes.RECOVER_INVENTORY)
		{
			contractsBoard.RemoveTakenTask(task);
		}
	}

	/// <summary>
	/// Gives a completed task's rewards (the money cut to DeathPenalty percent when the player died
	/// after completing it) and frees its place on the board.
	/// </summary>
	public void ReportCompletedTask(TaskData task)
	{
		if (task.State != BaseTaskData.States.COMPLETED)
		{
			return;
		}
		long money = task.RewardsData.Money;
		if (task.HasPlayerDiedAfterCompletion)
		{
			money = money * TasksGeneratorSettingsReal.S.DeathPenalty / 100;
		}
		player.PlayerData.AddExperience(task.RewardsData.Experience);
		player.PlayerData.AddMoney(Item.CurrencyTypes.Ingame, money);
		if (task.RewardsData.Chest != null)
		{
			for (int index = 0; index < task.RewardsData.Chest.ItemsCount; index++)
			{
				player.Inventory.AddItem(task.RewardsData.Chest[index]);
			}
		}
		task.IsReported = true;
		if (task.Type != TaskTypes.RECOVER_INVENTORY)
		{
			contractsBoard.RemoveTakenTask(task);
		}
		showMessage(task);
	}

	/// <summary>
	/// Adds the tasks of a type at a location to the list.
	/// </summary>
	public void GetTasks(TaskTypes type, int locationID, ref List<TaskData> tasks)
	{
		for (int index = 0; index < Tasks.Count; index++)
		{
			if (Tasks[index].Type == type && Tasks[index].LocationID == locationID)
			{
				tasks.Add(Tasks[index]);
			}
		}
	}

	/// <summary>
	/// Adds the tasks of a type and state at a location to the list.
	/// </summary>
	public void GetTasks(TaskTypes type, BaseTaskData.States state, int locationID, ref List<TaskData> tasks)
	{
		for (int index = 0; index < Tasks.Count; index++)
		{
			if (Tasks[index].Type == type && Tasks[index].State == state && Tasks[index].LocationID == locationID)
			{
				tasks.Add(Tasks[index]);
			}
		}
	}
	#endregion

	#region QUESTS
	public bool IsQuestTaskActive(int questID)
	{
		foreach (QuestTaskData quest in QuestTasks)
		{
			if (quest.ID == questID && quest.IsTaken && quest.State == BaseTaskData.States.ACTIVE)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Adds a new, untaken quest of this description.
	/// </summary>
	public QuestTaskData GenerateQuestTask(QuestTaskDescriptor descriptor)
	{
		QuestTaskData quest = descriptor.GenerateTask(player, true);
		questTasks.Add(quest);
		return quest;
	}

	/// <summary>
	/// Takes the untaken quest of this description that the player chose (an optional quest of a
	/// second map).
	/// </summary>
	public void ProcessCustomQuestTaking(QuestTaskDescriptor descriptor)
	{
		QuestTaskData quest = findQuest(descriptor.ID);
		if (quest != null && !quest.IsTaken)
		{
			takeQuest(quest);
		}
		questTasksChanged();
	}

	/// <summary>
	/// Gives up a quest. On a second map, and for generated quests, it leaves the list (a second
	/// map's optional quest is offered again).
	/// </summary>
	public void AbandonOptionalQuest(QuestTaskData quest)
	{
		player.RevokeQuestTask(quest);
		if (quest.IsGeneratedQuest || GlobalPlayerData.S.IsSecondMapMode())
		{
			questTasks.Remove(quest);
			RefreshQuestsRequest = true;
		}
		questTasksChanged();
	}

	/// <summary>
	/// Ends a completed quest: it is registered as completed before the player is rewarded (the
	/// rewarding may save the game), and the quests waiting for it become available.
	/// </summary>
	public void CompleteQuestTask(QuestTaskData quest)
	{
		if (quest.State != BaseTaskData.States.COMPLETED)
		{
			return;
		}
		questTasks.Remove(quest);
		player.PlayerData.CompletedQuestTaskIDs.Add(quest.ID);
		if (GlobalPlayerData.S.IsStoryMode() && quest.IsPrimaryQuest)
		{
			GlobalPlayerData.S.RegisterCompletedStoryQuest(quest.ID);
		}
		RefreshQuestsRequest = true;
		player.ReportCompletedQuestTask(quest);
		if (quest.IsPrimaryQuest && opensQuestWithRecipes(quest))
		{
			HUD.ForcebShowUnlockedRecipes = true;
		}
		questTasksChanged();
	}

	/// <summary>
	/// Whether a quest of the map that waited for this one is now open and brings recipes (its
	/// own list, or recipes linked to it): the HUD then starts it with its dialogue and the recipes
	/// learned.
	/// </summary>
	private bool opensQuestWithRecipes(QuestTaskData quest)
	{
		List<QuestTaskDescriptor> descriptors = QuestTasksSettings.S.GetDescriptors(GlobalPlayerData.S.CurrentMapID);
		for (int index = 0; descriptors != null && index < descriptors.Count; index++)
		{
			QuestTaskDescriptor descriptor = descriptors[index];
			if (!descriptor.RequiredQuestIDsList.Contains(quest.ID) || !areRequirementsMet(descriptor))
			{
				continue;
			}
			if (descriptor.UnlockedRecipeIDsList.Count > 0)
			{
				return true;
			}
			foreach (RecipeData recipe in RecipesManager.S.RecipesMap.Values)
			{
				if (recipe.LinkedQuestIDs.Contains(descriptor.ID))
				{
					return true;
				}
			}
		}
		return false;
	}

	private QuestTaskData findQuest(int questID)
	{
		foreach (QuestTaskData quest in questTasks)
		{
			if (quest.ID == questID)
			{
				return quest;
			}
		}
		return null;
	}

	private bool areRequirementsMet(QuestTaskDescriptor descriptor)
	{
		for (int index = 0; index < descriptor.RequiredQuestIDsList.Count; index++)
		{
			if (!player.PlayerData.IsQuestTaskCompleted(descriptor.RequiredQuestIDsList[index]))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Takes a quest at the location of the current map, starts a HOLD_OUT countdown and unlocks
	/// the game function the quest brings.
	/// </summary>
	private void takeQuest(QuestTaskData quest)
	{
		MapDescription map = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
		LocationData location = map != null ? LocationsManager.S.FindLocationData(map.SceneName) : null;
		player.TakeQuestTask(quest, location != null ? location.ID : player.LoadedLocationID);
		if (quest.Type == TaskTypes.HOLD_OUT && quest.TimeLimit > 0f)
		{
			quest.CompletionTime = Time.time + quest.TimeLimit;
		}

		QuestTaskDescriptor.UnlockedActionTypes action = QuestTasksSettings.S.GetQuestDescriptor(quest.ID).UnlockedActionType;
		if (action != QuestTaskDescriptor.UnlockedActionTypes.NONE && HUD.Instance != null)
		{
			HUD.Instance.OnFunctionalityUnlock(action);
		}
	}

	/// <summary>
	/// A completed quest with a completion zone the player is not in starts its delivery;
	/// otherwise it is delivered.
	/// </summary>
	private void onQuestCompleted(QuestTaskData quest)
	{
		if (quest.CompletionZoneID >= 0 && !QuestZoneTrigger.HasPlayerEnteredZone(quest.CompletionZoneID))
		{
			if (OnQuestTaskDeliveryStart != null)
			{
				OnQuestTaskDeliveryStart(quest);
			}
			return;
		}
		quest.IsDelivered = true;
		if (OnQuestTaskCompletion != null)
		{
			OnQuestTaskCompletion(quest);
		}
	}

	/// <summary>
	/// On a second map, an expired generated quest is withdrawn, and while none is open a new one
	/// from the map's templates is offered through the HUD.
	/// </summary>
	private void processGeneratedQuests()
	{
		bool bOpen = false;
		tempQuests.Clear();
		tempQuests.AddRange(QuestTasks);
		for (int index = 0; index < tempQuests.Count; index++)
		{
			QuestTaskData quest = tempQuests[index];
			if (!quest.IsGeneratedQuest)
			{
				continue;
			}
			if (quest.State == BaseTaskData.States.ACTIVE && quest.CompletionTime > 0f && Time.time > quest.CompletionTime)
			{
				quest.State = BaseTaskData.States.FAILED;
				questTasks.Remove(quest);
				if (HUD.Instance != null)
				{
					HUD.Instance.RemoveGeneratedQuestMessage(quest);
					HUD.Instance.OnPlayerAbandonedSecondaryQuestTask(quest);
				}
			}
			else
			{
				bOpen = true;
			}
		}

		List<QuestTaskDescriptor> descriptors = QuestTasksSettings.S.GetDescriptors(GlobalPlayerData.S.CurrentMapID);
		if (bOpen || descriptors == null)
		{
			return;
		}
		tempDescriptors.Clear();
		for (int index = 0; index < descriptors.Count; index++)
		{
			if (descriptors[index].IsGenerated && areRequirementsMet(descriptors[index]))
			{
				tempDescriptors.Add(descriptors[index]);
			}
		}
		if (tempDescriptors.Count > 0)
		{
			QuestTaskData quest = GenerateQuestTask(tempDescriptors[UnityEngine.Random.Range(0, tempDescriptors.Count)]);
			if (HUD.Instance != null)
			{
				HUD.Instance.RegisterGeneratedQuestMessage(quest);
			}
			questTasksChanged();
		}
	}
	#endregion

	#region REFRESH
	/// <summary>
	/// Fills the lists with the tasks that became available: the current map's quests whose
	/// required quests are completed (primary ones taken at once; a second map's optional ones
	/// offered through HUD messages instead), the mode's uncompleted global tasks and the
	/// challenges.
	/// </summary>
	private void refresh()
	{
		if (!RefreshQuestsRequest)
		{
			return;
		}
		RefreshQuestsRequest = false;
		GlobalPlayerData globalData = GlobalPlayerData.S;
		bool bSecondMap = globalData.IsSecondMapMode();

		List<QuestTaskDescriptor> descriptors = QuestTasksSettings.S.GetDescriptors(globalData.CurrentMapID);
		for (int index = 0; descriptors != null && index < descriptors.Count; index++)
		{
			QuestTaskDescriptor descriptor = descriptors[index];
			if (descriptor.IsGenerated || findQuest(descriptor.ID) != null || player.PlayerData.IsQuestTaskCompleted(descriptor.ID) || !areRequirementsMet(descriptor))
			{
				continue;
			}
			if (bSecondMap && !descriptor.IsPrimaryQuest)
			{
				if (HUD.Instance != null)
				{
					HUD.Instance.RegisterSecondaryQuestMessage(descriptor);
				}
				continue;
			}
			QuestTaskData quest = GenerateQuestTask(descriptor);
			if (descriptor.IsPrimaryQuest)
			{
				takeQuest(quest);
			}
		}
		// The optional quests' messages need a HUD, so on a second map the refresh waits for one.
		if (bSecondMap && HUD.Instance == null)
		{
			RefreshQuestsRequest = true;
		}

		List<GlobalTaskDescriptor> globalDescriptors = GlobalTasksSettings.S.GetDescriptors(globalData.CurrentGameMode);
		for (int index = 0; globalDescriptors != null && index < globalDescriptors.Count; index++)
		{
			GlobalTaskDescriptor descriptor = globalDescriptors[index];
			if (!globalData.IsGlobalTaskCompleted(descriptor.GlobalTaskID) && globalTasks.Find(task => task.ID == descriptor.GlobalTaskID) == null)
			{
				globalTasks.Add(descriptor.GenerateTask(player, true));
			}
		}

		List<ChallengeTaskDescriptor> challengeDescriptors = ChallengeTasksSettings.S.Descriptors;
		for (int index = 0; index < challengeDescriptors.Count; index++)
		{
			ChallengeTaskDescriptor descriptor = challengeDescriptors[index];
			if (challengeTasks.Find(task => task.ID == descriptor.ChallengeTaskID) == null)
			{
				challengeTasks.Add(descriptor.GenerateTask());
			}
		}
	}
	#endregion

	#region PROGRESS
	/// <summary>
	/// Moves on every task that an event of this type on this target concerns: taken contracts and
	/// taken quests always, global tasks and challenges only for bGlobal (new achievements, not
	/// items given back or taken away).
	/// </summary>
	private void progress(TaskTypes type, int targetID, int amount, bool bGlobal)
	{
		for (int index = 0; index < Tasks.Count; index++)
		{
			TaskData task = Tasks[index];
			if (task.Matches(type, targetID))
			{
				bool bCompleted = task.AddProgress(amount);
				showMessage(task);
				if (bCompleted)
				{
					// Reported at once, it leaves the list.
					onTaskCompleted(task);
					index--;
				}
			}
		}

		// A copy, as the completion handlers may change the quests.
		tempQuests.Clear();
		tempQuests.AddRange(QuestTasks);
		for (int index = 0; index < tempQuests.Count; index++)
		{
			QuestTaskData quest = tempQuests[index];
			if (quest.IsTaken && quest.Matches(type, targetID))
			{
				bool bCompleted = quest.AddProgress(amount);
				if (quest.onProgressChanged != null)
				{
					quest.onProgressChanged();
				}
				if (bCompleted)
				{
					onQuestCompleted(quest);
				}
			}
		}

		if (!bGlobal)
		{
			return;
		}
		for (int index = 0; index < globalTasks.Count; index++)
		{
			GlobalTaskData task = globalTasks[index];
			if (task.Matches(type, targetID) && task.AddProgress(amount))
			{
				GlobalPlayerData.S.RegisterCompletedGlobalTask(task.ID);
				player.ReportCompletedGlobalTask(task);
				showMessage(task);
				if (OnGlobalTasksChanged != null)
				{
					OnGlobalTasksChanged();
				}
			}
		}
		for (int index = 0; index < challengeTasks.Count; index++)
		{
			if (challengeTasks[index].Matches(type, targetID) && challengeTasks[index].AddProgress(amount))
			{
				player.ReportCompletedChallengeTask(challengeTasks[index]);
			}
		}
	}

	/// <summary>
	/// A taken contract is done: the player is paid its rewards, which its completion window lists.
	/// </summary>
	private void onTaskCompleted(TaskData task)
	{
		player.ReportCompletedTask(task);
		TaskCompletionWindow.CompletedTask = task;
		UIWindowsManager.OpenWindow<TaskCompletionWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
	}

	/// <summary>
	/// A negative amount means items consumed or put away. bReturnedFromStorage: the items come
	/// back from the player's own storage, so they are no new find for global tasks.
	/// </summary>
	public void OnItemPickup(Item item, int amount, bool bReturnedFromStorage)
	{
		bool bGlobal = amount > 0 && !bReturnedFromStorage;
		progress(TaskTypes.FIND_ITEM, item.ID, amount, bGlobal);
		progress(TaskTypes.COLLECTION, item.ID, amount, bGlobal);
		progress(TaskTypes.UNIQUE_SEARCH_NEW, item.ID, amount, bGlobal);
		if (amount > 0)
		{
			progress(TaskTypes.LEARN_RECIPE, item.ID, amount, bGlobal);
		}
	}

	public void OnPlayerUsedItem(Item item)
	{
		progress(TaskTypes.USE_ITEM, item.ID, 1, true);
		progress(TaskTypes.BLOW_ITEM, item.ID, 1, true);
		progress(TaskTypes.SLEEP, item.ID, 1, true);
	}

	public void OnMobKilled(int mobID)
	{
		progress(TaskTypes.KILL_MOB, mobID, 1, true);
	}

	public void OnDestroyedInteractiveObject(EntityController.EntityTypes type)
	{
		progress(TaskTypes.KILL_OBJECT, (int)type, 1, true);
	}

	public void OnPlayerOpenedGenericDoor()
	{
		progress(TaskTypes.OPEN_DOOR, -1, 1, true);
	}

	public void OnSurgeEnd()
	{
		progress(TaskTypes.HOLD_OUT, -1, 1, true);
	}

	/// <summary>
	/// Counts the day for SURVIVE tasks, fails the tasks whose time ran out and, on a second map,
	/// renews the generated quest.
	/// </summary>
	public void OnDayChanged()
	{
		progress(TaskTypes.SURVIVE, -1, 1, true);
		for (int index = 0; index < Tasks.Count; index++)
		{
			expire(Tasks[index]);
		}
		for (int index = 0; index < globalTasks.Count; index++)
		{
			expire(globalTasks[index]);
		}
		if (GlobalPlayerData.S.IsSecondMapMode())
		{
			processGeneratedQuests();
		}
	}

	/// <summary>
	/// Reaching a zone completes REACH_ZONE quests and delivers the completed quests bound for it.
	/// </summary>
	public void OnPlayerEnteredZone(int zoneID)
	{
		progress(TaskTypes.REACH_ZONE, zoneID, 1, true);
		tempQuests.Clear();
		tempQuests.AddRange(QuestTasks);
		for (int index = 0; index < tempQuests.Count; index++)
		{
			QuestTaskData quest = tempQuests[index];
			if (quest.IsTaken && quest.State == BaseTaskData.States.COMPLETED && !quest.IsDelivered && quest.CompletionZoneID == zoneID)
			{
				onQuestCompleted(quest);
			}
		}
	}

	/// <summary>
	/// Completed contracts and quests not yet reported lose part of their money.
	/// </summary>
	public void OnPlayerDeath()
	{
		for (int index = 0; index < Tasks.Count; index++)
		{
			if (Tasks[index].State == BaseTaskData.States.COMPLETED && !Tasks[index].IsReported)
			{
				player.SetDiedAfterCompletionTaskFlag(Tasks[index]);
			}
		}
		foreach (QuestTaskData quest in QuestTasks)
		{
			if (quest.IsTaken && quest.State == BaseTaskData.States.COMPLETED)
			{
				player.SetDiedAfterCompletionTaskFlag(quest);
			}
		}
	}

	private void expire(BaseTaskData task)
	{
		if (task.State == BaseTaskData.States.ACTIVE && task.IsExpired)
		{
			task.State = BaseTaskData.States.FAILED;
			showMessage(task);
		}
	}

	private void showMessage(object source)
	{
		if (HUD.Instance != null)
		{
			HUD.Instance.ShowMessage(new HUD.MessageData(source));
		}
	}

	private void questTasksChanged()
	{
		if (OnQuestTasksChanged != null)
		{
			OnQuestTasksChanged();
		}
	}
	#endregion

	#region SERIALIZATION
	/// <summary>
	/// Layout: version, the taken tasks, the quests, the global tasks, the challenges, then the
	/// contracts board (which keeps only its offers; the taken contracts are registered with it
	/// again on loading, before it loads).
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(Tasks.Count);
		for (int index = 0; index < Tasks.Count; index++)
		{
			Tasks[index].Save(writer);
		}
		writer.Write(questTasks.Count);
		foreach (QuestTaskData quest in questTasks)
		{
			quest.Save(writer);
		}
		writer.Write(globalTasks.Count);
		for (int index = 0; index < globalTasks.Count; index++)
		{
			globalTasks[index].Save(writer);
		}
		writer.Write(challengeTasks.Count);
		for (int index = 0; index < challengeTasks.Count; index++)
		{
			challengeTasks[index].Save(writer);
		}
		contractsBoard.Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		Reset();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			TaskData task = new TaskData(null);
			task.Load(reader);
			Tasks.Add(task);
			if (task.Type != TaskTypes.RECOVER_INVENTORY)
			{
				contractsBoard.RegisterTakenTask(task);
			}
		}
		count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			QuestTaskData quest = new QuestTaskData();
			quest.Load(reader);
			questTasks.Add(quest);
		}
		count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			GlobalTaskData task = new GlobalTaskData();
			task.Load(reader);
			globalTasks.Add(task);
		}
		count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			ChallengeTaskData task = new ChallengeTaskData();
			task.Load(reader);
			challengeTasks.Add(task);
		}
		contractsBoard.Load(reader);
	}
	#endregion
}
