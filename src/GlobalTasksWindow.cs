/*
 * Builds a full-screen journal window with four switchable tabs: a task list shared by global
 * tasks and quest tasks, a statistics sheet, and a log. The Filter property is the single switch
 * point: it shows one of the three list views and refills it. The player's tasks manager events
 * refill the task list while its tab is open, and Update ticks the visible task rows or the
 * game-time row once a second. The static RequestedFilter and OnClosed fields let outside code
 * choose the opening tab and get a one-shot callback after the window closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class GlobalTasksWindow : UIWindow
{
	/// <summary>
	/// Indexed by a task type cast to int; every type value used must lie in 0..19 to index this
	/// table.
	/// </summary>
	private static int[] taskTypePriorities = createTaskTypePriorities();
	
	public UIControlsGroup FilterButtonsGroup;
	public UIListView GlobalTasksListView;
	public UIListView StatisticsListView;
	public UIListView LogListView;
	public UICustomButton CloseButton;
	public UILabel HeaderLabel;
	public UILabel NoItemsLabel;
	public UILabel NoLogEntriesLabel;
	public GameObject FilterButtonPrefab;
	
	// список вкладок
	private BetterList<UICheckButton> filtersList = new BetterList<UICheckButton>();	
	// список всех завершенных глобальных заданий
	private UIList<UIGlobalTaskItem, GlobalTaskItemsListConfigurator> globalTaskItemsList;
	/// <summary>
	/// Reused scratch buffer for sorting each group of global tasks before their rows are added; it
	/// is cleared before each use.
	/// </summary>
	private BetterList<GlobalTaskData> tempTasksList = new BetterList<GlobalTaskData>();
	// список статистики
	private UIList<UICharacteristic, StatisticsListConfigurator> statisticsList;	
	/// <summary>
	/// Minus one means the discovery percent has not been read yet; fillStatisticsList reads it
	/// once per window instance and caches it here.
	/// </summary>
	private int FOWDiscoveryPercent = -1;
	// список записей в журнале
	private UIList<UILogItem, LogEntriesListConfigurator> logList;	
	// коллайдер
	private BoxCollider2D BoxCollision;
	
	// тип фильтра, который должен выбраться при открытии окна заданий
	public static Filters RequestedFilter = Filters.QUEST_TASKS;
	// текущая локация (для фильтрации заданий)
	public static LocationData Location = null;
	private Filters filter;
	/// <summary>
	/// Real-time moment of the next once-a-second refresh in Update; it starts at zero, so the
	/// first qualifying frame refreshes at once.
	/// </summary>
	private float refreshTime;
	/// <summary>
	/// Row for the played-time statistic, kept so Update can rewrite its value in place without
	/// rebuilding the list.
	/// </summary>
	private StatisticsListConfigurator gameTimeConfigurator;
	// событие закрытия
	public static System.Action OnClosed = null;
	// количество тикающих анимаций (хак для убирания перемешивания объектов после анимации)
	private static int animationTickCount = 0;
	
	// приоритеты сортировки по типам заданий
	private static int[] createTaskTypePriorities()
	{
		// Indexes 12, 13 and 19 are never set and stay 0, so those types sort together with type
		// 5, ahead of everything else.
		int[] priorities = new int[20];
		priorities[5] = 0;
		priorities[16] = 1;
		priorities[17] = 2;
		priorities[18] = 3;
		priorities[8] = 4;
		priorities[7] = 5;
		priorities[0] = 6;
		priorities[1] = 7;
		priorities[11] = 8;
		priorities[6] = 9;
		priorities[14] = 10;
		priorities[15] = 11;
		priorities[4] = 12;
		priorities[3] = 13;
		priorities[9] = 14;
		priorities[10] = 15;
		priorities[2] = 16;
		return priorities;
	}
	
	public Filters Filter
	{
		get { return filter; }
		private set 
		{ 
			// Setting the same tab again does nothing, so the list is not rebuilt or scrolled.
			// Because the field starts at NONE, assigning NONE also does nothing.
			if (filter != value)
			{
				filter = value;
				// The task list stays visible for every filter except STATISTICS and LOG, because
				// both task tabs share it.
				globalTaskItemsList.Visible = filter != Filters.STATISTICS && filter != Filters.LOG;
				statisticsList.Visible = filter == Filters.STATISTICS;
				logList.Visible = filter == Filters.LOG;
				NoLogEntriesLabel.Visible = false;
				if (filter == Filters.LOG)
				{
					fillLogList(true);
				}
				else if (filter == Filters.STATISTICS)
				{
					fillStatisticsList();
				}
				else 
				{
					// Switching to a task tab passes false so the scroll position resets instead
					// of carrying over from the other task tab.
					fillTasksList(false);
				}
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		HeaderLabel.text = Locale.Instance.Get("UI/Tasks/Header");
		NoItemsLabel.text = Locale.Instance.Get("UI/Tasks/NoQuests");
		NoLogEntriesLabel.text = Locale.Instance.Get("UI/Log/NoEntries");
		globalTaskItemsList = new UIList<UIGlobalTaskItem, GlobalTaskItemsListConfigurator>(GlobalTasksListView);
		statisticsList = new UIList<UICharacteristic, StatisticsListConfigurator>(StatisticsListView);
		logList = new UIList<UILogItem, LogEntriesListConfigurator>(LogListView);
		CloseButton.onClickAction = onCloseButtonClick;
		// These subscriptions are paired with the removals in OnDestroy; the player's tasks
		// manager would otherwise keep calling into a destroyed window.
		GameClient.player.tasksManager.OnGlobalTasksChanged += onGlobalTasksChanged;
		GameClient.player.tasksManager.OnQuestTasksChanged += onQuestTasksChanged;
		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);	
	}
	
	private void Start()
	{
		// Must run before the registerFilter calls, because each new button reads Filter to decide
		// whether it starts checked.
		Filter = RequestedFilter;
		// The quest tab is left out in survival mode, so the buttons are then log, global tasks
		// and statistics, in that order.
		if (!GlobalPlayerData.S.IsSurvivalMode())
		{
			registerFilter(Filters.QUEST_TASKS);
		}
		registerFilter(Filters.LOG);
		registerFilter(Filters.GLOBAL_TASKS);
		registerFilter(Filters.STATISTICS);
		FilterButtonsGroup.Reposition(true);
		
        UI.ModifyClippingRegionYOffset(GlobalTasksListView, 10);
        UI.ModifyClippingRegionYOffset(StatisticsListView, 10);
        UI.ModifyClippingRegionYOffset(LogListView, 10);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		GameClient.player.tasksManager.OnGlobalTasksChanged -= onGlobalTasksChanged;
		GameClient.player.tasksManager.OnQuestTasksChanged -= onQuestTasksChanged;
	}
	
	protected override void Update()
	{
		base.Update();
		// Only rows currently visible are refreshed, once a second of real time, so the work does
		// not grow with the total number of tasks.
		if (Filter == Filters.GLOBAL_TASKS && Time.realtimeSinceStartup >= refreshTime)
		{
			for (int i = 0; i < globalTaskItemsList.VisibleItemsList.size; ++i)
			{
				GlobalTaskItemsListConfigurator setup = globalTaskItemsList.VisibleItemsList.buffer[i];
				setup.Refresh();
			}
			refreshTime = Time.realtimeSinceStartup + 1f;
		}
		else if (Filter == Filters.STATISTICS && gameTimeConfigurator != null && Time.realtimeSinceStartup >= refreshTime)
		{
			gameTimeConfigurator.Value = getGameTime();
			statisticsList.UpdateItem(gameTimeConfigurator, false);
			refreshTime = Time.realtimeSinceStartup + 1;
		}
	}
	
	protected override void tickAnimation()
	{
		base.tickAnimation();
        
        // animationTickCount is static, so this pass runs on only the second animation tick
        // counted since startup. It runs once across all window instances; after the count reaches
        // 2 the switch matches no case.
        if (Useful.IsUIPanelsHackRequired())
        {
            switch (animationTickCount)
            {
                case 0:
                    ++animationTickCount;
                    break;

                case 1:
                    ++animationTickCount;
                    // Turning each view and each row off and on again forces them to be rebuilt,
                    // to undo objects swapping places after the opening animation.
                    GlobalTasksListView.CachedGameObject.SetActive(false);
                    GlobalTasksListView.CachedGameObject.SetActive(true);
                    LogListView.CachedGameObject.SetActive(false);
                    LogListView.CachedGameObject.SetActive(true);
                    StatisticsListView.CachedGameObject.SetActive(false);
                    StatisticsListView.CachedGameObject.SetActive(true);
                    for (int i = 0; i < globalTaskItemsList.ControlsList.size; ++i)
                    {
                        UIGlobalTaskItem item = globalTaskItemsList.ControlsList.buffer[i];
                        item.CachedGameObject.SetActive(false);
                        item.CachedGameObject.SetActive(true);
                    }
                    for (int i = 0; i < logList.ControlsList.size; ++i)
                    {
                        UILogItem item = logList.ControlsList.buffer[i];
                        item.CachedGameObject.SetActive(false);
                        item.CachedGameObject.SetActive(true);
                    }
                    for (int i = 0; i < statisticsList.ControlsList.size; ++i)
                    {
                        UICharacteristic item = statisticsList.ControlsList.buffer[i];
                        item.CachedGameObject.SetActive(false);
                        item.CachedGameObject.SetActive(true);
                    }
                    break;
            }
        }
	}

	protected override void onScreenResize()
	{
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
		base.onScreenResize();
	}

	private void registerFilter(Filters filterType)
	{
		// The button stores its Filters value in UserData, which onFilterButtonCheck casts back
		// when the tab is picked.
		UICheckButton button = UI.AddUIObject<UICheckButton>(FilterButtonsGroup.CachedGameObject, FilterButtonPrefab);
		button.UserData = filterType;
		button.IsChecked = (filterType == Filter);
        switch (filterType)
        {
            case Filters.GLOBAL_TASKS:
                button.Text = Locale.Instance.Get("UI/GlobalTasks/Header");
                break;
            case Filters.LOG:
                button.Text = Locale.Instance.Get("UI/Log/Header");
                break;
            case Filters.QUEST_TASKS:
                button.Text = Locale.Instance.Get("UI/QuestTasks/Header");
                break;
            case Filters.STATISTICS:
                button.Text = Locale.Instance.Get("UI/Statistics/Header");
                break;
        }
		button.onCheckAction = onFilterButtonCheck;
		filtersList.Add(button);
	}

	// обновить список заданий
	public void Refresh()
	{
		// Keeps the scroll position. On the statistics or log tab this only clears the hidden task
		// list.
		fillTasksList();
	}
	
	// abandon optional quest
	public void AbandonOptionalQuest(QuestTaskData questTask)
	{
		// The list is rebuilt afterwards, so the abandoned quest disappears if it is no longer
		// taken and not completed.
		GameClient.player.tasksManager.AbandonOptionalQuest(questTask);
		if (HUD.Instance != null)
		{
			HUD.Instance.OnPlayerAbandonedSecondaryQuestTask(questTask);
		}		
		fillTasksList();
	}
	
	private void onGlobalTasksChanged()
	{
		if (Filter == Filters.GLOBAL_TASKS)
		{
			fillTasksList();
		}
	}
	
	private void onQuestTasksChanged()
	{
		if (Filter == Filters.QUEST_TASKS)
		{
			fillTasksList();
		}
	}
	
	// заполнить список заданий
	private void fillTasksList(bool bSaveScrolling = true)
	{
		// сохранить текущую позицию
		if (bSaveScrolling)
		{
			// When the list is rebuilt with saving on, the scroll position is saved before
			// clearing and restored after refilling, so the view does not jump. When saving is
			// off, the scroll position is reset instead.
			globalTaskItemsList.SaveScrollingPosition();
		}
		// Locks the list for the whole rebuild; it is unlocked only at the end, after every row
		// has been added.
		globalTaskItemsList.IsLocked = true;
		
		// очистить список
		globalTaskItemsList.Clear();
		if (!bSaveScrolling)
		{
			globalTaskItemsList.ResetScrolling();
		}
		// Pooled row controls are reset so they carry no state from their previous task into the
		// new fill.
		for (int i = 0; i < globalTaskItemsList.ControlsList.size; ++i)
		{
			globalTaskItemsList.ControlsList.buffer[i].Reset();
		}
		
		switch (Filter)
		{
			case Filters.GLOBAL_TASKS:
				// сначала добавить выполненные задания
				tempTasksList.Clear();
				// Completed global tasks are rebuilt from their saved IDs rather than read from
				// the manager. An ID with no descriptor, or one not supported by the current game
				// mode, is skipped.
				foreach (int taskID in GlobalPlayerData.S.CompletedGlobalTaskIDs)
				{
					GlobalTaskDescriptor descriptor = GlobalTasksSettings.S.GetDescriptor(taskID);
					if (descriptor != null && descriptor.SupportedGameModesList.Contains(GlobalPlayerData.S.CurrentGameMode))
					{
						GlobalTaskData globalTask = descriptor.GenerateTask(GameClient.player, false);
						// Each generated task is forced to COMPLETED so its row draws as finished.
						globalTask.State = BaseTaskData.States.COMPLETED;
						tempTasksList.Add(globalTask);
					}
				}
				// Each group is sorted by type priority on its own, so every completed task comes
				// before every available one whatever their types.
				tempTasksList.Sort(GlobalTasksComparator);
				for (int i = 0; i < tempTasksList.size; ++i)
				{
					addListItem(tempTasksList.buffer[i]);
				}
				// затем добавить доступные
				tempTasksList.Clear();
				List<GlobalTaskData> tasksList = GameClient.player.tasksManager.GlobalTasks;
				for (int i = 0; i < tasksList.Count; ++i)
				{
					GlobalTaskData task = tasksList[i];
					// Completed tasks are skipped here because they were already added from the
					// saved IDs above.
					if (task.State != BaseTaskData.States.COMPLETED)
					{
						tempTasksList.Add(task);
					}
				}
				tempTasksList.Sort(GlobalTasksComparator);
				for (int i = 0; i < tempTasksList.size; ++i)
				{
					addListItem(tempTasksList.buffer[i]);
				}
				break;
				
			case Filters.QUEST_TASKS:
				// Two passes put taken, unfinished primary quests first, then secondary ones.
				// Within each group the order is whatever the HashSet enumerates.
				HashSet<QuestTaskData> questTasksList = GameClient.player.tasksManager.QuestTasks;
				// сначала добавить основные, которые были взяты
				foreach (QuestTaskData task in questTasksList)
				{
					if (task.IsPrimaryQuest && task.State == BaseTaskData.States.NOT_COMPLETED && task.IsTaken)
					{
						addListItem(task);
					}
				}
				// затем второстепенные
				foreach (QuestTaskData task in questTasksList)
				{
					if (!task.IsPrimaryQuest && task.State == BaseTaskData.States.NOT_COMPLETED && task.IsTaken)
					{
						addListItem(task);
					}
				}
				break;
		}
		
		// восстановить позицию
		if (bSaveScrolling)
		{
			globalTaskItemsList.RestoreScrollingPosition();
		}
		globalTaskItemsList.IsLocked = false;
		// The no-items text is shown only for an empty quest tab; an empty global-tasks tab shows
		// just a blank list.
		NoItemsLabel.Visible = (Filter == Filters.QUEST_TASKS) && (globalTaskItemsList.ItemsCount == 0);
	}
	
	private void fillLogList(bool bSaveScrolling = true)
	{
		logList.IsLocked = true;
		logList.Clear();
		// The log always opens scrolled to the top and lists entries in their stored order.
		logList.ResetScrolling();
		for (int i = 0; i < GameClient.player.PlayerData.LogEntriesList.size; ++i)
		{
			addLogEntry(GameClient.player.PlayerData.LogEntriesList.buffer[i]);
		}
		logList.IsLocked = false;
		NoLogEntriesLabel.Visible = (logList.ItemsCount == 0);
		NoItemsLabel.Visible = false;
	}
	
	private void fillStatisticsList()
	{
		statisticsList.IsLocked = true;
		statisticsList.Clear();
		statisticsList.ResetScrolling();
		if (FOWDiscoveryPercent == -1)
		{
			FOWDiscoveryPercent = MiniMapWindow.GetFOWDiscoveryPercent();
		}
		string skillPoints = GlobalPlayerData.S.SkillPoints.ToString();
		// Pooled points are appended in brackets; for example, 12 spent points and 3 pooled show
		// as "12 (+3)".
		if (GameClient.player.PlayerData.PooledSkillPoints > 0)
		{
			skillPoints += " (+" + GameClient.player.PlayerData.PooledSkillPoints + ")";
		}
		addStatistic("UI/Statistics/TotalSkillPoints", skillPoints);
		// Rows with an empty key and value act as blank spacers between groups; addStatistic gives
		// them an empty title.
		addStatistic(string.Empty, string.Empty);
		// The returned row is kept so Update can refresh the running time once a second.
		gameTimeConfigurator = addStatistic("UI/Statistics/GameTime", getGameTime());
		addStatistic("UI/Statistics/GameSessions", GameClient.player.PlayerStatistics.GameSessionsCount.ToString("0"));
		addStatistic("UI/Statistics/FOWDiscoveryPercent", FOWDiscoveryPercent + "%");
		addStatistic("UI/Statistics/DistanceTraveled", GameClient.player.PlayerStatistics.TravelledDistance.ToString("0"));
		// The weight is divided by 1000 and shown with two decimals; for example, 2500 becomes
		// "2.50".
		addStatistic("UI/Statistics/TotalPickedItemsWeight", (GameClient.player.PlayerStatistics.TotalPickedItemsWeight / 1000f).ToString("0.00"));
		addStatistic(string.Empty, string.Empty);
		addStatistic("UI/Statistics/Survial/DaysRecord", GameClient.player.PlayerStatistics.SurvivedDaysRecord.ToString());
		// Day is shown minus one, so on day 1 this row reads 0.
		addStatistic("UI/Statistics/Survial/Days", (GameClient.player.PlayerData.Day - 1).ToString());
		addStatistic("UI/Statistics/Survial/Hours", Mathf.FloorToInt(DayController.S.CurrentFullTime / 60f - 24 - DayController.S.StartTime).ToString());
		addStatistic("UI/Statistics/TotalSleepHours", GameClient.player.PlayerStatistics.TotalSleepHours.ToString());
        // No death count is shown in ADVENTURE mode. STORY and STORY2 each read their own per-mode
        // counter, and any other mode reads the player statistic.
        if (GlobalPlayerData.S.CurrentGameMode != GameModes.ADVENTURE)
        {
            switch (GlobalPlayerData.S.CurrentGameMode)
            {
                case GameModes.STORY: addStatistic("UI/Statistics/TotalDeathsCount", GlobalPlayerData.S.Story1ModeCurrentDeathsCount.ToString());
                    break;
                case GameModes.STORY2: addStatistic("UI/Statistics/TotalDeathsCount", GlobalPlayerData.S.Story2ModeCurrentDeathsCount.ToString());
                    break;
                default: addStatistic("UI/Statistics/TotalDeathsCount", GameClient.player.PlayerStatistics.TotalDeathsCount.ToString());
                    break;
            }
        }
		addStatistic(string.Empty, string.Empty);
		// Quest counts appear only outside survival mode, and the secondary count is also hidden
		// in ADVENTURE.
		if (!GlobalPlayerData.S.IsSurvivalMode())
		{
			addStatistic("UI/Statistics/CompletedPrimaryTasks", GameClient.player.PlayerData.GetCompletedQuestTasksCount(true) + " / " + GameClient.player.PlayerData.GetRegisteredQuestTasks(true));
			if (GlobalPlayerData.S.CurrentGameMode != GameModes.ADVENTURE)
			{
				addStatistic("UI/Statistics/CompletedSecondaryTasks", GameClient.player.PlayerData.GetCompletedQuestTasksCount(false) + " / " + GameClient.player.PlayerData.GetRegisteredQuestTasks(false));
			}
		}
		addStatistic("UI/Statistics/CompletedGlobalTasks", GlobalPlayerData.S.GetCompletedGlobalTasksCount(GlobalPlayerData.S.CurrentGameMode) + " / " + GlobalPlayerData.S.GetRegisteredGlobalTasks(GlobalPlayerData.S.CurrentGameMode));
		addStatistic("UI/Statistics/SecretRecipesFound", GameClient.player.PlayerData.GetLearnedRecipesCount() + " / " + RecipesManager.S.GetHiddenRecipesCount());
		int blueprintsCount = BlueprintsManager.S.GetBlueprintsCount(GlobalPlayerData.S.CurrentGameMode);
		// The blueprint row appears only when the current game mode has blueprints, so a mode
		// without them shows no "0 / 0" row.
		if (blueprintsCount > 0)
		{
			addStatistic("UI/Statistics/AssembledBlueprints", GameClient.player.PlayerData.GetAssembledBlueprintsCount() + " / " + blueprintsCount);
		}
		addStatistic(string.Empty, string.Empty);
		addStatistic("UI/Statistics/TotalFoundItems", GameClient.player.PlayerStatistics.TotalFoundItems.ToString());
		addStatistic("UI/Statistics/TotalCraftedItems", GameClient.player.PlayerStatistics.TotalCraftedItems.ToString());
		addStatistic("UI/Statistics/TotalConstructionsBuilt", GameClient.player.PlayerStatistics.TotalConstructionsBuilt.ToString());
		addStatistic("UI/Statistics/TotalCollectedPoints", GameClient.player.PlayerStatistics.TotalCollectedSkillPoints.ToString());
		addStatistic("UI/Statistics/TotalSkillPointsSpent", GlobalPlayerData.S.TotalSkillPointsSpent.ToString());
		addStatistic(string.Empty, string.Empty);
		addStatistic("UI/Statistics/ItemsUsed", GameClient.player.PlayerStatistics.TotalUsedItems.ToString());
		addStatistic("UI/Statistics/ItemsFedToCampfire", GameClient.player.PlayerStatistics.TotalItemsFedToCampfire.ToString());
		addStatistic("UI/Statistics/ItemsThrownAway", GameClient.player.PlayerStatistics.TotalThrownAwayItems.ToString());
		addStatistic("UI/Statistics/ThrowableWeaponsUsageCount", GameClient.player.PlayerStatistics.ThrowableWeaponsUsageCount.ToString());
		addStatistic(string.Empty, string.Empty);
		addStatistic("UI/Statistics/TotalMobsKilled", GameClient.player.PlayerStatistics.TotalMobsKilled.ToString());
		addStatistic("UI/Statistics/ChoppedTrees", GameClient.player.PlayerStatistics.TotalChoppedTrees.ToString());
		addStatistic("UI/Statistics/CrushedRocks", GameClient.player.PlayerStatistics.TotalCrushedRocks.ToString());
		addStatistic("UI/Statistics/DestroyedBushes", GameClient.player.PlayerStatistics.TotalDestroyedBushes.ToString());
		addStatistic("UI/Statistics/DestroyedMushrooms", GameClient.player.PlayerStatistics.TotalDestroyedMushrooms.ToString());
		addStatistic("UI/Statistics/GrassPicked", GameClient.player.PlayerStatistics.TotalGrassPicked.ToString());
		// The caught-fish row is added only on a SECONDARY map.
		if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
		{
			addStatistic("UI/Statistics/CaughtFish", GameClient.player.PlayerStatistics.TotalCaughtFishCount.ToString());
		}
		addStatistic(string.Empty, string.Empty);
		addStatistic("UI/Statistics/TotalBrokenWeapons", GameClient.player.PlayerStatistics.TotalBrokenWeaponsCount.ToString());
		addStatistic("UI/Statistics/BrokenArmors", GameClient.player.PlayerStatistics.TotalBrokenArmorsCount.ToString());
		addStatistic("UI/Statistics/InsanitySeizuresCount", GameClient.player.PlayerStatistics.TotalInsanitySeizuresCount.ToString());
		addStatistic(string.Empty, string.Empty);
		addStatistic("UI/Statistics/BackstabsCount", GameClient.player.PlayerStatistics.TotalBackstabsCount.ToString());
		addStatistic("UI/Statistics/TotalInflictedDamage", Mathf.RoundToInt(GameClient.player.PlayerStatistics.TotalInflictedDamage).ToString());
		addStatistic("UI/Statistics/TotalSustainedDamage", Mathf.RoundToInt(GameClient.player.PlayerStatistics.TotalSustainedDamage).ToString());
		addStatistic(string.Empty, string.Empty);
		addStatistic("UI/Statistics/MaxInflictedDamage", Mathf.RoundToInt(GameClient.player.PlayerStatistics.MaxInflictedDamage).ToString());
		addStatistic("UI/Statistics/MaxTakenDamage", Mathf.RoundToInt(GameClient.player.PlayerStatistics.MaxTakenDamage).ToString());
		addStatistic("UI/Statistics/InteractiveObjectHitsCount", GameClient.player.PlayerStatistics.InteractiveObjectHitsCount.ToString());
		statisticsList.IsLocked = false;
		NoItemsLabel.Visible = false;
	}

	private void addListItem(QuestTaskData questTask)
	{
		GlobalTaskItemsListConfigurator globalTaskSetup = new GlobalTaskItemsListConfigurator();
		globalTaskSetup.Owner = this;
		// The task object itself serves as the row's unique ID, so each task maps to one row.
		globalTaskSetup.UniqueID = questTask;
		globalTaskSetup.CurrentQuestTask = questTask;
		globalTaskItemsList.Add(globalTaskSetup);
	}

	private void addListItem(GlobalTaskData globalTask)
	{
		GlobalTaskItemsListConfigurator globalTaskSetup = new GlobalTaskItemsListConfigurator();
		globalTaskSetup.Owner = this;
		globalTaskSetup.UniqueID = globalTask;
		globalTaskSetup.CurrentGlobalTask = globalTask;
		globalTaskItemsList.Add(globalTaskSetup);
	}
	
	// добавить запись в журнал
	private void addLogEntry(LogEntry entry)
	{
		LogEntriesListConfigurator configurator = new LogEntriesListConfigurator();
		configurator.UniqueID = entry;
		configurator.Entry = entry;
		logList.Add(configurator);
	}
	
	// добавить статистику
	private StatisticsListConfigurator addStatistic(string localizationKey, string value)
	{
		StatisticsListConfigurator configurator = new StatisticsListConfigurator();
		// The configurator is its own ID, so even identical blank spacer rows stay distinct
		// entries.
		configurator.UniqueID = configurator;
		// An empty key skips the locale lookup and gives an empty title.
		configurator.Title = localizationKey.Length > 0 ? Locale.Instance.Get(localizationKey) : string.Empty;
		configurator.Value = value;
		statisticsList.Add(configurator);
		return configurator;
	}
	
	// получить отформатированное время
	private string getGameTime()
	{
		// TotalGameTime is read as seconds. Days are folded into the hour field so it does not
		// wrap at 24; for example, 90061 seconds is 1 day, 1 hour, 1 minute and 1 second, which
		// gives 25 hours, 1 minute and 1 second.
		TimeSpan time = TimeSpan.FromSeconds(GameClient.player.PlayerStatistics.TotalGameTime);	
		return UI.ConvertTime(time.Hours + 24 * time.Days) + ":" + UI.ConvertTime(time.Minutes) + ":" + UI.ConvertTime(time.Seconds);
	}
	
	/// <summary>
	/// Orders tasks by the priority table only: a lower table value sorts first, and equal
	/// priorities return 0, keeping no further order.
	/// </summary>
	public static int GlobalTasksComparator(GlobalTaskData data, GlobalTaskData anotherData)
	{
		int priority = taskTypePriorities[(int)data.Type];
		int anotherPriority = taskTypePriorities[(int)anotherData.Type];
		if (priority < anotherPriority)
		{
			return -1;
		}
		else if (priority > anotherPriority)
		{
			return 1;
		}
		else
		{
			return 0;
		}
	}

	private void onFilterButtonCheck(UICheckButton button)
	{
		// Only the newly checked button acts; the uncheck event from the button being left is
		// ignored.
		if (button.IsChecked)
		{
			Filter = (Filters)button.UserData;
		}
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.TOP);
	}
	
	public override void Close(UIWindow.AnimationTypes animationType)
	{
		if (HUD.Instance != null)
		{
			// Unchecks the HUD toggle that opens this window, so it matches the closed state.
			HUD.Instance.GlobalTasksButton.IsChecked = false;
		}
		if (OnClosed != null)
		{
			// The callback is handed to the windows manager to run when the closing animations
			// end, then cleared so it fires only once and a later close does not repeat it.
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		} 
		base.Close(animationType);
	}

	public enum Filters
	{
		NONE = 0,
		GLOBAL_TASKS = 1,
		QUEST_TASKS = 2,
		STATISTICS = 3,
		LOG = 4,
	}
}
