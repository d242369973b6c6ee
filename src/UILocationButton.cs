/*
 * Shows a location's title and the one task that the location's action button should point at,
 * with a progress count when that task has one. Setting CurrentLocation to a different value calls
 * Refresh, and Refresh is called again when the tasks window that the button opens is closed.
 * Awake records the button's starting Y position, and Refresh moves the button between that
 * position and ActionButtonNoTaksModeYPos.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILocationButton : UICustomButton
{
	public UILabel TitleLabel;
	public UILabel ProgressLabel;
	public UISprite ProgressBackground;
	public UICustomButton ActionButton;
	public float ActionButtonNoTaksModeYPos;

	private LocationData currentLocation;
	private float defaultActionButtonNoTaksModeYPos;


	public override bool Visible
	{
		get
		{
			return base.Visible;
		}

		// Showing or hiding the button also shows or hides its title, its progress widgets and its
		// action button, but only when the state actually changes.
		set
		{
			if (base.Visible != value)
			{
				base.Visible = value;
				TitleLabel.Visible = value;
				ProgressLabel.Visible = value;
				ProgressBackground.Visible = value;
				ActionButton.Visible = value;

				onVisibilityChange();
			}
		}
	}

	public LocationData CurrentLocation
	{
		get
		{
			return currentLocation;
		}

		set
		{
			if (currentLocation != value)
			{
				currentLocation = value;
				Refresh();
			}
		}
	}

	public void Refresh()
	{
		// The task is chosen in this order: the first quest task that was taken at this location,
		// then the first KILL_MOB task here, then the first FIND_ITEM task here. If none of these
		// exists, task stays null.
		BaseTaskData task	= null;

		foreach (QuestTaskData quest in GameClient.player.tasksManager.QuestTasks)
		{
			if (quest.IsTaken && quest.TakenLocationID == currentLocation.ID)
			{
				task	= quest;
				break;
			}
		}

		if (task == null)
		{
			List<TaskData> tasks	= new List<TaskData>(1);
			// The list is passed by ref, so the FIND_ITEM lookup below fills the same list, and it
			// is only reached while that list is still empty.
			GameClient.player.tasksManager.GetTasks(TaskTypes.KILL_MOB, currentLocation.ID, ref tasks);

			if (tasks.Count == 0)
			{
				GameClient.player.tasksManager.GetTasks(TaskTypes.FIND_ITEM, currentLocation.ID, ref tasks);
			}

			task	= tasks.Count > 0 ? tasks[0] : null;
		}

		UI.ConfigureTaskButton(ActionButton, task, true);

		TitleLabel.text	= currentLocation.Title;


		// No progress is shown when there is no task or the task is REACH_ZONE. In those cases the
		// action button moves to the inspector Y position. Otherwise it goes back to the Y
		// position recorded in Awake.
		ProgressLabel.Visible		= task != null && task.Type != TaskTypes.REACH_ZONE;
		ProgressBackground.Visible	= task != null && task.Type != TaskTypes.REACH_ZONE;
		UI.RepositionY(ActionButton, ProgressLabel.Visible ? defaultActionButtonNoTaksModeYPos : ActionButtonNoTaksModeYPos);

		if (task != null)
		{
			ProgressBackground.Phase	= task.GetDifficultyPhase();
		}

		if (ProgressLabel.Visible)
		{
			ProgressLabel.text		= task.CurrentAmount + "/" + task.TargetObjectsCount;
		}
	}


	protected override void Awake()
	{
		base.Awake();

		// This must be read before Refresh ever repositions the button, or the default position
		// would be lost.
		defaultActionButtonNoTaksModeYPos	= ActionButton.CachedTransform.localPosition.y;
		ActionButton.onClickAction			= onActionButtonClick;
	}

	private void onActionButtonClick(UICustomButton button)
	{
		TasksWindow.Location	= CurrentLocation;
		// The tasks window is configured through static members before it opens, and it calls
		// Refresh when it closes.
		TasksWindow.OnClosed	= Refresh;
		UIWindowsManager.OpenWindow<TasksWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
	}
}
