/*
 * Drives one row of a task list, showing either a global task or a quest task. Assigning
 * CurrentGlobalTask or CurrentQuestTask stores the task, clears the other kind, configures every
 * child widget for that kind and then calls Refresh for the timer. Both setters and the Visible
 * setter share globalTask, questTask and curTask, and curTask always equals whichever of the two
 * was assigned last. The Visible setter recomputes every widget from that shared state, so it must
 * agree with the rules the two setters apply. ShowFakeEmptyElement and Reset form a pair that
 * turns the row into a bare placeholder background and back.
 */
using UnityEngine;
using System;
using Shared;

public class UIGlobalTaskItem : UIControl
{
  public UISprite LeftBackgroundPart;
  public UISprite RightBackgroundPart;
  public UISprite TimerBackground;
  public UISprite CompletionIcon;
  public UICustomButton TaskButton;
  public UICustomButton RewardButton;
  public UICustomButton RefuseQuestButton;
  public UILabel TitleLabel;
  public UILabel DescriptionLabel;
  public UILabel ProgressLabel;
  public UILabel QuestProgressLabel;
  public UILabel RewardLabel;
  public UILabel TTLLabel;
  public float yQuestTaskDescriptionLabelPos;
  public int CompletedGlobalTaskDescriptionLabelWidth;
  public int QuestTaskLeftBackgroundPartWidth;
  public int QuestTaskDescriptionLabelWidth;
  /// <summary>
  /// Set by the owning window and never serialized; the refuse-quest confirmation calls
  /// AbandonOptionalQuest on it, so it must be assigned before that button can be clicked.
  /// </summary>
  [NonSerialized]
  [HideInInspector]
  public GlobalTasksWindow Owner;
  private GlobalTaskData globalTask;
  private QuestTaskData questTask;
  /// <summary>
  /// Whichever of globalTask or questTask was assigned last, kept as the base type so that Refresh
  /// and Visible can read State, TimeLimit and ExpirationTime without checking the kind.
  /// </summary>
  private BaseTaskData curTask;
  /// <summary>
  /// Worked out only in the CurrentQuestTask setter and reused by Visible, so re-showing a row
  /// keeps the refuse button in step with the quest that was last assigned.
  /// </summary>
  private bool bAllowRefuseQuestButton;
  private bool bFakeElement;
  /// <summary>
  /// Captured from the prefab in Awake, before any setter narrows the widgets, so that a global
  /// task that is not completed can return to the original widths.
  /// </summary>
  private int defaultLeftBackgroundPartWidth;
  private int defaultDescriptionLabelWidth;

  public override bool Visible
  {
    get
    {
      return this.bVisible;
    }
    set
    {
      if (this.bVisible == value)
        return;
      this.bVisible = value;
      // bIsCompleted means the current task is completed; isGlobalTaskCompleted narrows that to global
      // tasks, which swap their reward and progress widgets for the completion icon.
      bool bIsCompleted = this.curTask != null && this.curTask.State == BaseTaskData.States.COMPLETED;
      bool isGlobalTaskCompleted = this.globalTask != null && bIsCompleted;
      this.LeftBackgroundPart.Visible = this.bVisible;
      this.RightBackgroundPart.Visible = this.bVisible && this.questTask == null && !isGlobalTaskCompleted;
      // The timer appears only for an incomplete global task, or while no task is assigned, and
      // only when TimeLimit is zero or more; a negative TimeLimit hides it.
      this.TimerBackground.Visible = this.bVisible && !bIsCompleted && this.questTask == null && (this.curTask == null || this.curTask.TimeLimit >= 0);
      this.CompletionIcon.Visible = this.bVisible && isGlobalTaskCompleted;
      this.TaskButton.Visible = this.bVisible;
      this.RefuseQuestButton.Visible = this.bVisible && this.bAllowRefuseQuestButton;
      // UserData is filled only by the CurrentGlobalTask setter, with the reward item it found, so
      // the reward button comes back only if a reward item was actually resolved.
      this.RewardButton.Visible = this.bVisible && this.RewardButton.UserData != null && this.questTask == null && !isGlobalTaskCompleted;
      this.TitleLabel.Visible = this.bVisible && this.questTask != null;
      this.DescriptionLabel.Visible = this.bVisible;
      this.TTLLabel.Visible = this.bVisible && !bIsCompleted && this.questTask == null && (this.curTask == null || this.curTask.TimeLimit >= 0);
      this.ProgressLabel.Visible = this.bVisible && this.questTask == null && !isGlobalTaskCompleted;
      // The same rule the CurrentQuestTask setter applies. For example, a REACH_ZONE task, or a
      // task with TargetObjectsCount of 1, never shows the x / y counter.
      this.QuestProgressLabel.Visible = this.bVisible && this.questTask != null && (!this.questTask.IsProgressHidden && this.questTask.Type != TaskTypes.LEARN_RECIPE && (this.questTask.Type != TaskTypes.REACH_ZONE && this.questTask.TargetObjectsCount > 1));
      this.RewardLabel.Visible = this.bVisible && !bIsCompleted && this.questTask == null;
      this.BoxCollision.enabled = this.bVisible;
      this.onVisibilityChange();
    }
  }

  public GlobalTaskData CurrentGlobalTask
  {
    get
    {
      return this.globalTask;
    }
    set
    {
      // Reference equality: assigning the same task again does nothing. Reset clears the field so
      // that a later assignment of that same task reconfigures the row.
      if (this.globalTask == value)
        return;
      this.globalTask = value;
      this.curTask = (BaseTaskData) value;
      this.questTask = (QuestTaskData) null;
      // This setter reads State and Description right away, so a null value is not supported here;
      // Reset is the way to clear the row.
      bool bIsCompleted = this.globalTask.State == BaseTaskData.States.COMPLETED;
      UI.ConfigureTaskButton(this.TaskButton, (BaseTaskData) this.globalTask, false);
      this.RefuseQuestButton.Visible = false;
      this.TitleLabel.Visible = false;
      this.DescriptionLabel.text = this.globalTask.Description;
      this.ProgressLabel.text = Locale.Instance.Get("UI/GlobalTasks/Progress") + "\n" + this.globalTask.CurrentAmount + " / " + this.globalTask.TargetObjectsCount;
      if (!bIsCompleted)
      {
        // The reward ID is looked up among shop items first, then among artifact descriptions. If
        // neither knows it, the reward button is hidden.
        Item rewardItem = ShopsManager.S.GetAnyShopItem(this.globalTask.RewardItemID);
        if (rewardItem == null)
          rewardItem = ArtifactsDescriptions.S.GetItemByID(this.globalTask.RewardItemID);
        if (rewardItem != null)
          this.RewardButton.DynamicIcon = rewardItem.IconName;
        // A positive RewardItemAmountOverride takes the place of the item's own Amount in the
        // label. For example, Amount 1 with an override of 5 gives "x5", and Amount 3 with no
        // override (0) gives "x3".
        if (rewardItem != null && (rewardItem.Amount > 1 || this.globalTask.RewardItemAmountOverride > 1))
          this.RewardButton.Text = "x" + (this.globalTask.RewardItemAmountOverride <= 0 ? rewardItem.Amount : this.globalTask.RewardItemAmountOverride);
        else
          this.RewardButton.Text = string.Empty;
        this.RewardButton.UserData = rewardItem;
        this.RewardButton.Visible = rewardItem != null;
      }
      else
        this.RewardButton.Visible = false;
      this.ProgressLabel.Visible = !bIsCompleted;
      this.QuestProgressLabel.Visible = false;
      this.RightBackgroundPart.Visible = !bIsCompleted;
      this.CompletionIcon.Visible = bIsCompleted;
      // Completed global tasks use background phase 1 and the narrow quest widths, so the
      // description fits beside the completion icon.
      this.LeftBackgroundPart.Phase = bIsCompleted ? 1 : 0;
      this.LeftBackgroundPart.width = bIsCompleted ? this.QuestTaskLeftBackgroundPartWidth : this.defaultLeftBackgroundPartWidth;
      this.DescriptionLabel.width = bIsCompleted ? this.CompletedGlobalTaskDescriptionLabelWidth : this.defaultDescriptionLabelWidth;
      this.DescriptionLabel.pivot = UIWidget.Pivot.Left;
      // Both setters put the description at the same Y and left pivot, so it lines up whichever
      // kind of task fills the row.
      UI.RepositionY((UIWidget) this.DescriptionLabel, this.yQuestTaskDescriptionLabelPos);
      this.Refresh();
    }
  }

  public QuestTaskData CurrentQuestTask
  {
    get
    {
      return this.questTask;
    }
    set
    {
      if (this.questTask == value)
        return;
      this.questTask = value;
      this.curTask = (BaseTaskData) value;
      this.globalTask = (GlobalTaskData) null;
      UI.ConfigureTaskButton(this.TaskButton, (BaseTaskData) this.questTask, false);
      // An optional quest can be refused only on a SECONDARY map; primary quests never get the
      // button.
      this.bAllowRefuseQuestButton = Useful.GetCurrentMapType() == MapTypes.SECONDARY && !this.questTask.IsPrimaryQuest;
      this.RefuseQuestButton.Visible = this.bAllowRefuseQuestButton;
      this.TitleLabel.text = string.Empty;
      this.TitleLabel.Visible = true;
      this.DescriptionLabel.text = this.questTask.Description;
      this.QuestProgressLabel.Visible = !this.questTask.IsProgressHidden && this.questTask.Type != TaskTypes.LEARN_RECIPE && (this.questTask.Type != TaskTypes.REACH_ZONE && this.questTask.TargetObjectsCount > 1);
      if (this.QuestProgressLabel.Visible)
        this.QuestProgressLabel.text = Locale.Instance.Get("UI/GlobalTasks/Progress") + " " + this.questTask.CurrentAmount.ToString() + " / " + this.questTask.TargetObjectsCount.ToString();
      this.ProgressLabel.Visible = false;
      this.RewardButton.Visible = false;
      this.RightBackgroundPart.Visible = false;
      this.CompletionIcon.Visible = false;
      UISprite uiSprite = this.LeftBackgroundPart;
      // The completed background is used only when UIGameMenu.Instance exists, so outside that
      // menu a finished quest keeps phase 0.
      int backgroundPhase = UIGameMenu.Instance == null || this.questTask.State != BaseTaskData.States.COMPLETED ? 0 : 1;
      uiSprite.Phase = backgroundPhase;
      this.LeftBackgroundPart.width = this.QuestTaskLeftBackgroundPartWidth;
      this.DescriptionLabel.width = this.QuestTaskDescriptionLabelWidth;
      this.DescriptionLabel.pivot = UIWidget.Pivot.Left;
      UI.RepositionY((UIWidget) this.DescriptionLabel, this.yQuestTaskDescriptionLabelPos);
      this.Refresh();
    }
  }

  public void ShowFakeEmptyElement()
  {
    // Going through the setter first hides every child widget. Setting bVisible directly
    // afterwards marks the row as shown without re-running that logic, so only the phase 2
    // background stays on screen.
    this.Visible = false;
    this.bVisible = true;
    this.LeftBackgroundPart.Phase = 2;
    this.LeftBackgroundPart.width = this.QuestTaskLeftBackgroundPartWidth;
    this.LeftBackgroundPart.Visible = true;
    this.bFakeElement = true;
  }

  /// <summary>
  /// Drops all task references. Widgets are hidden again only when the row is a fake placeholder; a
  /// normal row keeps its last look until a new task or visibility is set.
  /// </summary>
  public void Reset()
  {
    this.globalTask = (GlobalTaskData) null;
    this.questTask = (QuestTaskData) null;
    this.curTask = (BaseTaskData) null;
    if (!this.bFakeElement)
      return;
    this.bVisible = false;
    this.LeftBackgroundPart.Visible = false;
    this.bFakeElement = false;
  }

  /// <summary>
  /// Updates only the reward label, the timer background and the countdown, so it can be called
  /// again and again to tick the countdown without redoing the layout. It expects a task to be
  /// assigned.
  /// </summary>
  public void Refresh()
  {
    bool bIsCompleted = this.curTask.State == BaseTaskData.States.COMPLETED;
    this.RewardLabel.Visible = !bIsCompleted && this.questTask == null;
    this.TimerBackground.Visible = !bIsCompleted && this.questTask == null && (this.curTask == null || this.curTask.TimeLimit >= 0);
    this.TTLLabel.Visible = !bIsCompleted && this.questTask == null && this.curTask.TimeLimit >= 0;
    if (!this.TTLLabel.Visible)
      return;
    // The remaining time is measured against the server clock, not the local one. The hours
    // include whole days: 1 day, 3 hours and 7 minutes left passes 27 and 7 to UI.ConvertTime.
    TimeSpan timeSpan = this.curTask.ExpirationTime - ServerTime.S.DateTime;
    this.TTLLabel.text = UI.ConvertTime(timeSpan.Days * 24 + timeSpan.Hours) + ":" + UI.ConvertTime(timeSpan.Minutes);
  }

  protected override void Awake()
  {
    this.RewardLabel.text = Locale.Instance.Get("UI/GlobalTasks/Reward");
    this.TitleLabel.color = UIColors.Instance.QuestTaskTitleColor;
    this.RewardButton.DynamicIconSubFolder = "Items";
    this.RewardButton.onClickAction = new System.Action<UICustomButton>(this.onRewardButtonClick);
    this.RefuseQuestButton.Text = Locale.Instance.Get("UI/AbandonOptionalQuest");
    this.RefuseQuestButton.onClickAction = new System.Action<UICustomButton>(this.onRefuseQuestButtonClick);
    // Awake has to run before either task setter, because those setters read these defaults.
    this.defaultLeftBackgroundPartWidth = this.LeftBackgroundPart.width;
    this.defaultDescriptionLabelWidth = this.DescriptionLabel.width;
  }

  private void onRewardButtonClick(UICustomButton button)
  {
    Item userData = (Item) button.UserData;
    UI.ShowItemInformationWindow(userData);
  }

  private void onRefuseQuestButtonClick(UICustomButton button)
  {
    if (this.questTask == null)
      return;
    UIMessageBoxSettings settings = new UIMessageBoxSettings();
    settings.Mode = UIMessageBox.Modes.YES_NO;
    settings.Message = Locale.Instance.Get("UI/Messages/OptionalQuestRefusalConfirmation");
    settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
    settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
    // The lambda reads questTask when Yes is pressed, not when the dialog opens, so it abandons
    // whatever quest the row holds at that moment.
    settings.OnRightButtonClick = (System.Action) (() => this.Owner.AbandonOptionalQuest(this.questTask));
    UIMessageBox.Show(settings);
  }

  /// <summary>
  /// Its members are 0, 1 and 2, the same numbers the code passes to LeftBackgroundPart.Phase for
  /// default, completed and fake rows.
  /// </summary>
  private enum BackgroundStates
  {
    DEFAULT,
    COMPLETED,
    FAKE,
  }
}
