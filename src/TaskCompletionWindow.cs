/*
 * Shows the rewards of a just-completed task or quest task. Callers set the static
 * CompletedQuestTask or CompletedTask before the window is created. Awake takes the header and
 * task button from the quest task first, falling back to the plain task. Start lists experience,
 * money and chest items, and OnDestroy clears both statics. Clicking a reward opens an item
 * information window, except for special items other than two extension types. Closing hands
 * OnClosed to the windows manager once.
 */
using System;
using UnityEngine;

public class TaskCompletionWindow : UIWindow
{
	public static Action OnClosed = null;
	/// <summary>
	/// At least one of these must be set before Awake runs, because Awake reads CompletedTask
	/// whenever CompletedQuestTask is null.
	/// </summary>
	public static TaskData CompletedTask;
	public static QuestTaskData CompletedQuestTask;

	public UIListView RewardsListView;
	public UICustomButton CloseButton;
	public UICustomButton ActionButton;
	public UISprite Hilight;
	public UICustomButton TaskButton;
	public UICheckButton FaceBookButton;
	public UICheckButton TwitterButton;
	public UILabel HeaderLabel;
	public UILabel RewardsLabel;
	private UIList<UICustomButton, RewardsListConfigurator> rewardsList;
	private BoxCollider2D BoxCollision;

	protected override void Awake()
	{
		base.Awake();

		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		rewardsList = new UIList<UICustomButton, RewardsListConfigurator>(RewardsListView);

		ActionButton.onClickAction = onActionButtonClick;
		CloseButton.onClickAction = onCloseButtonClick;

		RewardsLabel.text = Locale.Instance.Get("UI/TaskCompletion/Rewards");

		// Here the quest task is checked first; fillRewardsList checks them in the opposite order.
		if(CompletedQuestTask != null)
		{
			// The header key switches to a "player died" variant when the task records a death
			// after completion.
			HeaderLabel.text = Locale.Instance.Get(CompletedQuestTask.HasPlayerDiedAfterCompletion ? "UI/QuestTaskCompletionWhenPlayerDied/Header" : "UI/QuestTaskCompletion/Header");
			UI.ConfigureTaskButton(TaskButton, CompletedQuestTask, false);
		}
		else
		{
			HeaderLabel.text = Locale.Instance.Get(CompletedTask.HasPlayerDiedAfterCompletion ? "UI/TaskCompletionWhenPlayerDied/Header" : "UI/TaskCompletion/Header");
			UI.ConfigureTaskButton(TaskButton, CompletedTask, false);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Clearing both statics means a later window starts with no task left over from this one.
		CompletedTask = null;
		CompletedQuestTask = null;
	}

	private void Start()
	{
		ActionButton.Text = Locale.Instance.Get("UI/Global/Ok");

		fillRewardsList();
	}

	protected override void onScreenResize()
	{
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		base.onScreenResize();
	}

	private void fillRewardsList()
	{
		// The list stays locked while it is cleared and refilled, and is unlocked at the end of
		// this method.
		rewardsList.IsLocked = true;
		rewardsList.Clear();

		int experience = 0;
		int monetaryReward = 0;

		ItemsStorage itemsStorage = null;

		if(CompletedTask != null)
		{
			// ExperienceMultiplier acts as a percentage and the result is truncated to int. For
			// example, 150 experience with a multiplier of 120 gives 180.
			experience = (int)((CompletedTask.RewardsData.Experience * GameClient.player.PlayerData.ExperienceMultiplier) / 100);
			monetaryReward = (int)CompletedTask.RewardsData.Money;
			itemsStorage = CompletedTask.RewardsData.Chest;
		}
		else if(CompletedQuestTask != null)
		{
			experience = (int)((CompletedQuestTask.ExperienceReward * GameClient.player.PlayerData.ExperienceMultiplier) / 100);
			monetaryReward = (int)CompletedQuestTask.MonetaryReward;
			itemsStorage = CompletedQuestTask.RewardsChest;
		}

		// Rewards are listed in this order: experience, then money, then chest items. Amounts of
		// zero or less are left out.
		if(experience > 0)
		{
			var specialItem = UI.CreateSpecialItem(SpecialItem.Types.EXPERIENCE, experience);
			addListItem(specialItem);
		}

		if(monetaryReward > 0)
		{
			var specialItem = UI.CreateSpecialItem(SpecialItem.Types.SOFT_CURRENCY, monetaryReward);
			addListItem(specialItem);
		}

		if(itemsStorage != null)
		{
			for(int i = 0; i < itemsStorage.ItemsCount; i++)
			{
				var item = itemsStorage[i];
				addListItem(item);
			}
		}

		rewardsList.IsLocked = false;
	}

	private bool addListItem(Item item)
	{
		var newListItemConfigurator = new RewardsListConfigurator();

		// The item itself serves as the row's unique ID.
		newListItemConfigurator.UniqueID = item;
		newListItemConfigurator.CurrentItem = item;
		newListItemConfigurator.ButtonClickCallback = OnItemClick;

		rewardsList.Add(newListItemConfigurator);

		// Always returns true; no caller reads the result.
		return true;
	}

	private void OnItemClick(UICustomButton button)
    {
		var item = (Item)button.UserData;
		var showDescriptionWindow = true;

		// Non-special items always open the information window. Special items open it only for the
		// anomaly detector and plasma collector extensions.
		if(item.Type == Item.Types.SPECIAL)
        {
			var specialItem = (SpecialItem)item;

			showDescriptionWindow = specialItem.SpecialType == SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION || specialItem.SpecialType == SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION;
        }

		if(showDescriptionWindow)
        {
			UI.ShowItemInformationWindow(item);
		}
	}

	private void onActionButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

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
