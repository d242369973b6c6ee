/*
 * Lists the tasks offered at the location held in the static Location field. Each
 * TaskItemsListConfigurator holds either a task or a quest task and pushes it into its UITaskItem
 * control. TasksWindow refreshes the visible rows once per real-time second. fillTasksList adds
 * quest tasks taken at this location, or every quest task when the location has neither those nor
 * available tasks. It may then ask the player to refresh the contract board, which adds tasks
 * through a callback and unlocks the list when it finishes.
 */
using System;

using UnityEngine;

public class TaskItemsListConfigurator : UIListItemConfigurator<UITaskItem>
{
    public TaskItemsListConfigurator()
    {
    }

    public TaskData CurrentTask;
    public QuestTaskData CurrentQuestTask;
    public TasksWindow Owner;

    public override void UpdateData(UITaskItem control, bool bForced)
    {
        base.UpdateData(control, bForced);

        control.Owner = Owner;
        // The control is reset before the new task is assigned, so a reused control does not keep
        // the previous row's task. The quest task is assigned whenever CurrentTask is null.
        control.Reset();

        if(CurrentTask != null)
        {
            control.CurrentTask = CurrentTask;
        }
        else
        {
            control.CurrentQuestTask = CurrentQuestTask;
        }
    }

    /// <summary>
    /// Does nothing while no control is cached for this configurator.
    /// </summary>
    public void Refresh()
    {
        if(CachedControl != null)
        {
            CachedControl.Refresh();
        }
    }
}

public class TasksWindow : UIWindow
{
    public UIListView TasksListView;
    public UICustomButton CloseButton;
    public UILabel HeaderLabel;

    private UIList<UITaskItem, TaskItemsListConfigurator> taskItemsList;
    private BoxCollider2D BoxCollision;
    /// <summary>
    /// The realtimeSinceStartup value at which rows next refresh. It starts at 0, so the first
    /// Update refreshes at once.
    /// </summary>
    private float refreshTime;

    /// <summary>
    /// Must be set before Start, because fillTasksList and both addListItem overloads read
    /// Location.ID.
    /// </summary>
    public static LocationData Location = null;
    public static Action OnClosed;

    protected override void Awake()
    {
        base.Awake();

        taskItemsList = new UIList<UITaskItem, TaskItemsListConfigurator>(TasksListView);

        CloseButton.onClickAction = onCloseButtonClick;

        BoxCollision = GetComponent<BoxCollider2D>();

        UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
    }

    private void Start()
    {
        HeaderLabel.text = Locale.Instance.Get("UI/Tasks/Header");

        fillTasksList();
    }

    protected override void Update()
    {
        base.Update();

        // realtimeSinceStartup is not affected by Time.timeScale, so refreshing continues even
        // while game time is paused.
        if(Time.realtimeSinceStartup >= refreshTime)
        {
            for(int i = 0; i < taskItemsList.VisibleItemsList.size; i++)
            {
                var taskItemConfigurator = taskItemsList.VisibleItemsList.buffer[i];
                taskItemConfigurator.Refresh();
            }

            refreshTime = Time.realtimeSinceStartup + 1;
        }
    }

    protected override void onScreenResize()
    {
        UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);

        base.onScreenResize();
    }

    public void Refresh()
    {
        fillTasksList();
    }

    /// <summary>
    /// Unlocks the list, either directly from fillTasksList or as the completion callback of
    /// RefreshContractBoard.
    /// </summary>
    private void ContractBoardRefreshCallback()
    {
        taskItemsList.IsLocked = false;
    }

    private void fillTasksList()
    {
        taskItemsList.IsLocked = true;
        taskItemsList.Clear();

        // Existing controls are reset as well as the configurators cleared, so no control keeps
        // showing an old task.
        for(int i = 0; i < taskItemsList.ControlsList.size; i++)
        {
            taskItemsList.ControlsList.buffer[i].Reset();
        }

        var hasQuestTasksForLocation = false;

        foreach(var questTask in GameClient.player.tasksManager.QuestTasks)
        {
            // Only quest tasks taken at this location are added here; addListItem still applies
            // its own filter.
            if(questTask.IsTaken && questTask.TakenLocationID == Location.ID)
            {
                addListItem(questTask);
                hasQuestTasksForLocation = true;
            }
        }

        var hasTasksForLocation = false;

        // This loop only checks whether an available task exists for the location. Those tasks are
        // not added here.
        for(int i = 0; i < GameClient.player.tasksManager.Tasks.Count; i++)
        {
            var task = GameClient.player.tasksManager.Tasks[i];

            if(task.State == Tasks.States.AVAILABLE && task.LocationID == Location.ID)
            {
                hasTasksForLocation = true;
                break;
            }
        }

        // In the fallback every quest task is offered, but addListItem drops any taken elsewhere
        // or linked to other locations.
        if(!hasTasksForLocation && !hasQuestTasksForLocation)
        {
            foreach(var questTask in GameClient.player.tasksManager.QuestTasks)
            {
                addListItem(questTask);
            }
        }

        // The contract board is refreshed only when no quest task is taken here, and either story
        // mode has finished its tutorial or the mode has no tutorial quests. Otherwise the list is
        // unlocked directly.
        if(!hasQuestTasksForLocation && ((GlobalPlayerData.S.IsStoryMode() && GameClient.player.PlayerData.IsTutorialOver) || QuestTasksSettings.S.GetTutorialQuestsCount(GlobalPlayerData.S.CurrentGameMode) == 0))
        {
            // The TaskData overload of addListItem is passed as the per-task callback, and the
            // list stays locked until ContractBoardRefreshCallback runs.
            GameClient.player.RefreshContractBoard(Location.ID, addListItem, ContractBoardRefreshCallback);
        }
        else
        {
            ContractBoardRefreshCallback();
        }
    }

    private void addListItem(TaskData task)
    {
        if(task.State != Tasks.States.AVAILABLE)
        {
            return;
        }

        var newListItemConfigurator = new TaskItemsListConfigurator();

        newListItemConfigurator.Owner = this;
        newListItemConfigurator.UniqueID = task;
        newListItemConfigurator.CurrentTask = task;

        taskItemsList.Add(newListItemConfigurator);
    }

    private void addListItem(QuestTaskData questTask)
    {
        // A quest task is skipped if it is not available, is taken at another location, or lists
        // linked locations that exclude this one. For example, links {3, 5} at location 4 are
        // skipped, while an empty link list is allowed anywhere.
        if(questTask.State != Tasks.States.AVAILABLE ||
            (questTask.IsTaken && questTask.TakenLocationID != Location.ID) ||
            (questTask.LinkedLocations.Count > 0 && !questTask.LinkedLocations.Contains(Location.ID)))
        {
            return;
        }

        var newListItemConfigurator = new TaskItemsListConfigurator();

        newListItemConfigurator.Owner = this;
        newListItemConfigurator.UniqueID = questTask;
        newListItemConfigurator.CurrentQuestTask = questTask;

        taskItemsList.Add(newListItemConfigurator);
    }

    private void onCloseButtonClick(UICustomButton button)
    {
        Close(AnimationTypes.FADE_AND_SCALE);
    }

    /// <summary>
    /// As in the other windows, OnClosed moves to OnAnimationsEnd and is cleared before the base
    /// close.
    /// </summary>
    public override void Close(AnimationTypes animationType)
    {
        if(OnClosed != null)
        {
            UIWindowsManager.OnAnimationsEnd = OnClosed;
            OnClosed = null;
        }

        base.Close(animationType);
    }
}
