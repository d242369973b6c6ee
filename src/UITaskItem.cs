/// <summary>
/// A row of the tasks window: a contract (TaskData) or a quest task of the location, with its
/// icon, title, description, progress and a button that takes it.
/// </summary>
public class UITaskItem : UIControl
{
	/// <summary>
	/// Shows either a contract or a quest task, never both: setting one property clears the other,
	/// fills the labels, configures the task button and shows progress. The take button appears
	/// only while the row is visible and its task is not yet taken. Clicking it takes the task
	/// through the player, then asks Owner to refresh, so Owner must be set before any click.
	/// </summary>
	public UICustomButton TaskButton;
	public UICustomButton TakeButton;
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel ProgressLabel;

	public TasksWindow Owner;

	private TaskData currentTask;
	private QuestTaskData currentQuestTask;

	#region Properties
	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			TaskButton.Visible = value;
			// A contract counts as taken once the player's tasks manager lists it; a quest task
			// counts as taken once its IsTaken is set.
			TakeButton.Visible = value && canBeTaken();
			TitleLabel.Visible = value;
			DescriptionLabel.Visible = value;
			ProgressLabel.Visible = value;
			base.Visible = value;
		}
	}

	public TaskData CurrentTask
	{
		get
		{
			return currentTask;
		}
		set
		{
			currentTask = value;
			currentQuestTask = null;
			Locale locale = Locale.Instance;
			bool bItemTask = currentTask.Type == TaskTypes.FIND_ITEM;
			// FIND_ITEM contracts name their target through the item identifiers; every other type
			// is worded as a kill and named through the mob identifiers.
			string objectName = bItemTask ? "Items/" + ItemIdentifiers.S.GetValue(currentTask.TargetID) : "ID/" + MobIdentifiers.S.GetValue(currentTask.TargetID);
			TitleLabel.text = locale.Get("UI/Tasks/Contract");
			DescriptionLabel.text = string.Format(locale.Get(bItemTask ? "UI/FindItemTask" : "UI/KillMobTask"), currentTask.TargetObjectsCount.ToString(), locale.Get(objectName));
			show(currentTask);
		}
	}

	public QuestTaskData CurrentQuestTask
	{
		get
		{
			return currentQuestTask;
		}
		set
		{
			currentQuestTask = value;
			currentTask = null;
			TitleLabel.text = currentQuestTask.Title;
			DescriptionLabel.text = currentQuestTask.Description;
			show(currentQuestTask);
		}
	}
	#endregion

	#region Methods
	protected override void Awake()
	{
		base.Awake();
		TakeButton.Text = Locale.Instance.Get("UI/Tasks/Take");
		TakeButton.onClickAction = onTakeButtonClick;
	}

	public void Reset()
	{
		currentTask = null;
		currentQuestTask = null;
	}

	/// <summary>Shows the task's progress again.</summary>
	public void Refresh()
	{
		// The contract wins if both are set; after Reset both are null, so the progress label goes
		// empty.
		BaseTaskData task = currentTask != null ? (BaseTaskData)currentTask : currentQuestTask;
		ProgressLabel.text = task != null && task.IsProgressRequired() ? task.CurrentAmount + "/" + task.TargetObjectsCount : string.Empty;
	}

	private void show(BaseTaskData task)
	{
		UI.ConfigureTaskButton(TaskButton, task, false);
		// Follows the row's current visibility, so a hidden row keeps its take button hidden.
		TakeButton.Visible = Visible && canBeTaken();
		Refresh();
	}

	private bool canBeTaken()
	{
		return (currentTask != null && !GameClient.player.tasksManager.Tasks.Contains(currentTask)) || (currentQuestTask != null && !currentQuestTask.IsTaken);
	}

	private void onTakeButtonClick(UICustomButton button)
	{
		if (currentTask != null)
		{
			GameClient.player.TakeTask(currentTask.ServerID);
		}
		else if (currentQuestTask != null)
		{
			GameClient.player.TakeQuestTask(currentQuestTask, TasksWindow.Location.ID);
			if (HUD.Instance != null)
				HUD.Instance.OnTakeContract(currentQuestTask);
		}
		// The owner's refresh redraws the rows, so the button of the task just taken hides.
		Owner.Refresh();
	}
	#endregion
}
