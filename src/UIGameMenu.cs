using System;
using System.Collections.Generic;

using UnityEngine;

using Soomla.Store;

public class UIGameMenu : CachedMonoBehaviour, IShopOwner
{
	public UIListView StatesListView;

	public UIListView TasksListView;

	public UIListView ShopItemsListView;

	public UISprite AdditionalBackground;

	public UILabel ModeDescriptionLabel;

	public UILabel SkillPointsLabel;

	public UILabel AdventurePointsLabel;

	public UILabel EntitiesHeaderLabel;

	public UILabel AdditionalEntitiesHeaderLabel;

	public UILabel NoTasksLabel;

	public UITexture DynamicTexture;

	public UITexture[] RustTextures;

	public UICustomButton LeftButton;

	public UICustomButton RightButton;

	public UICustomButton UnlockButton;

	public GameObject PhonesResolutionMenuStateButtonPrefab;

	public float VisbileCurrentQuestTaskHeightDelta;

	public float ContinueStateNoTasksLabelYPosition;

#region Methods
#region Inherited
	private void Awake()
	{
		// Music volume
		AudioListener.volume = GlobalPlayerData.S.Settings.MuteSound ? 0.0f : GlobalPlayerData.S.Settings.MusicVolumePercent / 100.0f;

		// Background
		bool bPhonesResolution = false;
		bool bPhone = Useful.IsPhoneResolution(out bPhonesResolution);
		AdditionalBackground.Visible = bPhone;
		if (bPhone)
		{
			AdditionalBackground.width = UIRoot.Root.activeWidth;
			AdditionalBackground.height = UIRoot.Root.activeHeight;
			
			StatesListView.ItemPrefab = PhonesResolutionMenuStateButtonPrefab;
		}

		// Save defaults
		extractDefaultSettings(StatesListView, out yDefaultStatesListViewPosition, out yDefaultStatesScrollBarPosition, out defaultStatesScrollBarBackgroundHeight, out defaultStatesScrollBarThumbHeight, out defaultStatesListViewClippingRegionHeight);
		extractDefaultSettings(TasksListView, out yDefaultTasksListViewPosition, out yDefaultTasksScrollBarPosition, out defaultTasksScrollBarBackgroundHeight, out defaultTasksScrollBarThumbHeight, out defaultTasksListViewClippingRegionHeight);
		yDefaultNoTasksLabelPosition = NoTasksLabel.cachedTransform.localPosition.y;

		Instance = this;
		UICamera.onScreenResize += onScreenResize;
	}

	private void Start()
	{
		if (GoogleAnalyticsV4.instance != null)
			GoogleAnalyticsV4.instance.LogScreen("MENU");

		CurrentQuestTaskItem = UI.AddUIObject<UIMenuTaskItem>(TasksListView.CachedTransform.parent.gameObject, TasksListView.ItemPrefab);
		CurrentQuestTaskItem.Visible = false;
		UI.Reposition(CurrentQuestTaskItem, CurrentQuestTaskItemPosition.x, CurrentQuestTaskItemPosition.y, 0.0f, true);

		LeftButton.onClickAction = onLeftButtonClick;
		RightButton.onClickAction = onRightButtonClick;
		UnlockButton.onClickAction = onUnlockButtonClick;

		LeftButton.Text = Locale.Instance.Get("UI/GameMenu/NewGame");
		RightButton.Text = Locale.Instance.Get("UI/GameMenu/Continue");
		UnlockButton.Text = Locale.Instance.Get("UI/GameMenu/Unlock");
			
		Vector2 clipSoftness = StatesListView.Panel.clipSoftness;
		clipSoftness.y = 10.0f;
		StatesListView.Panel.clipSoftness = clipSoftness;
		TasksListView.Panel.clipSoftness = clipSoftness;
		UI.ModifyClippingRegionYOffset(StatesListView, 10.0f);
		UI.ModifyClippingRegionYOffset(TasksListView, 10.0f);
			
		statesList = new UIList<UIMenuStateButton, UIGameMenuStatesListConfigurator>(StatesListView);
		tasksList = new UIList<UIMenuTaskItem, UIGameMenuTaskItemsListConfigurator>(TasksListView);
		shopItemsList = new UIList<UIShopItem, ShopItemsListConfigurator>(ShopItemsListView);

		for (int i = 0; i < statesList.ControlsList.size; i++)
		{
			UICheckButton button = statesList.ControlsList.buffer[i];
			button.onCheckAction = onStateButtonCheck;
		}

		for (int i = 0; i < RustTextures.Length; i++)
		{
			UI.LoadDynamicTexture(RustTextures[i], "/HUD/rust");
		}

		defaultGameMode = GlobalPlayerData.S.AvailableGameModes.Contains(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.STORY;
		defaultMapID = GlobalPlayerData.S.AvailableGameModes.Contains(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentMapID : 0;

		CurrentState = States.DEFAULT;
	}

	private void Update()
	{
		SkillPointsLabel.text = Locale.Instance.Get("UI/SkillPoints") + " " + GlobalPlayerData.S.SkillPoints;
		if (!UIWindowsManager.IsAnimating && UIWindowsManager.TopWindow == null)
		{
		    if (FPSPlayer.ReportSaveVersionsMismatch)
			{
				UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/SaveVersionsMismatchMessage").Replace("\\n", "\n"),
										UIMessageBox.BackgroundTypes.SUICIDE);
				FPSPlayer.ReportSaveVersionsMismatch = false;
			}
			else if (FPSPlayer.ReportCorruptedGlobalSave)
			{
                UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/CorruptedGlobalSaveMessage").Replace("\\n", "\n"),
										UIMessageBox.BackgroundTypes.SUICIDE);
				FPSPlayer.ReportCorruptedGlobalSave = false;
			}
			else if (FPSPlayer.ReportCorruptedSave)
			{
				UI.ShowSimpleMessageBox(Locale.Instance.Get(FPSPlayer.ReportCorruptedSaveCheckpointRecovery ? "UI/CorruptedSaveRecoveredFromCheckpointMessage" : "UI/CorruptedSaveMessage").Replace("\\n", "\n"),
										UIMessageBox.BackgroundTypes.SUICIDE);
				FPSPlayer.ReportCorruptedSave = false;		
				FPSPlayer.ReportCorruptedSaveCheckpointRecovery = false;
			}
		}
	}

	private void LateUpdate()
	{
	}

	private void OnDestroy()
	{
		UICamera.onScreenResize -= onScreenResize;

		UITexturesManager.Unload(DynamicTexture);
		for (int i = 0; i < RustTextures.Length; i++)
		{
			UITexturesManager.Unload(RustTextures[i]);
		}

		Instance = null;
	}

	public bool PurchaseItem(ShopData shop, Item item, RecipeData recipe, BlueprintData blueprint = null, IAPContainer container = null, VirtualGood IAPProductData = null)
	{
#if UNITY_IOS || UNITY_ANDROID

		if (container != null && container.CurrencyType == IAPCurrency.REAL_MONEY)
		{
			Action purchaseCallback =
				delegate
				{
					IAPProductData.Buy(string.Empty);						

					// hack for skill points IAP containers!!!
					if (container.Type == IAPContainer.Types.POINTS)
					{
						Item skillPointsItem = ShopsManager.S.GetAnyShopItem(container.EntityID);
						if (skillPointsItem.Type == Item.Types.SPECIAL)
							synchronizePurchasedSkillPoints(container, skillPointsItem);
					}
				};			

			bool bShowTip = GlobalPlayerData.S.ShouldTipBeShown(GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION);
			if (bShowTip)						
				UI.ShowTip(GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION, Useful.GetVirtualGoodPriceAndCurrency(container, IAPProductData), purchaseCallback);
			else
				purchaseCallback();

			return true;
		}

#endif

		Debug.LogError("ERROR - unsupported operation!");
		return false;
	}

	private void synchronizePurchasedSkillPoints(IAPContainer container, Item item)
	{
#if UNITY_IOS || UNITY_ANDROID

		VirtualGood[] goods = GameLauncher.SoomlaStoreAssets.GetGoods();
		string goodValue = IAPIdentifiers.S.GetValue(container.ID);
		for (int i = 0; i < goods.Length; i++)
		{
            VirtualGood item_ = goods[i];
			int currentPurchasesCount = item_.GetBalance();
			
			if (currentPurchasesCount <= 0 || item_.ItemId != goodValue)
				continue;

			int prevoiuslySynchedPurchasesCount = 0;
			if (!GlobalPlayerData.S.SynchedIAPContainersMap.TryGetValue(container.ID, out prevoiuslySynchedPurchasesCount))
				prevoiuslySynchedPurchasesCount = 0;

			if (prevoiuslySynchedPurchasesCount < currentPurchasesCount)
			{
				for (int j = prevoiuslySynchedPurchasesCount; j < currentPurchasesCount; j++)
					GlobalPlayerData.S.SkillPoints += container.Amount;
			}
			else if (prevoiuslySynchedPurchasesCount > currentPurchasesCount)
			{
				for (int j = currentPurchasesCount; j < prevoiuslySynchedPurchasesCount; j++)
				{
					int decrementValue = Mathf.Min(GlobalPlayerData.S.SkillPoints, container.Amount);
					GlobalPlayerData.S.SkillPoints -= decrementValue;
				}
			}

			if (prevoiuslySynchedPurchasesCount != currentPurchasesCount)
			{
				GlobalPlayerData.S.RegisterGlobalIAPContainerPurchase(container.ID, currentPurchasesCount);
				GlobalPlayerData.S.SaveData();
			}
		}

#endif
	}
#endregion

	// LOGIC
	public static void AddToScene()
	{
		Instance = UI.AddUIObject<UIGameMenu>(UICamera.list[0].CachedGameObject, "UI/Global/UIGameMenu");
	}

	private void extractDefaultSettings(UIListView listView, out float yPos, out float sbYPos, out int sbBackgroundHeight, out int sbForegroundHeight, out float clippingHeight)
	{
		yPos = listView.CachedTransform.localPosition.y;
		sbYPos = listView.ScrollBar.cachedTransform.localPosition.y;
		sbBackgroundHeight = listView.ScrollBar.Background.height;
		sbForegroundHeight = listView.ScrollBar.Foreground.height;
		clippingHeight = listView.Panel.baseClipRegion.w;
	}

	private void fillStatesList()
	{
		if (CheckedStateButton != null && CheckedStateButton.IsChecked)
		{
			CheckedStateButton.onCheckAction = null;
			CheckedStateButton.IsChecked = false;
			CheckedStateButton.onCheckAction = onStateButtonCheck;
		}
		CheckedStateButton = null;

		statesList.ResetScrolling();
		statesList.IsLocked = true;
		statesList.Clear();

		switch (currentState)
		{
			case States.ADVENTURE:
			{
				foreach (var pair in MapsDescriptions.S.Descriptions)
				{
					if (pair.Value.Mode == GameModes.ADVENTURE)
						addStateListItem(States.ADVENTURE, !pair.Value.IsLocked(), pair.Key);
				}
				addStateListItem(States.BACK);
			}
			break;

			case States.DEFAULT:
			{
				bool showContinue = Useful.CanGameBeContinued(defaultGameMode, defaultMapID);
				if (showContinue)
					addStateListItem(States.CONTINUE, true, defaultMapID);

				addStateListItem(States.STORY);
				addStateListItem(States.SURVIVAL, GlobalPlayerData.S.AvailableGameModes.Contains(GameModes.SURVIVAL));
				addStateListItem(States.ADVENTURE, GlobalPlayerData.S.AvailableGameModes.Contains(GameModes.ADVENTURE));
				addStateListItem(States.STORE);
				addStateListItem(States.SETTINGS);
			}
			break;

			case States.PERSONA:
			{
				foreach (var pair in CharactersDescriptions.S.Descriptions)
				{
                    PersonasListConfigurator configurator = new PersonasListConfigurator();
                    configurator.UniqueID = pair;
                    configurator.Persona = pair.Value;

					bool isAllowed = pair.Value.CostInSkillPoints <= 0 || GlobalPlayerData.S.IsCharacterPurchased(pair.Key);

					addStateListItem(States.PERSONA, isAllowed, pair.Key);
				}
				addStateListItem(States.BACK);
			}
			break;

			case States.SETTINGS:
			{
				addStateListItem(States.SETTINGS);
				addStateListItem(States.BACK);
			}
			break;

			case States.STORE:
			{
				addStateListItem(States.STORE);
				addStateListItem(States.BACK);
			}
			break;

			case States.STORY:
			{
				addStateListItem(States.STORY, GameModes.STORY);
				addStateListItem(States.BACK);
			}
			break;

			case States.SURVIVAL:
			{
				addStateListItem(States.SURVIVAL, GameModes.SURVIVAL);
				addStateListItem(States.BACK);
			}
			break;			
		}

		statesList.IsLocked = false;
	}

	private void fillShopItemsList()
	{
		shopItemsList.ResetScrolling();
		shopItemsList.IsLocked = true;
		shopItemsList.Clear();

#if UNITY_IOS || UNITY_ANDROID

		VirtualGood[] goods = GameLauncher.SoomlaStoreAssets.GetGoods();
		bool bErrorHappened = false;

		goodsMap.Clear();
		for (int i = 0; i < goods.Length; i++)
		{
            VirtualGood item_ = goods[i];
            int containerID = IAPIdentifiers.S.FindIDByValue(item_.ItemId);
			IAPContainer container = IAPData.S[containerID];
			if (container != null)
			{
                PurchaseWithMarket purchase = item_.PurchaseType as PurchaseWithMarket;
                if (purchase == null || purchase.MarketItem == null)
                { 
                    Debug.LogError("Can't add IAP container " + container.Title + " - invalid SOOMLA data!!!");
                    bErrorHappened = true;                        
                }
                else
                {
                    try
                    {
                        StoreInfo.GetPurchasableItemWithProductId(purchase.MarketItem.ProductId);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("SOOMLA logic failure!");
                        Debug.LogException(e);
                        bErrorHappened = true;
                        continue;
                    }

                    goodsMap.Add(container, item_);
                }
			}
			else
			{
				Debug.LogError("Can't show IAP container " + item_.ItemId + " - container identifier is invalid!");
				bErrorHappened = true;
			}
		}

		foreach (var pair in IAPData.S.ContainersMap)
		{
			if (pair.Value.CurrencyType != IAPCurrency.REAL_MONEY)
				continue;

			VirtualGood productData = null;
			if (!goodsMap.TryGetValue(pair.Value, out productData))
			{
				Debug.LogError("Can't show IAP container " + IAPIdentifiers.S.GetValue(pair.Key) + " - virtual good is not registered!");
				bErrorHappened = true;
				continue;
			}

			addIAPContainer(pair.Value, productData);
		}

		if (bFirstIAPItemsEnumeration && bErrorHappened)
		{
			UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/IAP/FailureMessage"), UIMessageBox.BackgroundTypes.SUICIDE); 
		}

		bFirstIAPItemsEnumeration = false;
#endif

		shopItemsList.IsLocked = false;
	}

	private void addIAPContainer(IAPContainer container, VirtualGood productData)
	{
		ShopItemsListConfigurator configurator = new ShopItemsListConfigurator();
		configurator.Owner = this;
		configurator.UniqueID = container;
		configurator.CurrentIAPContainer = container;
		configurator.IAPProductData = productData;
		shopItemsList.Add(configurator);
	}

	private void fillTasksList()
	{
		tasksList.Visible = true;
		tasksList.ResetScrolling();
		tasksList.IsLocked = true;
		tasksList.Clear();

		for (int i = 0; i < tasksList.ControlsList.size; i++)
		{
			tasksList.ControlsList.buffer[i].Reset();
		}

		switch (currentState)
		{
			case States.ADVENTURE:
				fillAdventureTasksList();
				break;

			case States.PERSONA:
				fillPersonaTasksList();
				break;

			case States.STORY:
				fillStoryTasksList();
				break;

			case States.SURVIVAL:
				fillSurvivalTasksList();
				break;
		}

		bool isEmpty = (tasksList.ItemsCount == 0 && currentState != States.PERSONA);
		if (isEmpty)
			addEmptyTaskItem();
		NoTasksLabel.Visible = isEmpty;
		if (NoTasksLabel.Visible)
		{
			NoTasksLabel.text = Locale.Instance.Get("UI/GameMenu/NoEntities/" + (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE ? GameModes.ADVENTURE : GlobalPlayerData.S.CurrentGameMode));
			UI.RepositionY(NoTasksLabel, yDefaultNoTasksLabelPosition);
		}

		tasksList.IsLocked = false;
	}

	private void showContinueItem()
	{
		repositionTasksList(false);

		string mapTitle = Locale.Instance.Get(GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE ? "Adventures/" + MapIdentifiers.S.GetValue(defaultMapID) + "/Title" : "Maps/" + MapIdentifiers.S.GetValue(defaultMapID));
		EntitiesHeaderLabel.text = Locale.Instance.Get("UI/Menu/GameMode/" + GlobalPlayerData.S.CurrentGameMode) + ": [" + NGUIText.EncodeColor(Color.green) + "]" + mapTitle + "[-]";
	
		AdventurePointsLabel.text = string.Format(Locale.Instance.Get("UI/GameMenu/CurrentDay"), GameClient.player.PlayerData.Day.ToString());

		QuestTaskData currentQuest = getCurrentQuest();
		CurrentQuestTaskItem.Visible = (currentQuest != null);
		if (currentQuest != null)
		{
			CurrentQuestTaskItem.CurrentQuestTask = currentQuest;		
		}
		else
		{
			CurrentQuestTaskItem.ShowFakeEmptyElement();
			if (GlobalPlayerData.S.IsSurvivalMode())
				NoTasksLabel.text = Locale.Instance.Get("UI/Map/Header") + " " + Locale.Instance.Get("Maps/" + MapIdentifiers.S.GetValue(currentMapDescriptor.ID));
			else
				NoTasksLabel.text = Locale.Instance.Get("UI/GameMenu/NoCurrentTask");

			UI.RepositionY(NoTasksLabel, ContinueStateNoTasksLabelYPosition);
			NoTasksLabel.Visible = true;
		}
	}

	private void fillStoryTasksList()
	{
		bool bLocked = currentMapDescriptor.IsLocked();

		tempQuestTasksList.Clear();

		QuestTaskData currentQuest = !bLocked ? getCurrentQuest() : null;
		if (bLocked)
		{
			EntitiesHeaderLabel.text = Locale.Instance.Get("UI/GameMenu/AdventureUnlockRequirements");
			AdditionalEntitiesHeaderLabel.text = string.Empty;
			AdventurePointsLabel.text = string.Empty;
		}
		else
		{		
			EntitiesHeaderLabel.text = Locale.Instance.Get(currentQuest != null ? "UI/Menu/CurrentQuest" : "UI/GameMenu/EntitiesHeader/" + GlobalPlayerData.S.CurrentGameMode);
			AdditionalEntitiesHeaderLabel.text = currentQuest != null ? Locale.Instance.Get("UI/GameMenu/EntitiesHeader/" + GameModes.STORY) : string.Empty;
			AdventurePointsLabel.text = string.Format(Locale.Instance.Get("UI/GameMenu/CurrentDay"), GameClient.player.PlayerData.Day.ToString());
		}
		repositionTasksList(currentQuest != null);

		CurrentQuestTaskItem.Visible = (currentQuest != null);
		if (currentQuest != null)
		{
			CurrentQuestTaskItem.CurrentQuestTask = currentQuest;		
		}

		if (bLocked)
		{
			fillMapRequirementsList();
		}
		else
		{
			foreach (int taskID in GameClient.player.PlayerData.CompletedQuestTaskIDs)
			{				
				QuestTaskDescriptor desc = QuestTasksSettings.S.GetQuestDescriptor(taskID);
				if (!desc.IsPrimaryQuest || desc.IsSkipped)
					continue;

				QuestTaskData questTask = desc.GenerateTask(GameClient.player, registerMode: true);
				questTask.State = BaseTaskData.States.COMPLETED;
				if (questTask.Type != TaskTypes.REACH_ZONE && questTask.Type != TaskTypes.LEARN_RECIPE)
				    questTask.CurrentAmount = questTask.TargetObjectsCount;
				tempQuestTasksList.Add(questTask);
			}

			for (int i = tempQuestTasksList.size - 1; i >= 0; --i)
			{
				addTaskItem(tempQuestTasksList.buffer[i]);
			}
		}

		LeftButton.Visible = !bLocked;
		RightButton.Visible = !bLocked;
		UnlockButton.Visible = (bLocked && currentMapDescriptor.CostInSkillPoints > 0);

		if (RightButton.Visible)
		{
			bool isEnabled = Useful.CanGameBeContinued(currentMapDescriptor.Mode, currentMapDescriptor.ID);
			RightButton.IsDisabled = !isEnabled;
		}

		configureUnlockedButton(currentMapDescriptor.CostInSkillPoints);
	}

	private void fillAdventureTasksList()
	{
		bool bLocked = currentMapDescriptor.IsLocked();
		bool bIgnoreUnlockConsequences = !bLocked;

		tempQuestTasksList.Clear();

		QuestTaskData currentQuest = bIgnoreUnlockConsequences ? getCurrentQuest() : null;
		if (bLocked)
		{
			EntitiesHeaderLabel.text = Locale.Instance.Get("UI/GameMenu/AdventureUnlockRequirements");
		}
		else
		{		
			EntitiesHeaderLabel.text = Locale.Instance.Get(currentQuest != null ? "UI/Menu/CurrentQuest" : "UI/GameMenu/EntitiesHeader/" + GlobalPlayerData.S.CurrentGameMode);
		}
		AdditionalEntitiesHeaderLabel.text = currentQuest != null ? Locale.Instance.Get("UI/GameMenu/EntitiesHeader/" + GameModes.STORY) : string.Empty;
		repositionTasksList(currentQuest != null);

		CurrentQuestTaskItem.Visible = (currentQuest != null);
		if (currentQuest != null)
		{
			CurrentQuestTaskItem.CurrentQuestTask = currentQuest;		
		}

		if (bIgnoreUnlockConsequences)
		{
			foreach (int taskID in GameClient.player.PlayerData.CompletedQuestTaskIDs)
			{				
				QuestTaskDescriptor desc = QuestTasksSettings.S.GetQuestDescriptor(taskID);
				if (!desc.IsPrimaryQuest)
					continue;

				QuestTaskData questTask = desc.GenerateTask(GameClient.player, registerMode: true);
				questTask.State = BaseTaskData.States.COMPLETED;
				if (questTask.Type != TaskTypes.REACH_ZONE && questTask.Type != TaskTypes.LEARN_RECIPE)
			    	questTask.CurrentAmount = questTask.TargetObjectsCount;
				tempQuestTasksList.Add(questTask);
			}

			for (int i = tempQuestTasksList.size - 1; i >= 0; --i)
			{
				addTaskItem(tempQuestTasksList.buffer[i]);
			}
		}
		else if (bLocked)
		{
			fillMapRequirementsList();
		}

		LeftButton.Visible = !bLocked;
		RightButton.Visible = !bLocked;
		UnlockButton.Visible = (bLocked && currentMapDescriptor.CostInSkillPoints > 0 && !GlobalPlayerData.S.IsMapPurchased(currentMapDescriptor.ID));

		AdventurePointsLabel.text = string.Format(Locale.Instance.Get("UI/GameMenu/AdventurePoints"), GlobalPlayerData.S.AdventurePoints.ToString());

		if (RightButton.Visible)
		{
			bool isEnabled = Useful.CanGameBeContinued(currentMapDescriptor.Mode, currentMapDescriptor.ID);
			RightButton.IsDisabled = !isEnabled;
		}

		configureUnlockedButton(currentMapDescriptor.CostInSkillPoints);
	}

	private void fillMapRequirementsList()
	{
		if (currentMapDescriptor.Mode == GameModes.ADVENTURE || GlobalPlayerData.S.IsSurvivalMode(currentMapDescriptor.Mode))
		{
			AdventureRequirement unlockRequirement = new AdventureRequirement();
			int dayRequirement = currentMapDescriptor.Mode == GameModes.ADVENTURE ? GameSettings.S.AdventureModeUnlockDay : GameSettings.S.SurvivalModeUnlockDay;
			unlockRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/StoryModeDaysRequirement"), dayRequirement.ToString());
			unlockRequirement.IsMet = GlobalPlayerData.S.AvailableGameModes.Contains(currentMapDescriptor.Mode == GameModes.ADVENTURE ? currentMapDescriptor.Mode : GameModes.SURVIVAL);
			addTaskItem(unlockRequirement);
		}

		if (currentMapDescriptor.CostInSkillPoints > 0)
		{
			AdventureRequirement skillPointsRequirement = new AdventureRequirement();
			skillPointsRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/SkillPointsUnlockRequirement"), currentMapDescriptor.CostInSkillPoints.ToString());
			skillPointsRequirement.IsMet = GlobalPlayerData.S.IsMapPurchased(currentMapDescriptor.ID);
			addTaskItem(skillPointsRequirement);
		}

		if (currentMapDescriptor.Mode == GameModes.ADVENTURE)
		{
			if (currentMapDescriptor.MinStory1ModeSurvivedDays > 0)
			{
				AdventureRequirement survivedDaysRequirement = new AdventureRequirement();
				survivedDaysRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/StoryModeDaysRequirement"), currentMapDescriptor.MinStory1ModeSurvivedDays.ToString());
				survivedDaysRequirement.IsMet = GlobalPlayerData.S.MaxSurvivedDaysInStory1Mode >= currentMapDescriptor.MinStory1ModeSurvivedDays;
				addTaskItem(survivedDaysRequirement);
			}

			if (currentMapDescriptor.MinSurvival1ModeSurvivedDays > 0)
			{
				AdventureRequirement survivedDaysRequirement2 = new AdventureRequirement();
				survivedDaysRequirement2.Title = string.Format(Locale.Instance.Get("UI/GameMenu/SurvivalModeDaysRequirement"), currentMapDescriptor.MinSurvival1ModeSurvivedDays.ToString());
				survivedDaysRequirement2.IsMet = GlobalPlayerData.S.MaxSurvivedDaysInSurvival1Mode >= currentMapDescriptor.MinSurvival1ModeSurvivedDays;
				addTaskItem(survivedDaysRequirement2);
			}

			if (currentMapDescriptor.MinStory2ModeSurvivedDays > 0)
			{
				AdventureRequirement survivedDaysRequirement = new AdventureRequirement();
				survivedDaysRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/StoryModeDaysRequirement"), currentMapDescriptor.MinStory2ModeSurvivedDays.ToString());
				survivedDaysRequirement.IsMet = GlobalPlayerData.S.MaxSurvivedDaysInStory2Mode >= currentMapDescriptor.MinStory2ModeSurvivedDays;
				addTaskItem(survivedDaysRequirement);
			}

			if (currentMapDescriptor.MinSurvival2ModeSurvivedDays > 0)
			{
				AdventureRequirement survivedDaysRequirement2 = new AdventureRequirement();
				survivedDaysRequirement2.Title = string.Format(Locale.Instance.Get("UI/GameMenu/SurvivalModeDaysRequirement"), currentMapDescriptor.MinSurvival2ModeSurvivedDays.ToString());
				survivedDaysRequirement2.IsMet = GlobalPlayerData.S.MaxSurvivedDaysInSurvival2Mode >= currentMapDescriptor.MinSurvival2ModeSurvivedDays;
				addTaskItem(survivedDaysRequirement2);
			}

			if (currentMapDescriptor.RequiredAdventurePoints > 0)
			{
				AdventureRequirement adventurePointsRequirement = new AdventureRequirement();
				adventurePointsRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/AdventurePointsRequirement"), currentMapDescriptor.RequiredAdventurePoints.ToString());
				adventurePointsRequirement.IsMet = GlobalPlayerData.S.AdventurePoints >= currentMapDescriptor.RequiredAdventurePoints;
				addTaskItem(adventurePointsRequirement);
			}

			for (int i = 0; i < currentMapDescriptor.RequiredAdventuresList.Count; i++)
			{				
				int requiredAdventureID = currentMapDescriptor.RequiredAdventuresList[i];
				
				string requiredAdventureTitle = Locale.Instance.Get("Adventures/" + MapIdentifiers.S.GetValue(requiredAdventureID) + "/Title");
				
				AdventureRequirement completeAdventureRequirement = new AdventureRequirement();
				completeAdventureRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/CompleteAdventureRequirement"), requiredAdventureTitle);
				completeAdventureRequirement.IsMet = GlobalPlayerData.S.CompletedAdventureIDs.Contains(requiredAdventureID);

				addTaskItem(completeAdventureRequirement);
			}

			for (int i = 0; i < currentMapDescriptor.RequiredStoryModeQuestsList.Count; i++)
			{
				int requiredQuestID = currentMapDescriptor.RequiredStoryModeQuestsList[i];
				string title = Locale.Instance.Get("QuestTasks/" + QuestTaskIdentifiers.S.GetValue(requiredQuestID));
				string requiredQuestTitle = "?";
				int titleEndIndex = title.IndexOf("{TitleEnd}");
				if (titleEndIndex != -1)
				{
					requiredQuestTitle = title.Substring(0, titleEndIndex);
				}

				AdventureRequirement completeStoryQuestRequirement = new AdventureRequirement();
				completeStoryQuestRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/CompleteStoryQuestRequirement"), requiredQuestTitle);
				completeStoryQuestRequirement.IsMet = GlobalPlayerData.S.WasStoryQuestEverCompleted(requiredQuestID);

				addTaskItem(completeStoryQuestRequirement);
			}
		}
	}

	private void fillPersonaRequirementsList()
	{
		if (currentCharacterDescriptor.CostInSkillPoints > 0)
		{
			AdventureRequirement skillPointsRequirement = new AdventureRequirement();
			skillPointsRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/SkillPointsUnlockRequirement"), currentCharacterDescriptor.CostInSkillPoints.ToString());
			skillPointsRequirement.IsMet = GlobalPlayerData.S.IsCharacterPurchased(currentCharacterDescriptor.ID);
			addTaskItem(skillPointsRequirement);
		}
	}

	private void fillSurvivalTasksList()
	{
		bool bLocked = currentMapDescriptor.IsLocked();

		repositionTasksList(false);

		tempTasksList.Clear();

		if (bLocked)
		{
			EntitiesHeaderLabel.text = Locale.Instance.Get("UI/GameMenu/AdventureUnlockRequirements");
		}
		else
		{		
			EntitiesHeaderLabel.text = Locale.Instance.Get("UI/GameMenu/EntitiesHeader/" + GlobalPlayerData.S.CurrentGameMode);
			AdventurePointsLabel.text = string.Format(Locale.Instance.Get("UI/GameMenu/CurrentDay"), GameClient.player.PlayerData.Day.ToString());
		}

		if (bLocked)
		{
			fillMapRequirementsList();
		}
		else
		{
			foreach (int taskID in GlobalPlayerData.S.CompletedGlobalTaskIDs)
			{
				GlobalTaskDescriptor desc = GlobalTasksSettings.S.GetDescriptor(taskID);
				if (desc != null && desc.SupportedGameModesList.Contains(GlobalPlayerData.S.CurrentGameMode))
				{
					GlobalTaskData globalTask = desc.GenerateTask(GameClient.player, false);
					globalTask.State = BaseTaskData.States.COMPLETED;
					tempTasksList.Add(globalTask);
				}
			}

			tempTasksList.Sort(GlobalTasksWindow.GlobalTasksComparator);
			for (int i = 0; i < tempTasksList.size; i++)
			{
				addTaskItem(tempTasksList.buffer[i]);
			}
		}

		LeftButton.Visible = !bLocked;
		RightButton.Visible = !bLocked;
		UnlockButton.Visible = (bLocked && currentMapDescriptor.CostInSkillPoints > 0 && !GlobalPlayerData.S.IsMapPurchased(currentMapDescriptor.ID));

		if (RightButton.Visible)
		{
			bool isEnabled = Useful.CanGameBeContinued(currentMapDescriptor.Mode, currentMapDescriptor.ID);
			RightButton.IsDisabled = !isEnabled;
		}

		configureUnlockedButton(currentMapDescriptor.CostInSkillPoints);
	}

	private void fillPersonaTasksList()
	{
		bool bLocked = (currentCharacterDescriptor.CostInSkillPoints > 0 && !GlobalPlayerData.S.IsCharacterPurchased(currentCharacterDescriptor.ID));

		if (bLocked)
		{
			repositionTasksList(false);
			EntitiesHeaderLabel.text = Locale.Instance.Get("UI/GameMenu/AdventureUnlockRequirements");
			fillPersonaRequirementsList();
		}

		UnlockButton.Visible = bLocked;
		configureUnlockedButton(currentCharacterDescriptor.CostInSkillPoints);
	}

	private QuestTaskData getCurrentQuest()
	{
		QuestTaskData result = null;

		foreach (var quest in GameClient.player.tasksManager.QuestTasks)
		{
			if (!quest.IsPrimaryQuest)
				continue;

			if (quest.State == BaseTaskData.States.ACTIVE || (quest.State == BaseTaskData.States.COMPLETED && !quest.IsDelivered))
			{
				result = quest;
				break;
			}
		}

		return result;
	}

	private void repositionTasksList(bool bAllowHeader)
	{
		float panelPos = bAllowHeader ? yDefaultTasksListViewPosition - VisbileCurrentQuestTaskHeightDelta : yDefaultTasksListViewPosition;
		float scrollBarPos = bAllowHeader ? yDefaultTasksScrollBarPosition - VisbileCurrentQuestTaskHeightDelta : yDefaultTasksScrollBarPosition;

		// Scroll bar background
		int heightDelta = bAllowHeader ? Mathf.RoundToInt(VisbileCurrentQuestTaskHeightDelta) : 0;
		TasksListView.ScrollBar.Background.height = defaultTasksScrollBarBackgroundHeight - heightDelta;
		TasksListView.ScrollBar.Foreground.height = defaultTasksScrollBarThumbHeight - heightDelta;

		// Clipping region
		Vector4 clipRegion = TasksListView.Panel.baseClipRegion;
		clipRegion.w = bAllowHeader ? defaultTasksListViewClippingRegionHeight - VisbileCurrentQuestTaskHeightDelta : defaultTasksListViewClippingRegionHeight;
		clipRegion.y = -(clipRegion.w * 0.5f) + 10.0f;
		TasksListView.Panel.baseClipRegion = clipRegion;

		tasksList.Reinitialize(false);

		Useful.RepositionY(TasksListView.CachedTransform, panelPos);
		Useful.RepositionY(TasksListView.ScrollBar.cachedTransform, scrollBarPos);
	}

	private void configureUnlockedButton(int costInSkillPoints)
	{
		if (UnlockButton.Visible)
		{
			UnlockButton.Phase = (costInSkillPoints <= GlobalPlayerData.S.SkillPoints) ? (int)UnlockButtonPhases.DEFAULT : (int)UnlockButtonPhases.NOT_ENOUGH_SKILL_POINTS;
			UnlockButton.OverlayText = costInSkillPoints.ToString();
		}
	}

	private void addStateListItem(States state, GameModes gameMode)
	{
		MapDescription modeDescriptor = MapsDescriptions.S.GetFirstMapByMode(gameMode);
		bool isAllowed = !modeDescriptor.IsLocked();		
		addStateListItem(state, isAllowed, modeDescriptor.ID);
	}
	 
	private void addStateListItem(States state, bool bAllowed = true, int linkedID = -1)
	{
		UIGameMenuStatesListConfigurator configurator = new UIGameMenuStatesListConfigurator();
		switch (state)
		{
			case States.ADVENTURE:
			{
				configurator.Title = Locale.Instance.Get(linkedID == -1 ? "UI/MenuStates/Adventure" : "Adventures/" + MapIdentifiers.S.GetValue(linkedID) + "/Title");
			}
			break;

			case States.BACK:
			{
				configurator.Title = Locale.Instance.Get("UI/GameMenu/Back");
			}
			break;

			case States.CONTINUE:
			{
				configurator.Title = Locale.Instance.Get("UI/MenuStates/Continue");
			}
			break;

			case States.HELP:
			{
				configurator.Title = Locale.Instance.Get("UI/MenuStates/Help");
			}
			break;

			case States.PERSONA:
			{
				configurator.Title = Locale.Instance.Get(linkedID == -1 ? "UI/MenuStates/Persona" : "Characters/" + CharactersIdentifiers.S.GetValue(linkedID));
			}
			break;

			case States.SETTINGS:
			{
				configurator.Title = Locale.Instance.Get("UI/MenuStates/Settings");
			}
			break;

			case States.STORE:
			{
				configurator.Title = Locale.Instance.Get("UI/MenuStates/Store");
			}
			break;

			case States.STORY:
			{
				configurator.Title = Locale.Instance.Get(linkedID == -1 ? "UI/MenuStates/Story" : "Maps/" + MapIdentifiers.S.GetValue(linkedID));
			}
			break;

			case States.SURVIVAL:
			{
				configurator.Title = Locale.Instance.Get(linkedID == -1 ? "UI/MenuStates/Survival" : "Maps/" + MapIdentifiers.S.GetValue(linkedID));
			}
			break;
		}

		configurator.IsAllowed = bAllowed;
		configurator.State = state;
		configurator.LinkedID = linkedID;
		configurator.UniqueID = configurator.Title;

		statesList.Add(configurator);
	}

	private void addEmptyTaskItem()
	{
		UIGameMenuTaskItemsListConfigurator configurator = new UIGameMenuTaskItemsListConfigurator();
		configurator.UniqueID = configurator;
		tasksList.Add(configurator);
	}

	private void addTaskItem(QuestTaskData questTask)
	{
		UIGameMenuTaskItemsListConfigurator configurator = new UIGameMenuTaskItemsListConfigurator();
		configurator.UniqueID = questTask;
		configurator.CurrentQuestTask = questTask;
		tasksList.Add(configurator);
	}

	private void addTaskItem(GlobalTaskData globalTask)
	{
		UIGameMenuTaskItemsListConfigurator configurator = new UIGameMenuTaskItemsListConfigurator();
		configurator.UniqueID = globalTask;
		configurator.CurrentGlobalTask = globalTask;
		tasksList.Add(configurator);
	}

	private void addTaskItem(MapDescription adventure)
	{
		UIGameMenuTaskItemsListConfigurator configurator = new UIGameMenuTaskItemsListConfigurator();
		configurator.UniqueID = adventure;
		configurator.CurrentAdventure = adventure;
		tasksList.Add(configurator);
	}

	private void addTaskItem(AdventureRequirement adventureRequirement)
	{
		UIGameMenuTaskItemsListConfigurator configurator = new UIGameMenuTaskItemsListConfigurator();
		configurator.UniqueID = adventureRequirement;
		configurator.CurrentAdventureRequirement = adventureRequirement;
		tasksList.Add(configurator);
	}
#endregion
#region Callbacks
	private void onStateButtonCheck(UICheckButton button)
	{
		if (button.IsChecked)
		{
			if (CheckedStateButton != null && CheckedStateButton != button)
			{
				CheckedStateButton.onCheckAction = null;
				CheckedStateButton.IsChecked = false;
				CheckedStateButton.onCheckAction = onStateButtonCheck;
			}

			CheckedStateButton = (UIMenuStateButton)button;
			
			if (CheckedStateButton.State == States.BACK)
			{
				if (currentState == States.SETTINGS)
				{
					GlobalPlayerData.S.SaveData();
				}

				returnToPreviousState();
			}
			else
			{
				CurrentState = CheckedStateButton.State;
				currentStateID = CheckedStateButton.LinkedID;

				switch (currentState)
				{
					case States.DEFAULT:
					case States.PERSONA:
					case States.STORE:
					case States.SETTINGS:
					case States.HELP:
						showStateDescription();
						break;
				}

				if (currentStateID >= 0)
				{
					switch (currentState)
					{
						case States.STORY:
						case States.SURVIVAL:
						case States.ADVENTURE:
							{
								currentMapDescriptor = MapsDescriptions.S.GetMapByID(currentStateID);
								GlobalPlayerData.S.CurrentGameMode = currentMapDescriptor.Mode;
								GlobalPlayerData.S.CurrentMapID = currentMapDescriptor.ID;
								GlobalPlayerData.S.SaveData();
								GameClient.S.CompleteReset(fillTasksList);
								showModeDescription();
							}
							break;

						case States.CONTINUE:
							{
								currentMapDescriptor = MapsDescriptions.S.GetMapByID(currentStateID);
								if (GlobalPlayerData.S.CurrentGameMode != currentMapDescriptor.Mode)
								{
									GlobalPlayerData.S.CurrentGameMode = currentMapDescriptor.Mode;
									GlobalPlayerData.S.CurrentMapID = currentMapDescriptor.ID;
									GlobalPlayerData.S.SaveData();
									GameClient.S.CompleteReset(showContinueItem);
								}
								else
								{
									showContinueItem();
								}

								showModeDescription();
							}
							break;

						case States.PERSONA:
							{
								currentCharacterDescriptor = CharactersDescriptions.S.GetCharByID(currentStateID);
								fillTasksList();
							}
							break;
					}
				}
			}
		}
		else if (!button.IsChecked && CheckedStateButton == button)
		{
			returnToPreviousState();
		}
	}

	private void returnToPreviousState()
	{
		CheckedStateButton = null;
		CurrentState = States.DEFAULT;
	}

	private void showModeDescription()
	{
		ModeDescriptionLabel.text = Locale.Instance.Get("UI/GameModes/Descriptions/" + GlobalPlayerData.S.CurrentGameMode).Replace("\\n", "\n");


		string textureName = string.Empty;
		switch (GlobalPlayerData.S.CurrentGameMode)
		{
			case GameModes.ADVENTURE: textureName = "golden_skull"; break;
			case GameModes.STORY: textureName = "white_skull"; break;
			case GameModes.STORY2: textureName = "white_skull"; break;
			case GameModes.SURVIVAL: textureName = "red_skull"; break;
			case GameModes.SURVIVAL2: textureName = "red_skull"; break;
		}
		UI.LoadDynamicTexture(DynamicTexture, "/HUD/" + textureName);
		DynamicTexture.Visible = true;
	}
	
	private void showStateDescription()
	{
		ModeDescriptionLabel.text = Locale.Instance.Get("UI/GameMenu/StatesDescriptions/" + currentState).Replace("\\n", "\n");

		string textureName = string.Empty;
		switch (currentState)
		{
			case States.DEFAULT: textureName = "menu_default"; break;
			case States.HELP: textureName = "menu_help"; break;
			case States.SETTINGS: textureName = "menu_settings"; break;
			case States.STORE: textureName = "menu_shop"; break;
		}
		UI.LoadDynamicTexture(DynamicTexture, "/HUD/" + textureName);

		DynamicTexture.Visible = textureName.Length > 0;
	}

	private void onLeftButtonClick(UICustomButton button)
	{
		string newGameMessage = string.Empty;
		if (Useful.CanGameBeContinued(currentMapDescriptor.Mode, currentMapDescriptor.ID))
			newGameMessage = Locale.Instance.Get("UI/Messages/NewGameStartConfirmation");
		
		if (newGameMessage.Length == 0)
		{
			selectPersona();
		}
		else
		{
			UIMessageBoxSettings settings = new UIMessageBoxSettings();
			settings.Mode = UIMessageBox.Modes.YES_NO;
			settings.Message = newGameMessage;
			settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
			settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
			settings.OnRightButtonClick = 
				delegate
				{
					selectPersona();
				};
			UIMessageBox.Show(settings);
		}
	}

	private void selectPersona()
	{
		processNewGameStart(0);
	}

	private void processNewGameStart(int characterID)
	{
		string eventType = currentMapDescriptor.Mode == GameModes.ADVENTURE ? "Adventure start" : "New game start";
		string eventData = currentMapDescriptor.Mode == GameModes.ADVENTURE ? MapIdentifiers.S.GetValue(currentMapDescriptor.ID) : currentMapDescriptor.Mode.ToString();
		AppsFlyer.TrackEvent(eventType, eventData);
		AppMetrica.TempMap.Clear();
		AppMetrica.TempMap.Add("ID", eventData);
		AppMetrica.Instance.ReportEvent(eventType, AppMetrica.TempMap);

		if (GoogleAnalyticsV4.instance != null)
		{
			GoogleAnalyticsV4.instance.LogEvent(eventType, eventData);
		}

		UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent(eventType, "ID", eventData);
		
		UIFade.AddToScene();

		LoadingScreenController.ResetSavedIndicatorDegrees = true;

		LoadingScreenController.AddToScene();
		LoadingScreenController.Instance.PanelDepth = 205;

		Useful.RemoveGameSave(currentMapDescriptor.Mode, currentMapDescriptor.ID);

		GlobalPlayerData.S.GetModeData(currentMapDescriptor.Mode).CurrentCharacterID = characterID;
        GlobalPlayerData.S.CurrentMapID = currentMapDescriptor.ID;
		if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
		{
			loadedSceneName = currentMapDescriptor.SceneName;
		}
		else
		{
			loadedSceneName = Useful.GetSceneNameToLoad();

			switch (GlobalPlayerData.S.CurrentGameMode)
			{
				case GameModes.STORY:
				{
					GlobalPlayerData.S.Story1ModeCheckpointActiveTaskID = -1;
					GlobalPlayerData.S.Story1ModeCurrentDeathsCount = 0;
				}
				break;
				
				case GameModes.STORY2:
				{
					GlobalPlayerData.S.Story2ModeCheckpointActiveTaskID = -1;
					GlobalPlayerData.S.Story2ModeCurrentDeathsCount = 0;
				}
				break;
			}
		}
		GlobalPlayerData.S.SaveData();

		MiniMapWindow.ResetFOWTextures();
		PickupObject.ResetAggregationData();
		ConstructionPlaceholderTrigger.LastPlacedPlaceholder = null;
		GlobalPlayerData.S.ResetPurchasedForSkillPointsIAPContainers(GlobalPlayerData.S.CurrentGameMode);

		Application.LoadLevelAsync(loadedSceneName);
	}

	private void onRightButtonClick(UICustomButton button)
	{
		UIFade.AddToScene();

		LoadingScreenController.ResetSavedIndicatorDegrees = true;
		LoadingScreenController.AddToScene();
		LoadingScreenController.Instance.PanelDepth = 205;

		GlobalPlayerData.S.CurrentMapID = currentMapDescriptor.ID;

		loadedSceneName = GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE ? currentMapDescriptor.SceneName : Useful.GetSceneNameToLoad();

		MiniMapWindow.ResetFOWTextures();
		PickupObject.ResetAggregationData();
		ConstructionPlaceholderTrigger.LastPlacedPlaceholder = null;

		Application.LoadLevelAsync(loadedSceneName);
	}

	private void onUnlockButtonClick(UICustomButton button)
	{		
		int cost = currentState == States.PERSONA ? currentCharacterDescriptor.CostInSkillPoints : currentMapDescriptor.CostInSkillPoints;
		if (GlobalPlayerData.S.SkillPoints < cost)
		{
			UIMessageBox.Show(new UIMessageBoxSettings() { Mode = UIMessageBox.Modes.OK,
														   Message = Locale.Instance.Get("UI/Purgatory/NotEnoughSkillPoints"),
														   LeftButtonText = Locale.Instance.Get("UI/Global/Ok") });
			return;
		}

		GlobalPlayerData.S.SkillPoints -= cost;
		GlobalPlayerData.S.TotalSkillPointsSpent += cost;

		bool bLocked = true;

		if (currentState == States.PERSONA)
		{
			GlobalPlayerData.S.RegisterPurchasedCharacter(currentCharacterDescriptor.ID);
		}
		else
		{
			GlobalPlayerData.S.RegisterPurchasedMap(currentMapDescriptor.ID);

			if (currentMapDescriptor.Mode != GameModes.ADVENTURE) 
			{
				if (!GlobalPlayerData.S.AvailableGameModes.Contains(currentMapDescriptor.Mode))
					GlobalPlayerData.S.AvailableGameModes.Add(currentMapDescriptor.Mode);
			}

			if (currentMapDescriptor.IsLocked())
			{
				bLocked = false;
			}
		}

		GlobalPlayerData.S.SaveData();

		if (bLocked)
		{
			int id = currentState == States.PERSONA ? currentCharacterDescriptor.ID : currentMapDescriptor.ID;
			for (int i = 0; i < statesList.ItemsCount; i++)
			{
				UIGameMenuStatesListConfigurator configurator = statesList[i];
				if (configurator.State == currentState && configurator.LinkedID == id)
				{
					configurator.IsAllowed = true;
					statesList.UpdateItem(configurator);
					break;
				}
			}
		}

		fillTasksList();
	}

	private void onScreenResize()
	{
		UI.ForceUpdateBoxColliders(CachedGameObject);
	}
#endregion

#region Properties
	public static UIGameMenu Instance { get; private set; }

	public States CurrentState
	{
		get { return currentState; }
		set
		{
			if (currentState != value)
			{
				States prevState = currentState;

				currentState = value;

				bool isMapSelectState = false;
				switch (currentState)
				{
					case States.DEFAULT:
					case States.STORY:
					case States.SURVIVAL:
					case States.ADVENTURE:
					case States.PERSONA:
					case States.STORE:
					case States.SETTINGS:
						isMapSelectState = true;
						break;
				}

				if (isMapSelectState)
				{
					fillStatesList();
				}
						
				ModeDescriptionLabel.text = string.Empty;
				EntitiesHeaderLabel.text = string.Empty;
				AdditionalEntitiesHeaderLabel.text = string.Empty;
				AdventurePointsLabel.text = string.Empty;

				CurrentQuestTaskItem.Visible = false;
				NoTasksLabel.Visible = false;

				tasksList.Visible = false;
				shopItemsList.Visible = (currentState == States.STORE);
				if (shopItemsList.Visible)
				{
					fillShopItemsList();
				}

				DynamicTexture.Visible = false;

				LeftButton.Visible = false;
				RightButton.Visible = currentState == States.CONTINUE;
				UnlockButton.Visible = false;

				if (currentState == States.CONTINUE)
					RightButton.IsDisabled = false;				

				if (isMapSelectState)
				{
					UIGameMenuStatesListConfigurator defaultModeConfigurator = statesList[0];
					if (defaultModeConfigurator != null && defaultModeConfigurator.CachedControl != null)
					{
						if (currentState != States.DEFAULT || defaultModeConfigurator.State == States.CONTINUE)
							defaultModeConfigurator.CachedControl.IsChecked = true;
					}
				}

				if (currentState == States.DEFAULT)
					showStateDescription();

				bool bRestartNeeded = false;
				if (currentState == States.SETTINGS)
				{
					menuSettingsWindowInstance = UIWindowsManager.OpenWindow<MenuSettingsWindow>(UIWindow.AnimationTypes.NONE);
				}
				else if (menuSettingsWindowInstance != null)
				{
					bRestartNeeded = menuSettingsWindowInstance.IsRestartNeeded();
					UIWindowsManager.CloseWindow(menuSettingsWindowInstance, UIWindow.AnimationTypes.NONE);
				}

				if (currentState == States.HELP)
				{
					if (bRestartNeeded)
					{
						UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Settings/RestartNeededMessage"), UIMessageBox.BackgroundTypes.DEFAULT, delegate { UIWindowsManager.OpenWindow<HelpWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE); });
					}
					else
					{
						UIWindowsManager.OpenWindow<HelpWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
					}

					HelpWindow.OnClosed =
						delegate
						{
							returnToPreviousState();
						};
				}
				else
				{
					if (bRestartNeeded)
						UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Settings/RestartNeededMessage"), UIMessageBox.BackgroundTypes.DEFAULT);
				}
			}
		}
	}

	public int CurrentStateID { get { return currentStateID; } }
#endregion

#region Data
    public Vector2 CurrentQuestTaskItemPosition = Vector2.zero;

	private int currentStateID = -1;
	private int defaultMapID = -1;

	private string loadedSceneName = string.Empty;
	
	private UIMenuTaskItem CurrentQuestTaskItem;
	private States currentState;

	private BetterList<GlobalTaskData> tempTasksList = new BetterList<GlobalTaskData>();
	private BetterList<QuestTaskData> tempQuestTasksList = new BetterList<QuestTaskData>();

	private MapDescription currentMapDescriptor;
	private CharacterDescription currentCharacterDescriptor;
	private MenuSettingsWindow menuSettingsWindowInstance;

	private GameModes defaultGameMode;

	private float yDefaultStatesListViewPosition;
	private float yDefaultStatesScrollBarPosition;
	private float yDefaultTasksListViewPosition;
	private float yDefaultTasksScrollBarPosition;
	private float yDefaultNoTasksLabelPosition;

	private int defaultStatesScrollBarBackgroundHeight;
	private int defaultStatesScrollBarThumbHeight;
	private int defaultTasksScrollBarBackgroundHeight;
	private int defaultTasksScrollBarThumbHeight;

	private float defaultStatesListViewClippingRegionHeight;
	private float defaultTasksListViewClippingRegionHeight;

    private Dictionary<IAPContainer, VirtualGood> goodsMap = new Dictionary<IAPContainer, VirtualGood>();
	private bool bFirstIAPItemsEnumeration;

#region Item Lists
	private UIList<UIMenuStateButton, UIGameMenuStatesListConfigurator> statesList;
	private UIList<UIMenuTaskItem, UIGameMenuTaskItemsListConfigurator> tasksList;
	private UIList<UIShopItem, ShopItemsListConfigurator> shopItemsList;
#endregion

	public enum States
	{
		NONE = 0,
		DEFAULT,
		BACK,
		CONTINUE,
		STORY,
		SURVIVAL,
		ADVENTURE,
		PERSONA,
		STORE,
		SETTINGS,
		HELP,
	}

	private enum UnlockButtonPhases
	{
		DEFAULT = 0,
		NOT_ENOUGH_SKILL_POINTS
	}

	[NonSerialized, HideInInspector]
	public UIMenuStateButton CheckedStateButton;
#endregion
}
