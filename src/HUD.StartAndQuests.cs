/*
 * Builds the HUD's starting state and keeps the quest display in step with the player's quest
 * tasks. Start reopens any craft that blocks movement, sets up buttons, captures default icon
 * sizes, subscribes to inventory, task, day and radiation events, and then picks the active task.
 * The getQuests overloads gather the taken quests at the current location, and the selection
 * methods use them to set activeTask and refresh the selector button. Quest descriptions and
 * messages are shown only when no window, controller or save report is active; otherwise they are
 * left for a later retry. The shared dialogIndex field drives the multi-step NPC dialog that
 * embedQuestDialogs and embedStoryFinale build into the info box.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debuffs;

public partial class HUD : CachedMonoBehaviour
{
  private void Start()
  {
    // A positive block count means a craft or construction was running when the state was saved,
    // so its craft UI is reopened to restore that block.
    if (player.PlayerData.MovementBlocksCount > 0)
    {
      bool bBlockingCraftFound = false;
      // Only the first crafted-items entry whose recipe is a blocking craft is reopened; the
      // search stops there.
      foreach (KeyValuePair<int, BetterList<CraftedItemData>> keyValuePair in player.CraftedItemsMap)
      {
        RecipeData recipeData = recipesManager[keyValuePair.Key];
        if (recipeData.IsBlockingCraft)
        {
          CraftController.AddToScene(recipeData, null);
          bBlockingCraftFound = true;
          break;
        }
      }
      if (!bBlockingCraftFound)
      {
        // If no blocking craft is found, the first placeholder whose construction is in progress
        // and not paused is reopened together with its recipe.
        for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
        {
          ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;
          if (placeholder.IsConstructionInProgress() && !placeholder.IsCraftPaused)
          {
            CraftController.AddToScene(placeholder.Recipe, placeholder);
            break;
          }
        }
      }
    }
    PlayerHealthLabel.Alias = null;
    JumpButton.Visible = false;
    ActiveTaskCheckButton.onPressAction = new Action<UICustomButton, bool>(this.onActiveTaskPress);
    ThrowableButtons[0].onPressAction = new Action<UICustomButton, bool>(this.onCurrentThrowablePress);
    WeaponButtons[0].onPressAction = new Action<UICustomButton, bool>(this.onCurrentWeaponPress);
    WeaponButtons[0].onClickAction = new Action<UICustomButton>(this.onWeaponSelectorButtonClick);
    WeaponButtons[0].ShowBulletsCount = false;
    FireButton.ShowBulletsCount = true;
    // Only slot 0 of the throwable and weapon button arrays is used here; the other slots start
    // hidden and are left to later code.
    for (int j = 1; j < ThrowableButtons.Length; j++)
    {
      ThrowableButtons[j].Visible = false;
    }
    // In story mode the throwable button stays hidden until the player data allows weapon
    // throwing; other modes always show it.
    if (globalPlayerData.CurrentGameMode == GameModes.STORY && !player.PlayerData.IsWeaponThrowingAvailable)
    {
      ThrowableButtons[0].Visible = false;
    }
    for (int k = 1; k < WeaponButtons.Length; k++)
    {
      WeaponButtons[k].Visible = false;
      WeaponButtons[k].ShowBulletsCount = false;
    }
    for (int l = 0; l < QuestButtons.Length; l++)
    {
      QuestButtons[l].Visible = false;
    }
    // The weapon refresh runs after the button handlers and visibility are set, so it works on
    // fully configured buttons.
    onWeaponsChange();
    this.restoreSelectedThrowable();
    this.updateThrowablesSelectorPhase();
    TimeIndicatorButton.onPressAction = new Action<UICustomButton, bool>(this.onTimeIndicatorButtonPress);
    TimeIndicatorButton.onClickAction = delegate (UICustomButton UIButton)
    {
      this.openMiniMapWindow();
    };
    CompassButton.onClickAction = delegate (UICustomButton UIButton)
    {
      this.openMiniMapWindow();
    };
    TaskDetailsFocusButton.Text = locale.Get("UI/TaskFocus", null);
    TaskDetailsFocusButton.onClickAction = new Action<UICustomButton>(this.onTaskDetailsFocusButtonClick);
    TaskRefuseButton.Text = locale.Get("UI/AbandonOptionalQuest", null);
    TaskRefuseButton.onClickAction = new Action<UICustomButton>(this.onTaskRefuseButtonClick);
    this.updateInventoryButtonTexture();
    InventoryButton.onCheckAction = new Action<UICheckButton>(this.onInventoryButtonCheck);
    // The width and height of each texture are stored as default sizes before any dynamic change
    // is made to them.
    UITexture UItexture = InventoryButton.GetTexture(0);
    this.defaultInventoryButtonDynamicTextureSize = new Vector2((float)UItexture.width, (float)UItexture.height);
    // Inventory button and weight label share one rule: always shown outside story mode, and in
    // story mode only once the inventory is available.
    InventoryButton.Visible = (globalPlayerData.CurrentGameMode != GameModes.STORY || player.PlayerData.IsInventoryAvailable);
    InventoryWeightLabel.Visible = (globalPlayerData.CurrentGameMode != GameModes.STORY || player.PlayerData.IsInventoryAvailable);
    HUD.AllowPlayerJump = globalPlayerData.Settings.AllowPlayerJump;
    Joystick.Visible = false;
    JoystickBackground.Visible = false;
    UItexture = StoreButton.GetTexture(0);
    this.defaultRecipesButtonDynamicTextureSize = new Vector2((float)UItexture.width, (float)UItexture.height);
    UItexture = GlobalTasksButton.GetTexture(0);
    this.defaultTasksButtonDynamicTextureSize = new Vector2((float)UItexture.width, (float)UItexture.height);
    this.defaultTimeIndicatorBackgroundTextureSize = new Vector2((float)TimeIndicatorBackground.width, (float)TimeIndicatorBackground.height);
    this.defaultTimeIndicatorArrowTextureSize = new Vector2((float)TimeIndicatorArrow.width, (float)TimeIndicatorArrow.height);
    this.defaultHealthIconSize = new Vector2((float)HealthIcon.width, (float)HealthIcon.height);
    this.defaultMoraleIconSize = new Vector2((float)MoraleIcon.width, (float)MoraleIcon.height);
    this.defaultSatiationIconSize = new Vector2((float)SatiationIcon.width, (float)SatiationIcon.height);
    this.defaultVirusIconSize = new Vector2((float)VirusIcon.width, (float)VirusIcon.height);
    // These subscriptions tie the HUD to inventory, slot, weapon index and quest task events from
    // this point on.
    player.Inventory.onChange += new Action(this.onPlayerInventoryChanged);
    player.Inventory.onItemAdded += new Action<int, int>(this.onItemAddedToPlayerInventory);
    player.InventorySlots.onSlotChanged += new Action<int, Item, Item>(this.onPlayerInventorySlotsChanged);
    player.InventorySlots.onWeaponIndexChanged += new Action(this.onPlayerInventoryWeaponIndexChanged);
    player.tasksManager.OnQuestTaskCompletion += new Action<QuestTaskData>(this.onQuestTaskCompletion);
    player.tasksManager.OnQuestTaskDeliveryStart += new Action<QuestTaskData>(this.onQuestTaskDeliveryStart);

    // The day controller may be absent, so the time-of-day handler is attached only when its
    // instance exists.
    if (DayController.S != null)
    {
      DayController.S.OnTimeOfTheDayChanged += new Action<TimeOfTheDay>(this.OnTimeOfTheDayChanged);
    }
    // Radiation applies only on secondary maps. If the controller is already active, the handler
    // runs at once, because the OnActivated event alone would not report the earlier activation.
    if ((Useful.GetCurrentMapType() == MapTypes.SECONDARY) && (RadiationController.Contoroller != null))
    {
      if (RadiationController.Contoroller.IsActive)
      {
        this.onRadiationControllerActivated();
      }
      RadiationController.Contoroller.OnActivated += new Action(this.onRadiationControllerActivated);
    }
    // At most one completed quest is queued for reporting because the loop breaks after the first
    // match.
    foreach (QuestTaskData questTaskData in player.tasksManager.QuestTasks)
    {
      if (questTaskData.IsTaken)
      {
        // A quest qualifies when it is primary, or any taken quest in second map mode. It must
        // also have been taken at this location and be completed. Its completion zone must be -1,
        // meaning none, or a zone the player has already entered.
        if ((questTaskData.IsPrimaryQuest || globalPlayerData.IsSecondMapMode()) && questTaskData.TakenLocationID == player.LoadedLocationID && questTaskData.State == BaseTaskData.States.COMPLETED && (questTaskData.CompletionZoneID == -1 || QuestZoneTrigger.HasPlayerEnteredZone(questTaskData.CompletionZoneID)))
        {
          this.completedQuestTasksWhichNeedReporting.Add(questTaskData);
          break;
        }
      }
    }
    // A global NGUI event callback is registered so onGlobalUIEvent sees UI events from all
    // widgets.
    UICamera.RegisterGlobalEventCallback(new UICamera.GlobalEventCallback(this.onGlobalUIEvent));
    // The active task is chosen only after the task events are hooked. Passing false means no
    // unlocked-recipes display for the first description.
    this.ProcessActiveTask(false);
    GlobalTasksButton.DynamicIconSubFolder = "HUD";
    GlobalTasksButton.DynamicIcon = "tasksIcon";
    GlobalTasksButton.onCheckAction = new Action<UICheckButton>(this.onGlobalTasksButtonCheck);
    StoreButton.DynamicIconSubFolder = "HUD";
    StoreButton.DynamicIcon = "recipesIcon";
    StoreButton.onCheckAction = new Action<UICheckButton>(this.onStoreButtonCheck);
    SettingsButton.DynamicIconSubFolder = "HUD";
    SettingsButton.DynamicIcon = "settings";
    showEntitiesBeingCrafted();
    // The genuine-build message is shown only when the client could run the check and the result
    // was negative.
    if (!GameClient.CouldCheckGenuine)
    {
      return;
    }
    if (!GameClient.IsGenuine)
    {
      ShowPopupMessage("ERROR: Application you are using is not genuine", 60f, Color.red, string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);
    }
  }

  /// <summary>
  /// Rescales three touch areas from their defaults for a screen that differs from a 1024x768
  /// reference.
  /// </summary>
  private void recalculateUIAreas()
  {
    int widthDifference = UIRoot.Root.activeWidth - 1024;
    int heightDifference = UIRoot.Root.activeHeight - 768;
    // Integer division truncates toward zero, so an odd difference of 257 gives 128 and -257 gives
    // -128.
    int halfWidthDifference = widthDifference / 2;
    int halfHeightDifference = heightDifference / 2;
    // Example: at 1280x800 the differences are 256 and 32, so the joystick area moves 256 left and
    // 32 up and grows 128 wide and 16 tall.
    this.JoystickMovementArea.x = this.defaultJoystickMovementArea.x - (float)widthDifference;
    this.JoystickMovementArea.width = this.defaultJoystickMovementArea.width + (float)halfWidthDifference;
    this.JoystickMovementArea.y = this.defaultJoystickMovementArea.y - (float)heightDifference;
    this.JoystickMovementArea.height = this.defaultJoystickMovementArea.height + (float)halfHeightDifference;
    // The health bar area moves only half the width difference but grows by the full width
    // difference.
    this.HealthBarArea.x = this.defaultHealthBarArea.x - (float)halfWidthDifference;
    this.HealthBarArea.width = this.defaultHealthBarArea.width + (float)widthDifference;
    this.HealthBarArea.y = this.defaultHealthBarArea.y - (float)heightDifference;
    this.HealthBarArea.height = this.defaultHealthBarArea.height + (float)halfHeightDifference;
    this.ThrowablesActiveArea.x = this.defaultThrowablesActiveArea.x - (float)widthDifference;
    this.ThrowablesActiveArea.width = this.defaultThrowablesActiveArea.width + (float)halfWidthDifference;
    this.ThrowablesActiveArea.y = this.defaultThrowablesActiveArea.y - (float)heightDifference;
    this.ThrowablesActiveArea.height = this.defaultThrowablesActiveArea.height + (float)halfHeightDifference;
  }

  /// <summary>
  /// Returns 0 to 3, counting one each for a primary quest, an optional quest and a contract.
  /// </summary>
  private int getQuestsCount()
  {
    QuestTaskData primaryQuest = null;
    QuestTaskData optionalQuest = null;
    QuestTaskData contract = null;
    return this.getQuests(out primaryQuest, out optionalQuest, out contract);
  }

  /// <summary>
  /// Clears the list and refills it in the fixed order primary, optional, contract. Any entry equal
  /// to exception is left out, so callers can list the other quests.
  /// </summary>
  private void getQuests(ref BetterList<QuestTaskData> questsList, BaseTaskData exception = null)
  {
    questsList.Clear();
    QuestTaskData primaryQuest = null;
    QuestTaskData optionalQuest = null;
    QuestTaskData contract = null;
    this.getQuests(out primaryQuest, out optionalQuest, out contract);
    if (primaryQuest != null && primaryQuest != exception)
    {
      questsList.Add(primaryQuest);
    }
    if (optionalQuest != null && optionalQuest != exception)
    {
      questsList.Add(optionalQuest);
    }
    if (contract != null && contract != exception)
    {
      questsList.Add(contract);
    }
  }

  /// <summary>
  /// Each out value is reset to null first, so a kind with no matching quest comes back as null.
  /// </summary>
  private int getQuests(out QuestTaskData primaryQuest, out QuestTaskData optionalQuest, out QuestTaskData contract)
  {
    int questsCount = 0;
    primaryQuest = null;
    optionalQuest = null;
    contract = null;
    foreach (QuestTaskData questTaskData in player.tasksManager.QuestTasks)
    {
      // Only quests taken at the currently loaded location count. When several match one kind, the
      // last one in QuestTasks wins.
      if (questTaskData.IsTaken && questTaskData.TakenLocationID == player.LoadedLocationID)
      {
        if (questTaskData.IsPrimaryQuest)
        {
          primaryQuest = questTaskData;
        }
        else if (globalPlayerData.IsSecondMapMode())
        {
          if (questTaskData.IsGeneratedQuest)
          {
            contract = questTaskData;
          }
          else
          {
            optionalQuest = questTaskData;
          }
        }
      }
    }
    if (primaryQuest != null)
    {
      questsCount++;
    }
    if (optionalQuest != null)
    {
      questsCount++;
    }
    if (contract != null)
    {
      questsCount++;
    }
    return questsCount;
  }

  /// <summary>
  /// Taking a contract or optional quest in second map mode refreshes the selector arrow and makes
  /// the new quest active. In other modes nothing changes.
  /// </summary>
  public void OnTakeContract(QuestTaskData questTask)
  {
    if (globalPlayerData.IsSecondMapMode())
    {
      this.updateQuestSelector();
      this.selectQuest(questTask);
    }
  }

  public void OnTakeOptionalQuest(QuestTaskData questTask)
  {
    if (globalPlayerData.IsSecondMapMode())
    {
      this.updateQuestSelector();
      this.selectQuest(questTask);
    }
  }

  /// <summary>
  /// Picks the active task from the quest list and refreshes the task UI through
  /// OnActiveTaskChange.
  /// </summary>
  public void ProcessActiveTask(bool bShowUnlockedRecipes)
  {
    // The progress handler is removed from the old task first, because OnActiveTaskChange adds it
    // again and would otherwise subscribe it twice.
    if (this.activeTask != null)
    {
      this.activeTask.onProgressChanged -= new Action(this.updateTaskProgress);
    }
    foreach (QuestTaskData questTaskData in player.tasksManager.QuestTasks)
    {
      // The first match wins: a taken primary quest at this location. In SURVIVAL2, with
      // bShowUnlockedRecipes false, any taken quest at this location also qualifies. If nothing
      // matches, activeTask keeps its previous value.
      if (questTaskData.IsTaken && questTaskData.TakenLocationID == player.LoadedLocationID && (questTaskData.IsPrimaryQuest || (!bShowUnlockedRecipes && globalPlayerData.CurrentGameMode == GameModes.SURVIVAL2)))
      {
        this.activeTask = questTaskData;
        break;
      }
    }
    this.OnActiveTaskChange(bShowUnlockedRecipes);
  }

  /// <summary>
  /// Syncs the selector, visibility, progress, description label and gradient with activeTask, then
  /// tries to show any quest description not yet shown.
  /// </summary>
  public void OnActiveTaskChange(bool bShowUnlockedRecipes)
  {
    this.updateQuestSelector();
    // The check button is unchecked before it is hidden when there is no active task, so it does
    // not stay checked while invisible.
    if (ActiveTaskCheckButton.IsChecked && this.activeTask == null)
    {
      ActiveTaskCheckButton.IsChecked = false;
    }
    ActiveTaskCheckButton.Visible = (this.activeTask != null);
    ActiveTaskCheckButton.onCheckAction = new Action<UICheckButton>(this.onActiveTaskCheckButtonCheck);
    ActiveTaskProgressBackground.Visible = (this.activeTask != null && this.activeTask.IsProgressRequired());
    ActiveTaskCompletionIcon.Visible = (this.activeTask != null);
    ActiveTaskProgressLabel.Visible = (this.activeTask != null && this.activeTask.IsProgressRequired());
    // The time-to-live label appears only for tasks with a positive CompletionTime.
    ActiveTaskTTLLabel.Visible = (this.activeTask != null && this.activeTask.CompletionTime > 0f);
    if (this.activeTask != null)
    {
      // This subscription is balanced by the removal in ProcessActiveTask.
      this.activeTask.onProgressChanged += new Action(this.updateTaskProgress);
      UI.ConfigureTaskButton(ActiveTaskCheckButton, this.activeTask, false);
      ActiveTaskProgressBackground.Phase = this.activeTask.GetDifficultyPhase();
      this.updateTaskProgress();
      TaskDetailsBackground.Phase = ActiveTaskProgressBackground.Phase;
      // Depth for the keyword controls, one above the label inside the main panel. Example: panel
      // depth 5 and label depth 3 give 5004.
      int keywordControlsDepth = MainPanel.depth * 1000 + TaskDetailsDescriptionLabel.depth + 1;
      // Builds the description text and fills offsetsList with keyword positions. The next call
      // uses that list to place matching keyword controls under the label's parent.
      TaskDetailsDescriptionLabel.text = this.activeTask.GetEnhancedDescription(TaskDetailsDescriptionLabel, player.LoadedLocationID, ref this.offsetsList);
      UI.SynchronizeKeywordCollisions(TaskDetailsDescriptionLabel.cachedTransform.parent.gameObject, MobKeywordPrefab, keywordControlsDepth, ref this.offsetsList, ref this.keywordControlsList);
      UI.SetTaskGradientColor(this.activeTask, TaskDetailsGradient);
      this.updateTaskProgress();
      if (!this.activeTask.IsDescriptionShown)
      {
        if (!this.activeTask.IsGeneratedQuest)
        {
          this.activeTask.ShowUnlockedRecipes = bShowUnlockedRecipes;
          // A task already waiting in nonShownQuestTasksList is not retried or added again. A
          // failed show adds it, so it is kept for a later attempt.
          if (!this.nonShownQuestTasksList.Contains(this.activeTask) && !this.showQuestTaskDescription(this.activeTask))
          {
            this.nonShownQuestTasksList.Add(this.activeTask);
          }
        }
      }
    }
    // Second map mode also handles at most one taken optional quest, not generated, whose
    // description has not been shown.
    if (globalPlayerData.IsSecondMapMode())
    {
      foreach (QuestTaskData questTaskData in player.tasksManager.QuestTasks)
      {
        if (questTaskData.IsTaken && !questTaskData.IsPrimaryQuest && questTaskData.TakenLocationID == player.LoadedLocationID && !questTaskData.IsDescriptionShown && !questTaskData.IsGeneratedQuest)
        {
          questTaskData.ShowUnlockedRecipes = bShowUnlockedRecipes;
          // Without recipe display the description is marked shown without opening a window. With
          // it, a show that fails leaves the quest queued.
          if (!bShowUnlockedRecipes)
          {
            questTaskData.IsDescriptionShown = true;
          }
          else if (!this.showQuestTaskDescription(questTaskData))
          {
            this.nonShownQuestTasksList.Add(questTaskData);
          }
          break;
        }
      }
    }
    // The task details panel is closed and its closure timer reset after every active-task change.
    this.AreTaskDetailsVisible = false;
    this.taskDetailsClosureTime = 0f;
  }

  private void updateQuestSelector()
  {
    HUD.QuestSelectorPhases phase;
    // The arrow phase appears only in second map mode with more than one quest, which is when
    // switching between quests is possible.
    if (globalPlayerData.IsSecondMapMode() && this.getQuestsCount() > 1)
    {
      phase = HUD.QuestSelectorPhases.WITH_ARROW;
    }
    else
    {
      phase = HUD.QuestSelectorPhases.DEFAULT;
    }
    ActiveTaskCheckButton.Phase = (int)phase;
    UI.ConfigureTaskButton(ActiveTaskCheckButton, this.activeTask, false);
  }

  /// <summary>
  /// Prefers the primary quest, then the optional quest, then the contract.
  /// </summary>
  private void selectOptimalQuest(bool bForceSelection = false)
  {
    QuestTaskData primaryQuest = null;
    QuestTaskData optionalQuest = null;
    QuestTaskData contract = null;
    this.getQuests(out primaryQuest, out optionalQuest, out contract);
    QuestTaskData selectedQuestTask = primaryQuest ?? optionalQuest;
    if (selectedQuestTask == null)
    {
      selectedQuestTask = contract;
    }
    // Without bForceSelection a null result changes nothing. With it, selectQuest(null) clears the
    // active task and stores -1 as the selected quest ID.
    if (selectedQuestTask != null || bForceSelection)
    {
      this.selectQuest(selectedQuestTask);
    }
  }

  /// <summary>
  /// Sets the active task directly and refreshes the UI. The ID is saved to player data so the
  /// selection is kept, with -1 meaning none.
  /// </summary>
  private void selectQuest(QuestTaskData questTask)
  {
    this.activeTask = questTask;
    this.OnActiveTaskChange(false);
    player.PlayerData.SelectedQuestID = ((questTask != null) ? questTask.ID : -1);
  }

  public void OnPlayerAbandonedSecondaryQuestTask(QuestTaskData questTask)
  {
    if (this.activeTask == questTask)
    {
      // When the abandoned quest was active, another quest is selected. In SURVIVAL2 the selection
      // is forced, so the abandoned quest is cleared even if no quest remains.
      this.selectOptimalQuest(globalPlayerData.CurrentGameMode == GameModes.SURVIVAL2);
    }
    else
    {
      this.updateQuestSelector();
    }
  }

  /// <summary>
  /// Returns true only after the info box is asked to show the description. False means it must be
  /// retried later, because the UI is busy or an activation sound is still playing.
  /// </summary>
  private bool showQuestTaskDescription(QuestTaskData questTask)
  {
    // Any open, animating or stacked window, running QTE, craft or placement controller, or
    // pending save or purchase-recovery report blocks the description.
    if (UIWindowsManager.IsAnimating || UIWindowsManager.TopWindow != null || !UIWindowsManager.IsStackEmpty || QTEController.Instance != null || CraftController.Instance != null || PlaceholderPlacementController.Instance != null || FPSPlayer.ReportCorruptedGlobalSave || FPSPlayer.ReportCorruptedSave || FPSPlayer.ReportSaveVersionsMismatch || FPSPlayer.ReportSuccessfulIAPTransactionsRecovery || FPSPlayer.ReportFailedIAPTransactionsRecovery)
    {
      return false;
    }
    // While an activation sound is still playing, ActivationTime lies in the future and the
    // description waits.
    if (questTask != null && questTask.ActivationTime > 0f && Time.realtimeSinceStartup < questTask.ActivationTime)
    {
      return false;
    }
    QuestTaskDescriptor quest = (questTask != null) ? QuestTasksSettings.S.GetQuestDescriptor(questTask.ID) : null;
    // The activation sound is played only once, while ActivationTime is still 0; once it is set,
    // later calls skip this block.
    if (quest != null && quest.ActivationSoundPath.Length > 0 && questTask.ActivationTime == 0f)
    {
      AudioClip audioClip = Resources.Load<AudioClip>(quest.ActivationSoundPath);
      if (audioClip != null)
      {
        NGUITools.PlaySound(audioClip, 1f);
        // Example: a 2.5 s clip started at realtime 100 sets ActivationTime to 102.5, so calls
        // before then return false and a later call shows the box.
        questTask.ActivationTime = Time.realtimeSinceStartup + audioClip.length;
        return false;
      }
      // A clip that fails to load is logged and the description is shown at once, without waiting.
      Debug.LogError("Failed to load audio clip " + quest.ActivationSoundPath + "!");
    }
    questTask.IsDescriptionShown = true;
    UIInfoBoxSettings uiinfoBoxSettings = new UIInfoBoxSettings();
    uiinfoBoxSettings.MessageType = Helper.MessageTypes.QUEST;
    uiinfoBoxSettings.Message = questTask.Description;
    uiinfoBoxSettings.ButtonText = locale.Get("UI/Global/Ok", null);
    // Any previous end-of-animation callback is dropped, so only the callback added below runs for
    // this box.
    UIWindowsManager.OnAnimationsEnd = null;
    if (questTask != null && quest != null && quest.MessageIconPath.Length > 0)
    {
      uiinfoBoxSettings.CustomIconPostfix = "/" + quest.MessageIconPath;
    }
    // Recipe and unlock reporting, and the dialog chain, are added only when unlocked recipes are
    // to be shown or the quest is a choice task.
    if (questTask.ShowUnlockedRecipes || questTask.Type == TaskTypes.CHOICE)
    {
      this.embedQuestDialogs(uiinfoBoxSettings, quest, questTask, true);
      UIWindowsManager.OnAnimationsEnd = (Action)Delegate.Combine(UIWindowsManager.OnAnimationsEnd, new Action(() => {
        if (!tasksButtonInterpolator.IsActive)
        {
          tasksButtonInterpolator.Start();
        }
        // A recipe counts as newly learned when it is linked to this quest, the player can access
        // it, and it is not already in the unlocked set; a null set treats every such recipe as
        // new.
        HashSet<int> unlockedRecipeIDsSet = settings.GetUnlockedRecipeIDsSet();
        bool bLearnedNewRecipes = false;
        foreach (KeyValuePair<int, RecipeData> keyValuePair in recipesManager.RecipesMap)
        {
          if (keyValuePair.Value.LinkedQuestIDs.Contains(questTask.ID) && this.player.CanPlayerAccessRecipe(keyValuePair.Value) && (unlockedRecipeIDsSet == null || !unlockedRecipeIDsSet.Contains(keyValuePair.Key)))
          {
            // The resulting item is looked up in the shops first and then in the artifact
            // descriptions.
            Item itemByID = this.shopManager.GetAnyShopItem(keyValuePair.Value.ResultingItemID);
            if (itemByID == null)
            {
              itemByID = this.artifactsDescriptions.GetItemByID(keyValuePair.Value.ResultingItemID);
            }
            // Virtual books do not count as learned recipes; any other resulting item does.
            if (itemByID.Type != Item.Types.BOOK || !((BookItem)itemByID).IsVirtual)
            {
              bLearnedNewRecipes = true;
            }
          }
        }
        string learnedRecipesMessage = this.locale.Get("UI/LearnedNewRecipes", null);
        // The learned-recipes popup is skipped when an identical message is already showing or
        // queued, so no duplicate appears.
        if (bLearnedNewRecipes && !this.IsPopupMessageShownOrQueued(learnedRecipesMessage))
        {
          this.ShowPopupMessage(HUD.PopupMessageAnimationTypes.LEARNED_RECIPE, learnedRecipesMessage, 3f, this.uiColors.AvailableRecipeReportColor, string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);
        }
        if (quest != null)
        {
          // Only the inventory and throwable-weapon unlock actions have a message; any other
          // action type leaves the key empty and shows nothing.
          string unlockedActionMessageKey = string.Empty;
          QuestTaskDescriptor.UnlockedActionTypes unlockedActionType = quest.UnlockedActionType;
          if (unlockedActionType != QuestTaskDescriptor.UnlockedActionTypes.ALLOW_INVENTORY_ACCESS)
          {
            if (unlockedActionType == QuestTaskDescriptor.UnlockedActionTypes.ALLOW_THROWABLE_WEAPONS)
            {
              unlockedActionMessageKey = "UI/Tutorial/ThrowableWeaponsBecameAvailableMessage";
            }
          }
          else
          {
            unlockedActionMessageKey = "UI/Tutorial/InventoryBecameAvailableMessage";
          }
          if (unlockedActionMessageKey.Length > 0)
          {
            this.ShowPopupMessage(this.locale.Get(unlockedActionMessageKey, null), 3f, this.uiColors.AvailableRecipeReportColor, string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);
          }
        }
      }));
    }
    UIInfoBox.Show(uiinfoBoxSettings, null);
    return true;
  }

  /// <summary>
  /// Returns true if the message was shown. If it was blocked, it returns false and, when
  /// bAddToQueue is set, stores the message in questMessagesList for later.
  /// </summary>
  private bool showQuestMessage(string message, bool bUseInfoBox, bool bAddToQueue = true)
  {
    // Besides the busy-UI checks, a missing or dead player blocks the message. A plain info
    // message is also blocked while another info message is showing.
    if (UIWindowsManager.IsAnimating || UIWindowsManager.TopWindow != null || !UIWindowsManager.IsStackEmpty || QTEController.Instance != null || CraftController.Instance != null || PlaceholderPlacementController.Instance != null || FPSPlayer.Instance == null || FPSPlayer.Instance.IsDead || (!bUseInfoBox && IsInfoMessageBeingShown()) || FPSPlayer.ReportCorruptedGlobalSave || FPSPlayer.ReportCorruptedSave || FPSPlayer.ReportSaveVersionsMismatch || FPSPlayer.ReportSuccessfulIAPTransactionsRecovery || FPSPlayer.ReportFailedIAPTransactionsRecovery)
    {
      if (bAddToQueue)
      {
        questMessagesList.Add(new QuestMessageData(message, bUseInfoBox));
      }
      return false;
    }
    // Info-box messages wait for the OK button, while plain info messages close after the global
    // task completion auto-closure period.
    if (bUseInfoBox)
    {
      UIInfoBox.Show(new UIInfoBoxSettings
      {
        MessageType = Helper.MessageTypes.QUEST,
        Message = message,
        ButtonText = locale.Get("UI/Global/Ok", null)
      }, null);
    }
    else
    {
      ShowInfoMessage(message, settings.GlobalTaskCompletionMessageAutoClosurePeriod);
    }
    return true;
  }

  /// <summary>
  /// Updates the completion icon, progress background and progress label for activeTask. It runs on
  /// every progress event.
  /// </summary>
  private void updateTaskProgress()
  {
    if (this.activeTask != null)
    {
      BaseTaskData baseTaskData = this.activeTask;
      bool bProgressRequired = baseTaskData.IsProgressRequired();
      // Rules: the icon shows when the task is completed, the background when completed or
      // progress is required, and the label only for required progress not yet completed.
      ActiveTaskCompletionIcon.Visible = (baseTaskData.State == BaseTaskData.States.COMPLETED);
      ActiveTaskProgressBackground.Visible = (ActiveTaskCompletionIcon.Visible || bProgressRequired);
      ActiveTaskProgressLabel.Visible = (!ActiveTaskCompletionIcon.Visible && bProgressRequired);
      // Hidden progress hides the label and keeps the background only behind the completion icon.
      if (baseTaskData.IsProgressHidden)
      {
        ActiveTaskProgressLabel.Visible = false;
        ActiveTaskProgressBackground.Visible = ActiveTaskCompletionIcon.Visible;
      }
      if (ActiveTaskProgressLabel.Visible)
      {
        if (baseTaskData.Type == TaskTypes.HOLD_OUT)
        {
          // Hold-out tasks show the time left until CompletionTime.
          ActiveTaskProgressLabel.text = DayController.RSecondsToString(baseTaskData.CompletionTime - Time.time);
        }
        else if (baseTaskData.Type == TaskTypes.LEARN_RECIPE)
        {
          float remainingTime = 0f;
          int researchRecipeID = -1;
          // Only the first research recipe linked to the task is used. If there is none, researchRecipeID
          // stays -1.
          foreach (KeyValuePair<int, RecipeData> keyValuePair in recipesManager.RecipesMap)
          {
            if (keyValuePair.Value.IsResearch && keyValuePair.Value.LinkedQuestIDs.Contains(baseTaskData.ID))
            {
              researchRecipeID = keyValuePair.Key;
              break;
            }
          }
          // When no research recipe is found, the lookup uses -1; a null recipe makes craftTime 0.
          RecipeData recipeData = recipesManager[researchRecipeID];
          float craftTime = (recipeData != null) ? recipeData.ActualCraftTime : 0f;
          foreach (KeyValuePair<int, BetterList<CraftedItemData>> craftedItems in this.player.CraftedItemsMap)
          {
            for (int i = 0; i < craftedItems.Value.size; i++)
            {
              CraftedItemData craftedItemData = craftedItems.Value.buffer[i];
              if (craftedItemData.RecipeID == researchRecipeID)
              {
                // Remaining time is summed over every running craft of the research recipe.
                // Example: a 60 s craft, starts at 10 and 40, now 50: (10+60-50)+(40+60-50)=70 s.
                remainingTime += craftedItemData.CraftStartTime + craftTime - Time.time;
              }
            }
          }
          ActiveTaskProgressLabel.text = DayController.RSecondsToString(remainingTime);
        }
        else
        {
          // Other task types show the count as current/target, such as 3/10.
          ActiveTaskProgressLabel.text = this.activeTask.CurrentAmount.ToString() + "/" + this.activeTask.TargetObjectsCount.ToString();
        }
      }
    }
  }

  /// <summary>
  /// Completes the quest through the tasks manager. For a primary quest it also reselects quests
  /// and rebuilds the active task.
  /// </summary>
  private void showQuestTaskCompletionWindow(QuestTaskData questTask)
  {
    player.tasksManager.CompleteQuestTask(questTask);
    if (questTask.IsPrimaryQuest)
    {
      this.selectOptimalQuest(false);
      // The static ForcebShowUnlockedRecipes flag applies to this one rebuild only and is cleared
      // right after.
      this.ProcessActiveTask(HUD.ForcebShowUnlockedRecipes);
      HUD.ForcebShowUnlockedRecipes = false;
    }
  }

  /// <summary>
  /// Turns the info box into a click-through dialog: intro parts, then the quest message, then
  /// outro parts, then the story finale or OK.
  /// </summary>
  private void embedQuestDialogs(UIInfoBoxSettings settings, QuestTaskDescriptor descriptor, QuestTaskData quest, bool bQuestAcitvation)
  {
    if (descriptor != null)
    {
      // dialogIndex is a shared field; every walk through intro or outro parts starts it at 0.
      this.dialogIndex = 0;
      string introIconPostfix = string.Empty;
      string outroIconPostfix = string.Empty;
      // Activation uses the before-start and after-start parts; otherwise the after-completion and
      // before-completion parts are used.
      DialogTypes introDialogType = bQuestAcitvation ? DialogTypes.BEFORE_START : DialogTypes.AFTER_COMPLETION;
      DialogTypes outroDialogType = bQuestAcitvation ? DialogTypes.AFTER_START : DialogTypes.BEFORE_COMPLETION;
      // An empty string from getDialogPart means no part exists at that index, and it ends a
      // sequence.
      string intro = this.getDialogPart(quest.ID, introDialogType, this.dialogIndex, descriptor.DialogNPCID, ref introIconPostfix, false);
      string outro = this.getDialogPart(quest.ID, outroDialogType, this.dialogIndex, descriptor.DialogNPCID, ref outroIconPostfix, false);
      // The caller's button callback and message are kept so they can be restored when the dialog
      // ends.
      Action dialogEndAction = settings.OnButtonClick;
      string questMessage = settings.Message;
      // With an intro, the box opens on intro part 0 with a Next button that does not close the
      // window.
      if (intro.Length > 0)
      {
        settings.Message = intro;
        settings.ButtonText = locale.Get("UI/Dialogs/Next", null);
        settings.CustomIconPostfix = introIconPostfix;
        settings.CloseWindowOnActionButtonClick = false;
        // The closures capture intro, outro and the icon locals, so values reassigned in one click
        // carry over to the next.
        settings.OnButtonClick = new Action(delegate ()
        {
          // Each click advances to the next intro part. After the last one the quest message is
          // shown with its custom icon or the default info texture.
          this.dialogIndex++;
          intro = this.getDialogPart(quest.ID, introDialogType, this.dialogIndex, descriptor.DialogNPCID, ref introIconPostfix, false);
          if (introIconPostfix.Length > 0)
          {
            UI.LoadDynamicTexture(UIInfoBox.Instance.DynamicTexture, introIconPostfix);
          }
          if (intro.Length > 0)
          {
            UIInfoBox.Instance.MessageLabel.text = intro;
            return;
          }
          UIInfoBox.Instance.MessageLabel.text = questMessage;
          bool bCustomIconLoaded = false;
          if (descriptor.MessageIconPath.Length > 0)
          {
            string customIconPostfix = "/" + descriptor.MessageIconPath;
            if (customIconPostfix.Length > 0)
            {
              UI.LoadDynamicTexture(UIInfoBox.Instance.DynamicTexture, customIconPostfix);
              bCustomIconLoaded = true;
            }
          }
          if (!bCustomIconLoaded)
          {
            UI.LoadInfoTexture(UIInfoBox.Instance.DynamicTexture, settings.MessageType);
          }
          // With no outro left, the story finale takes over if it applies. Otherwise OK closes the
          // box and runs the caller's original callback.
          if (outro.Length <= 0)
          {
            if (!this.embedStoryFinale(settings, descriptor, quest))
            {
              UIInfoBox.Instance.ActionButton.Text = this.locale.Get("UI/Global/Ok", null);
              settings.CloseWindowOnActionButtonClick = true;
              settings.OnButtonClick = dialogEndAction;
            }
            return;
          }
          // The index restarts at 0 for the outro, whose part 0 was fetched before the intro
          // began.
          this.dialogIndex = 0;
          // Each click shows the current outro part and fetches the next. Example with parts A and
          // B: click 1 shows A, click 2 shows B and finds no third part, so the button becomes OK.
          settings.OnButtonClick = delegate ()
          {
            UIInfoBox.Instance.MessageLabel.text = outro;
            if (outroIconPostfix.Length > 0)
            {
              UI.LoadDynamicTexture(UIInfoBox.Instance.DynamicTexture, outroIconPostfix);
            }
            this.dialogIndex++;
            outro = this.getDialogPart(quest.ID, outroDialogType, this.dialogIndex, descriptor.DialogNPCID, ref outroIconPostfix, false);
            if (outro.Length == 0)
            {
              UIInfoBox.Instance.ActionButton.Text = this.locale.Get("UI/Global/Ok", null);
              settings.CloseWindowOnActionButtonClick = true;
              settings.OnButtonClick = dialogEndAction;
            }
          };
        });
      }
      else if (outro.Length > 0)
      {
        // Without an intro the box opens on the quest message, and the Next clicks walk the outro
        // parts.
        settings.ButtonText = locale.Get("UI/Dialogs/Next", null);
        settings.CloseWindowOnActionButtonClick = false;
        settings.OnButtonClick = new Action(delegate ()
        {
          UIInfoBox.Instance.MessageLabel.text = outro;
          if (outroIconPostfix.Length > 0)
          {
            UI.LoadDynamicTexture(UIInfoBox.Instance.DynamicTexture, outroIconPostfix);
          }
          this.dialogIndex++;
          // The next part is fetched with DialogTypes.AFTER_START for every outro in this branch.
          outro = this.getDialogPart(quest.ID, DialogTypes.AFTER_START, this.dialogIndex, descriptor.DialogNPCID, ref outroIconPostfix, false);
          if (outro.Length == 0)
          {
            UIInfoBox.Instance.ActionButton.Text = this.locale.Get("UI/Global/Ok", null);
            settings.CloseWindowOnActionButtonClick = true;
            settings.OnButtonClick = dialogEndAction;
          }
        });
      }
      else
      {
        // With no dialog parts at all, only the story finale check applies.
        this.embedStoryFinale(settings, descriptor, quest);
      }
    }
  }

  /// <summary>
  /// Returns true when the box becomes the final story choice, and then the caller does not add its
  /// own OK step.
  /// </summary>
  private bool embedStoryFinale(UIInfoBoxSettings settings, QuestTaskDescriptor descriptor, QuestTaskData quest)
  {
    // Applies only to choice quests in STORY2 mode. The box switches to Yes/No, and a No click
    // does not close the window.
    if (globalPlayerData.CurrentGameMode == GameModes.STORY2 && descriptor.TaskType == TaskTypes.CHOICE)
    {
      UIInfoBox.Instance.ChangeMode(UIMessageBox.Modes.YES_NO, false);
      settings.CloseWindowOnRightActionButtonClick = false;
      UIInfoBox.Instance.ActionButton.Text = this.locale.Get("UI/Global/Yes", null);
      UIInfoBox.Instance.RightActionButton.Text = this.locale.Get("UI/Global/No", null);
      // Ending sequence: mark the quest completed, record it and save player, client and
      // checkpoint data. Then unlock SURVIVAL2, save global data and load the "start" scene behind
      // a fade and loading screen.
      Action finishGameAction = new Action(() => {
        quest.State = BaseTaskData.States.COMPLETED;
        player.tasksManager.CompleteQuestTask(quest);
        ShowCheckpointSaveIndicator();
        FPSPlayer.Instance.SaveHelperData();
        GameClient.S.saveData();
        GameClient.S.SaveCheckpoint(true, true);
        this.globalPlayerData.UnlockGameMode(GameModes.SURVIVAL2);
        this.globalPlayerData.SaveData();
        UIFade.AddToScene();
        LoadingScreenController.ResetSavedIndicatorDegrees = true;
        LoadingScreenController.AddToScene();
        // The loading screen is placed at panel depth 205.
        LoadingScreenController.Instance.PanelDepth = 205;
        Application.LoadLevelAsync("start");
      });
      // Yes and No each show their own localized answer with an OK button; that OK closes the box
      // and runs the same ending sequence.
      settings.OnButtonClick = new Action(() => {
        UIInfoBox.Instance.ChangeMode(UIMessageBox.Modes.OK, false);
        UIInfoBox.Instance.ActionButton.Text = locale.Get("UI/Global/Ok", null);
        UIInfoBox.Instance.MessageLabel.text = locale.Get("QuestTasks/" + QuestTaskIdentifiers.S.GetValue(quest.ID) + "/YES", null);
        settings.CloseWindowOnActionButtonClick = true;
        settings.OnButtonClick = finishGameAction;
      });
      settings.OnRightButtonClick = new Action(() => {
        UIInfoBox.Instance.ChangeMode(UIMessageBox.Modes.OK, false);
        UIInfoBox.Instance.ActionButton.Text = locale.Get("UI/Global/Ok", null);
        UIInfoBox.Instance.MessageLabel.text = locale.Get("QuestTasks/" + QuestTaskIdentifiers.S.GetValue(quest.ID) + "/NO", null);
        settings.CloseWindowOnActionButtonClick = true;
        settings.OnButtonClick = finishGameAction;
      });
      // The caller must not overwrite the button callbacks set here, which is why true is
      // returned.
      return true;
    }
    return false;
  }
}
