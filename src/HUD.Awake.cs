/*
 * Sets up the heads-up display once, when Unity wakes the component. It caches shared singletons,
 * pre-creates hidden pools of artifact, craft-shortcut, campfire-fuel, debuff and belt-slot
 * buttons, and wires click and press handlers to them and to fixed widgets. On phone resolutions
 * it then rescales fonts, widgets and colliders and shifts positions using size deltas that are
 * always read before the matching scale is applied. Only after that layout pass does it record
 * default sizes and positions, so those defaults hold the phone-adjusted values. It ends by
 * replaying the player's current debuffs and subscribing to debuff and screen-resize events.
 */
using UnityEngine;

public partial class HUD : CachedMonoBehaviour
{
	#region MONO
	void Awake()
	{		
		// References to shared singletons and the player are cached into fields here, ahead of
		// everything below that reads them.
		locale = Locale.Instance;
		player = GameClient.player;
		globalPlayerData = GlobalPlayerData.S;
		settings = GameSettings.S;
		uiColors = UIColors.Instance;
		recipesManager = RecipesManager.S;
		shopManager = ShopsManager.S;
		artifactsDescriptions = ArtifactsDescriptions.S;
		// A new music player object is spawned from the prefab on every Awake of this component.
		Instantiate(MusicPlayerPrefab);
		
		// The blackout texture is sized to the root's active logical width and height so it spans
		// the whole UI area.
		BlackoutTexture.width = UIRoot.Root.activeWidth;
		BlackoutTexture.height = UIRoot.Root.activeHeight;
		
		// Recorded before the phone branch runs; that branch changes only the crosshair's
		// transform scale, not its widget width or height, so these stay the unscaled pixel size.
		defaultCrosshairSize.x = Crosshair.width;
		defaultCrosshairSize.y = Crosshair.height;
		
		// Keeps the indicator's starting shader as the default value for later use.
		defaultQuestIndicatorTextureShader = QuestIndicator.DynamicTexture.shader;
		QuestIndicator.Visible = false;
		PlaceholderIndicator.Visible = false;
		// Both the quest indicator and the placeholder indicator open the same mini map window
		// when tapped.
		QuestIndicator.CollisionControl.onClickAction = openMiniMapWindow;
		PlaceholderIndicator.CollisionControl.onClickAction = openMiniMapWindow;
		
		LeftDamageMark.Visible = false;
		RightDamageMark.Visible = false;
		
		IsFishing = false;

		// Each HUD animation gets its own interpolator driven by a curve from the shared curves
		// asset.
		inventoryButtonInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDInventoryButtonCurve, true);
		recipesButtonInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDRecipesButtonCurve, true);
		tasksButtonInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDTasksButtonCurve, true);
		crosshairInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.UICrosshairAnimationCurve, true);	
		timeIndicatorInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDTimeIndicatorCurve, true);
		
		audioManager = GetComponent<AudioManager>();
		bluePrintsManager = BlueprintsManager.S;
		
		bool isHeightOptimized = false;
		// isPhone decides the campfire font size and the whole phone layout block below;
		// isHeightOptimized is read only to pick the task details scale (1.9 instead of 2).
		bool isPhone = Useful.IsPhoneResolution(out isHeightOptimized);
		
		// Building artifact indicators
		for(int i = 0; i < 6; i++)
		{
			// Six indicators are built up front and hidden, all sharing one click handler.
			UIArtifactIndicatorButton ui = UI.AddUIObject<UIArtifactIndicatorButton>(ArtifactIndicatorsGroup.CachedGameObject, ArtifactIndicatorPrefab);
			artifactIndicators.Add(ui);
			ui.onClickAction = onArtifactIndicatorButtonClick;
			ui.Visible = false;
		}
		
		// Building crafting shortcut buttons
		for(int i = 0; i < 10; i++)
		{
			// Ten shortcut buttons are pooled and hidden here, each with the same click handler.
			UICraftShortcutButton ui = UI.AddUIObject<UICraftShortcutButton>(CraftShortcutsGroup.CachedGameObject, CraftShortcutPrefab);
			craftShortcutButtons.Add(ui);
			ui.onClickAction = onCraftShortcutButtonClick;
			ui.Visible = false;
		}
		
		//Building campfire fuel buttons
		for(int i = 0; i < 10; i++)
		{
			UICustomButton ui = UI.AddUIObject<UICustomButton>(CampfireFuelGroup.CachedGameObject, CampfireFuelButtonPrefab);
			campfireFuelButtons.Add(ui);
			// On phones both labels get a fixed size of 20 rather than a multiple of their current
			// size.
			if(isPhone)
			{
				ui.GetLabel(0).fontSize = 20;
				ui.GetLabel(1).fontSize = 20;
			}
			
			ui.onClickAction = onCampfireFuelButtonClick;
			// Icons for these buttons are loaded from the "Items" subfolder.
			ui.DynamicIconSubFolder = "Items";
			ui.Visible = false;
		}

		// The debuff pool size depends on the map: 7 buttons on the PRIMARY map, 5 on any other
		// map type.
		int buttonsAmount = Useful.GetCurrentMapType() == MapTypes.PRIMARY ? 7 : 5;
		for(int i = 0; i < buttonsAmount; i++)
		{
			UIDebuffButton debuffUIButton = UI.AddUIObject<UIDebuffButton>(DebuffsGroup.CachedGameObject, DebuffButtonPrefab);
			debuffButtonsList.Add(debuffUIButton);
		
			debuffUIButton.Visible = false;
		}

		// Exactly seven belt slots are created.
		for(int i = 0; i < 7; i++)
		{
			UIBeltButton beltButton = UI.AddUIObject<UIBeltButton>(SlotsGroup.CachedGameObject, SlotButtonPrefab);
			beltButton.onClickAction = onSlotButtonClick;
			beltButton.onPressAction = onSlotButtonPress;
			// Presses on a disabled slot go to the same handler as normal presses, so the handler
			// still sees them.
			beltButton.onDisabledPressAction = onSlotButtonPress;
			slotButtons.Add(beltButton);
		}
		
		// Read from the first slot before any phone scaling; the phone branch writes this width
		// back into every slot's bar before scaling it, so all bars scale from the same starting
		// width.
		int progressBarWidth = slotButtons[0].ProgressBar.Bar.width;
		
		// These strings are NGUI inline color tags: the encoded hex color wrapped in square
		// brackets, ready to prefix label text.
		encodedInsufficientAmountColor = "[" + NGUIText.EncodeColor(uiColors.InsufficientCollectiblesColor) + "]";
		encodedAllIngredientsAddedColor = "[" + NGUIText.EncodeColor(uiColors.RadarPlayerColor) + "]";
		
		encodedNPCColor = "[" + NGUIText.EncodeColor(uiColors.NPCDialogColor) + "]";
		encodedPlayerColor = "[" + NGUIText.EncodeColor(uiColors.PlayerDialogColor) + "]";
		
		// The group is laid out and the belt filled once at the unscaled size; the belt is filled
		// again after the phone layout pass.
		SlotsGroup.Reposition(true);
		UpdateBelt(true);
		
		// Tapping the task details area unchecks the active task button and zeroes the closure
		// timer.
		TaskDetailsCollisionControl.onClickAction = delegate()
		{
			ActiveTaskCheckButton.IsChecked = false;
			taskDetailsClosureTime = 0;
		};
		
		PushOffButton.onClickAction = onPushOffButtonClick;
		PushOffButton.DynamicIconSubFolder = "Items";
		// The push-off button shows the unarmed weapon icon from the Items folder and starts
		// hidden.
		PushOffButton.DynamicIcon = "unarmed_weapon";
		PushOffButton.Visible = false;
		
		LootPickupButton.onClickAction = on3DPickupButtonClick;
		LootPickupButton.DynamicIconSubFolder = "HUD";
		LootPickupButton.DynamicIcon = "hand";
		
		// Dynamic textures are loaded by path under the HUD folder and hidden until needed.
		UI.LoadDynamicTexture(ObserverTexture, "/HUD/red_skull");
		ObserverTexture.Visible = false;
		
		SaveIndicatorLabel.text = locale.Get("UI/HUD/CheckpointSave");
		UI.LoadDynamicTexture(SaveIndicatorTexture, "/HUD/loading_circle_small");
		UI.LoadDynamicTexture(SaveIndicatorOverlayTexture, "/HUD/skull_red_small");
		SaveIndicatorLabel.Visible = false;
		SaveIndicatorTexture.Visible = false;
		SaveIndicatorOverlayTexture.Visible = false;
		
		TargetHealthBarLabel.Visible = false;
		TargetHealthBar.Visible = false;
		
		JoystickBackground.Visible = false;
		Joystick.Visible = false;
		// The stick radius is multiplied by the root's logical multiplier here, once per Awake.
		MoveStickRadius *= UIRoot.LogicalMultiplier;
		
		VirusIcon.Visible = false;
		VirusGradeIcon.Visible = false;
		PlayerVirusLabel.Visible = false;
		
		// Widens the characteristics background and shifts the debuffs group by the configured
		// deltas; this runs before and independently of the phone check.
		CharacteristicsBackground.width += PrimaryMapCharacteristicsBackgroundWidthDelta;
		Useful.RepositionX(DebuffsGroup.CachedTransform, DebuffsGroup.CachedTransform.localPosition.x + PrimaryMapDebuffsGroupXDelta);
		
		// The night message indicator radius starts equal to the arrow indicators radius; the
		// phone branch later scales it by 1.5.
		NightMessageIndicatorRadius = ArrowIndicatorsRadius;
		
		// Phone-only layout: each element's growth is computed from its size before scaling, then
		// used to shift it so the larger controls do not overlap.
		if(isPhone)
		{
			//Scaling screen crosshair
			float crosshairScale = 2f;
			// Only the transform is scaled, which doubles the crosshair on screen without changing
			// its widget dimensions.
			Crosshair.cachedTransform.localScale = new Vector3(crosshairScale, crosshairScale, crosshairScale);
			
			float fontSizeMultiplier = 1.5f;
			
			//Changing parents for several uicontrols
			float initialHorizontalPivotOffset = CampfireFuelHeaderLabel.cachedTransform.localPosition.x;
			CampfireFuelHeaderLabel.cachedTransform.parent = TopLeftAnchor;
			CampfireFuelHeaderLabel.pivot = UIWidget.Pivot.Left;
			UI.RepositionX(CampfireFuelHeaderLabel, -initialHorizontalPivotOffset);
			
			ConstructionHeaderLabel.cachedTransform.parent = TopLeftAnchor;
			ConstructionHeaderLabel.pivot = UIWidget.Pivot.Left;
			UI.RepositionX(ConstructionHeaderLabel, -initialHorizontalPivotOffset);
			
			// The fuel button group is left-aligned, moved under the same anchor and placed at its
			// configured phone X position.
			CampfireFuelGroup.alignment = UIControlsGroup.Alignment.LEFT;
			CampfireFuelGroup.CachedTransform.parent = TopLeftAnchor;
			Useful.RepositionX(CampfireFuelGroup.CachedTransform, iPhoneCampfireFuelGroupXPosition);
			
			//Scaling labels
			CraftHeaderLabel.fontSize = Mathf.RoundToInt(CraftHeaderLabel.fontSize*fontSizeMultiplier);
			CampfireFuelHeaderLabel.fontSize = Mathf.RoundToInt(CampfireFuelHeaderLabel.fontSize*fontSizeMultiplier);
			ConstructionActionsLabel.fontSize = Mathf.RoundToInt(ConstructionActionsLabel.fontSize*fontSizeMultiplier);
			ConstructionHeaderLabel.fontSize = Mathf.RoundToInt(ConstructionHeaderLabel.fontSize*fontSizeMultiplier);
			PauseLabel.fontSize = Mathf.RoundToInt(PauseLabel.fontSize*fontSizeMultiplier);
			
			float outburstMessageFontSizeMultiplier = 2f;
			int newOutburstMessageFontSize = Mathf.RoundToInt(AnomalyOutburstLabel.fontSize*outburstMessageFontSizeMultiplier);
			// The difference and the division by 2 are integer arithmetic, so an odd difference
			// drops its half: size 25 doubled to 50 gives 25 / 2 = 12.
			float fontHeightDeltaHalf = (newOutburstMessageFontSize - AnomalyOutburstLabel.fontSize) / 2;
			AnomalyOutburstLabel.fontSize = newOutburstMessageFontSize;
			AnomalyOutburstLabel.pivot = UIWidget.Pivot.Left;
			AnomalyOutburstWarningLabel.fontSize = Mathf.RoundToInt(AnomalyOutburstWarningLabel.fontSize*outburstMessageFontSizeMultiplier);
			// The outburst label is left-pivoted at X 4 and raised by half its font growth; the
			// task message container below is lowered by the same amount.
			UI.RepositionXY(AnomalyOutburstLabel, 4f, AnomalyOutburstLabel.cachedTransform.localPosition.y - fontHeightDeltaHalf);
			
			Transform messageTransformParent = ActiveTaskCheckButton.CachedTransform.parent;
			Useful.RepositionY(messageTransformParent, messageTransformParent.localPosition.y - fontHeightDeltaHalf);
			
			//Repositioning and scaling upper buttons
			float menuButtonsScale = 2f;
			float fontBasedMenuButtonsScale = 1.5f;
			
			// Width and height deltas for the three menu buttons are read before any of them is
			// scaled by 2.
			float settingsWidthDelta = SettingsButton.GetScaleWidthDelta(menuButtonsScale);
			float globalTasksWidthDelta = GlobalTasksButton.GetScaleWidthDelta(menuButtonsScale);
			float storeWidthDelta = StoreButton.GetScaleWidthDelta(menuButtonsScale);
			
			float menuButtonsHeightDelta = SettingsButton.GetScaleHeightDelta(menuButtonsScale);
			float menuButtonsHeightDeltaHalf = menuButtonsHeightDelta*0.5f; 
			
			SettingsButton.ScaleContents(menuButtonsScale, menuButtonsScale);
			// sizeDelta accumulates the leftward shift along the row. With width deltas 40, 30 and
			// 50 for settings, tasks and store, the shifts are 20, then 20+30 = 50, then
			// 50+round(25+15) = 90.
			float sizeDelta = Mathf.Round(settingsWidthDelta*0.5f);
			UI.RepositionXY	(SettingsButton, SettingsButton.CachedTransform.localPosition.x - sizeDelta, SettingsButton.CachedTransform.localPosition.y - menuButtonsHeightDeltaHalf);
			
			GlobalTasksButton.ScaleContents(menuButtonsScale, menuButtonsScale);
			sizeDelta += Mathf.Round(globalTasksWidthDelta);
			UI.RepositionXY	(GlobalTasksButton, GlobalTasksButton.CachedTransform.localPosition.x - sizeDelta, GlobalTasksButton.CachedTransform.localPosition.y - menuButtonsHeightDeltaHalf);
			
			StoreButton.ScaleContents(menuButtonsScale, menuButtonsScale);
			sizeDelta += Mathf.Round(storeWidthDelta*0.5f + globalTasksWidthDelta*0.5f);
			UI.RepositionXY	(StoreButton, StoreButton.CachedTransform.localPosition.x - sizeDelta, StoreButton.CachedTransform.localPosition.y - menuButtonsHeightDeltaHalf);
			
			// With the same example the background widens by round(90 + 25) = 115 and grows by the
			// full height delta.
			MenuButtonsBackground.width += Mathf.RoundToInt(sizeDelta + storeWidthDelta*0.5f);
			MenuButtonsBackground.height += Mathf.RoundToInt(menuButtonsHeightDelta);
			
			//Repositioning and scaling inventory button
			float invPosXDeltaFontBased = Mathf.Round((InventoryButton.CachedTransform.localPosition.x - InventoryWeightLabel.cachedTransform.localPosition.x)*fontBasedMenuButtonsScale);
			float invPosYDeltaFontBased = Mathf.Round((InventoryButton.CachedTransform.localPosition.y - InventoryWeightLabel.cachedTransform.localPosition.y)*fontBasedMenuButtonsScale);
			float inventoryButtonWidthDeltaHalf = Mathf.Round(InventoryButton.GetScaleWidthDelta(fontBasedMenuButtonsScale)*0.5f);
			float inventoryButtonHeightDeltaHalf = Mathf.Round(InventoryButton.GetScaleHeightDelta(fontBasedMenuButtonsScale)*0.5f);
			
			InventoryButton.ScaleContents(fontBasedMenuButtonsScale, fontBasedMenuButtonsScale);
			
			InventoryWeightLabel.fontSize = Mathf.RoundToInt(InventoryWeightLabel.fontSize*fontBasedMenuButtonsScale);
			// The inventory button continues the row shift: half the store delta plus half its own
			// width delta plus 0.5, rounded.
			sizeDelta += Mathf.Round(storeWidthDelta*0.5f + inventoryButtonWidthDeltaHalf + 0.5f);
			UI.RepositionXY(InventoryButton, InventoryButton.CachedTransform.localPosition.x - sizeDelta, InventoryButton.CachedTransform.localPosition.y - inventoryButtonHeightDeltaHalf);
			UI.RepositionXY(InventoryWeightLabel, InventoryButton.CachedTransform.localPosition.x - invPosXDeltaFontBased, InventoryButton.CachedTransform.localPosition.y - invPosYDeltaFontBased);
			
			//Repositioning and scaling left weapon buttons
			
			UISprite leftButtonSprite = WeaponButtons[0].GetSprite(0);
			// Left edge of the first weapon button before any change; compared later with its new
			// left edge to shift the debuffs group.
			float initialPosX = WeaponButtons[0].CachedTransform.localPosition.x - leftButtonSprite.width/2;
			float weaponButtonWidthDeltaHalf = Mathf.Round(WeaponButtons[0].GetScaleWidthDelta(fontBasedMenuButtonsScale)*0.5f);
			float sizeDeltaHeight = 0f;
			
			for(int i = 0; i < WeaponButtons.Length; i++)
			{
				UIWeaponButton iterWeaponButton = WeaponButtons[i];
				float weaponButtonWidthDelta = iterWeaponButton.GetScaleWidthDelta(fontBasedMenuButtonsScale);
				float weaponButtonHeightDelta = iterWeaponButton.GetScaleHeightDelta(fontBasedMenuButtonsScale);
				
				// The first button adds half its height growth and each later button adds its full
				// growth; with a growth of 20 each, three buttons drop by 10, 30 and 50.
				sizeDeltaHeight += i == 0 ? Mathf.Round(weaponButtonHeightDelta*0.5f) : weaponButtonHeightDelta;
				
				UITexture weaponTexture = iterWeaponButton.GetTexture(0);
				UILabel weaponNameLabel = iterWeaponButton.GetLabel(0);
				UILabel weaponDurabilityLabel = iterWeaponButton.GetLabel(1);
				UILabel weaponAmmoLabel = iterWeaponButton.GetLabel(2);
				
				
				
				//Repositioning texture to place it on left
				float textureWidth = weaponTexture.width;
				// The icon moves left by half its width growth: 64 wide scaled by 1.5 is 96, so it
				// moves 16.
				float textureWidthScaledDelta = Mathf.Round((textureWidth*fontBasedMenuButtonsScale-textureWidth)*0.5f);
				UI.RepositionX(weaponTexture, weaponTexture.cachedTransform.localPosition.x - textureWidthScaledDelta);
				
				//Scaling name label and repositioning it to right
				float weaponNamelabelFontSizeScaled = weaponNameLabel.fontSize*fontBasedMenuButtonsScale;
				// The name label moves right by its font growth in points: size 20 becomes 30 and
				// the label moves 10.
				float weaponNameLabelWidthDeltaAdding = Mathf.Round(weaponNamelabelFontSizeScaled - weaponNameLabel.fontSize);
				weaponNameLabel.fontSize = Mathf.RoundToInt(weaponNamelabelFontSizeScaled);
				UI.RepositionX(weaponNameLabel, weaponNameLabel.cachedTransform.localPosition.x + weaponNameLabelWidthDeltaAdding);
				
				//Scaling durability label and repositioning it to right
				if(weaponDurabilityLabel != null)
				{
					float weaponDurabilitylabelFontSizeScaled = weaponDurabilityLabel.fontSize*fontBasedMenuButtonsScale;
					// The durability label, when present, moves left by its font growth instead.
					float weaponDurabilityLabelWidthDeltaSubstracting = Mathf.Round(weaponDurabilitylabelFontSizeScaled - weaponDurabilityLabel.fontSize);
					weaponDurabilityLabel.fontSize = Mathf.RoundToInt(weaponDurabilitylabelFontSizeScaled);
					UI.RepositionX(weaponDurabilityLabel, weaponDurabilityLabel.cachedTransform.localPosition.x - weaponDurabilityLabelWidthDeltaSubstracting);
				}
				
				if(weaponAmmoLabel != null)
				{
					weaponAmmoLabel.fontSize = Mathf.RoundToInt(weaponAmmoLabel.fontSize*fontBasedMenuButtonsScale);
					// The ammo label, when present, moves right by half the button's width growth.
					UI.RepositionX(weaponAmmoLabel, weaponAmmoLabel.cachedTransform.localPosition.x + weaponButtonWidthDelta*0.5f);
				}
				
				// Only the first button has a battery sprite at index 1; its height growth is
				// added to that button's delta after the vertical accumulator was updated, so it
				// affects only the battery's own shift at the end of this iteration.
				UISprite battery = i == 0 ? iterWeaponButton.GetSprite(1) : null;
				if(i == 0)
				{
					float batteryHeight = battery.height;
					weaponButtonHeightDelta += Mathf.Round(batteryHeight*fontBasedMenuButtonsScale - batteryHeight);
				}
				iterWeaponButton.ScaleContents(fontBasedMenuButtonsScale, fontBasedMenuButtonsScale);
				
				
				//Repositioning whole weapon button
				UI.RepositionXY(iterWeaponButton, iterWeaponButton.CachedTransform.localPosition.x - sizeDelta - weaponButtonWidthDelta, iterWeaponButton.CachedTransform.localPosition.y - sizeDeltaHeight);
				
				if(i == 0)
					UI.RepositionY(battery, battery.cachedTransform.localPosition.y - weaponButtonHeightDelta*0.5f);
			}
			
			float selectedWeaponProgressBarWidthDelta = SelectedWeaponDurabilityProgressBar.GetScaleWidthDelta(fontBasedMenuButtonsScale);
			float selectedWeaponProgressBarHeightDelta = SelectedWeaponDurabilityProgressBar.GetScaleHeightDelta(fontBasedMenuButtonsScale);
			SelectedWeaponDurabilityProgressBar.ScaleContents(fontBasedMenuButtonsScale);
			// The durability bar is placed left by the row shift, half the first button's width
			// growth and half its own width growth, and lowered by its full height growth.
			UI.RepositionXY(SelectedWeaponDurabilityProgressBar, SelectedWeaponDurabilityProgressBar.CachedTransform.localPosition.x - sizeDelta - weaponButtonWidthDeltaHalf - selectedWeaponProgressBarWidthDelta*0.5f, SelectedWeaponDurabilityProgressBar.CachedTransform.localPosition.y - selectedWeaponProgressBarHeightDelta);
			
			//Repositioning debuffs group
			float weaponButtonsXDelta = Mathf.Abs(Mathf.Round((WeaponButtons[0].CachedTransform.localPosition.x - leftButtonSprite.width/2 - initialPosX)*0.5f));
			Useful.RepositionX(DebuffsGroup.CachedTransform, DebuffsGroup.CachedTransform.localPosition.x - weaponButtonsXDelta);
			
			//Resizing menu buttons and icons raycasters
			UI.ResizeBoxColliderX(SettingsButton.BoxCollision, 90);
			UI.ChangeBoxColliderCenterX(SettingsButton.BoxCollision, 12);
			UI.ResizeBoxColliderX(GlobalTasksButton.BoxCollision, 68);
			UI.ResizeBoxColliderX(StoreButton.BoxCollision, 142);
			
			//Resizing right buttons
			float rightButtonsScale = 1.5f;
			Vector3 scale = new Vector3(rightButtonsScale, rightButtonsScale, rightButtonsScale);
			// Parents get scale 1.5 and icon children get 1/1.5, so the transforms cancel; the
			// icons end up 1.5 times larger through widget size and font size instead.
			float invertScaleFactor = 1/rightButtonsScale;
			Vector3 invertScale = new Vector3(invertScaleFactor, invertScaleFactor, invertScaleFactor);
			UITexture fireButtonIconTexture = FireButton.GetTexture(0);
			UILabel fireButtonIconLabel = FireButton.GetLabel(0);
			
			// The fire button moves down by half its height growth.
			float fireButtonHeightDelta = Mathf.Round(FireButton.GetScaleHeightDelta(rightButtonsScale)*0.5f);
			
			fireButtonIconLabel.fontSize = Mathf.RoundToInt(fireButtonIconLabel.fontSize*rightButtonsScale);
			UI.ScaleWidget(fireButtonIconTexture, rightButtonsScale, rightButtonsScale);
			fireButtonIconTexture.cachedTransform.localScale = invertScale;
			fireButtonIconLabel.cachedTransform.localScale = invertScale;
			
			FireButton.CachedTransform.localScale = scale;
			
			UI.RepositionY(FireButton, FireButton.CachedTransform.localPosition.y - fireButtonHeightDelta);
			
			sizeDeltaHeight = 0f;
			// The accumulator is reset and runs negative, so subtracting it raises each throwable
			// button. With a height growth of 20 and a battery height of 10, the first rises 30,
			// then the total becomes -35 after the battery and -55 after the button, so the second
			// rises 55.
			for(int i = 0; i < ThrowableButtons.Length; i++)
			{
				UIThrowableButton iterThrowableButton = ThrowableButtons[i];
				UISprite battery = i == 0 ? iterThrowableButton.GetSprite(1) : null;
				float throwableButtonHeightDelta = iterThrowableButton.GetScaleHeightDelta(rightButtonsScale);
				float throwableBatteryHeight = 0f;
				if(i == 0)
				{
					sizeDeltaHeight -= Mathf.Round(throwableButtonHeightDelta*1.5f);
					throwableBatteryHeight = battery.height;
				}
				
				UITexture throwableButtonIconTexture = iterThrowableButton.GetTexture(0);
				UILabel throwableButtonIconLabel = iterThrowableButton.GetLabel(0);
				
				UI.ScaleWidget(throwableButtonIconTexture, rightButtonsScale, rightButtonsScale);
				throwableButtonIconLabel.fontSize = Mathf.RoundToInt(throwableButtonIconLabel.fontSize*rightButtonsScale);
				throwableButtonIconTexture.cachedTransform.localScale = invertScale;
				throwableButtonIconLabel.cachedTransform.localScale = invertScale;
				
				iterThrowableButton.CachedTransform.localScale = scale;
				
				// Every throwable button is also shifted 10 units left.
				UI.RepositionXY(iterThrowableButton, iterThrowableButton.CachedTransform.localPosition.x - 10f, iterThrowableButton.CachedTransform.localPosition.y - sizeDeltaHeight);
				
				if(i == 0)
				{
					// The battery gets the inverse scale so the parent's 1.5 scale does not
					// enlarge it.
					battery.cachedTransform.localScale = invertScale;
					sizeDeltaHeight -= Mathf.Round(throwableBatteryHeight*fontBasedMenuButtonsScale - throwableBatteryHeight);
				}
				sizeDeltaHeight -= throwableButtonHeightDelta;
			}
			
			float crouchButtonWidthDeltaHalf = Mathf.Round(CrouchButton.GetScaleWidthDelta(rightButtonsScale)*0.5f);
			float runButtonWidthDeltaHalf = Mathf.Round(RunButton.GetScaleWidthDelta(rightButtonsScale)*0.5f);
			// The vertical gap between run and crouch is measured before scaling and multiplied by
			// 1.5.
			float rightButtonsYDelta = Mathf.Round((RunButton.CachedTransform.localPosition.y - CrouchButton.CachedTransform.localPosition.y)*rightButtonsScale);
			CrouchButton.CachedTransform.localScale = scale;
			RunButton.CachedTransform.localScale = scale;
			// Assigning parent keeps world position in Unity, so later local coordinates refer to
			// the right anchor's space.
			CrouchButton.CachedTransform.parent = RightAnchor;
			RunButton.CachedTransform.parent = RightAnchor;
			UI.RepositionY(CrouchButton, 86f);
			// Crouch sits at Y 86 and run is placed the scaled gap above it, shifted left by both
			// buttons' half width growths.
			UI.RepositionXY(RunButton, RunButton.CachedTransform.localPosition.x - crouchButtonWidthDeltaHalf - runButtonWidthDeltaHalf, CrouchButton.CachedTransform.localPosition.y + rightButtonsYDelta);
			
			float pickupButtonWidthDeltaHalf = Mathf.Round(LootPickupButton.GetScaleWidthDelta(rightButtonsScale)*0.5f);
			LootPickupButton.ScaleContents(rightButtonsScale, rightButtonsScale);
			// The pickup button moves left by its full width growth and up by half of that same
			// width growth.
			UI.RepositionXY(LootPickupButton, LootPickupButton.CachedTransform.localPosition.x - pickupButtonWidthDeltaHalf*2f, LootPickupButton.CachedTransform.localPosition.y + pickupButtonWidthDeltaHalf);
			
			//Resizing hotbar buttons
			float hotbarButtonsScale = 1.5f;
			// Belt size comes from the first slot's collider; every slot is assumed to match it.
			float beltButtonWidth = slotButtons.buffer[0].BoxCollision.size.x;
			float beltButtonHeight = slotButtons.buffer[0].BoxCollision.size.y;
			float scaledBeltButtonWidthDelta = beltButtonWidth*hotbarButtonsScale - beltButtonWidth;
			float scaledBeltButtonHeightDelta = beltButtonHeight*hotbarButtonsScale - beltButtonHeight;
			
			float scaledBeltButtonWidthDeltaHalf = Mathf.Round(scaledBeltButtonWidthDelta*0.5f);
			float scaledBeltButtonHeightDeltaHalf = Mathf.Round(scaledBeltButtonHeightDelta*0.5f);
			
			for(int i = 0; i < slotButtons.size; i++)
			{
				UIBeltButton beltButton = slotButtons.buffer[i];
				beltButton.ScaleContents(hotbarButtonsScale, hotbarButtonsScale);
				
				UILabel buttonLabel = beltButton.GetLabel(0);
				buttonLabel.fontSize = Mathf.RoundToInt(buttonLabel.fontSize*hotbarButtonsScale);
				// Each slot label moves right and down by half the slot's growth so it stays in
				// the same corner.
				UI.RepositionXY(buttonLabel, buttonLabel.cachedTransform.localPosition.x + scaledBeltButtonWidthDeltaHalf, buttonLabel.cachedTransform.localPosition.y - scaledBeltButtonHeightDeltaHalf);
				
				float beltButtonProgressBarWidthDelta = beltButton.ProgressBar.GetScaleWidthDelta(hotbarButtonsScale);
				float beltButtonProgressBarHeightDelta = beltButton.ProgressBar.GetScaleHeightDelta(hotbarButtonsScale);
				// The bar width is reset to the value read before scaling, then scaled once.
				beltButton.ProgressBar.Bar.width = progressBarWidth;
				beltButton.ProgressBar.ScaleContents(hotbarButtonsScale);
				UI.RepositionXY(beltButton.ProgressBar, beltButton.ProgressBar.CachedTransform.localPosition.x - scaledBeltButtonWidthDeltaHalf*0.5f, beltButton.ProgressBar.CachedTransform.localPosition.y - scaledBeltButtonHeightDeltaHalf + beltButtonProgressBarHeightDelta);
			}
			// The group is shifted by half the growth and laid out again so spacing matches the
			// larger slots.
			Useful.RepositionXY(SlotsGroup.CachedTransform, SlotsGroup.CachedTransform.localPosition.x + scaledBeltButtonWidthDeltaHalf, SlotsGroup.CachedTransform.localPosition.y + scaledBeltButtonHeightDeltaHalf);
			SlotsGroup.Reposition(true);
			
			// Target health bar and message container both move up by the full belt height growth.
			UI.RepositionY(TargetHealthBar, TargetHealthBar.CachedTransform.localPosition.y + scaledBeltButtonHeightDeltaHalf*2f);
			
			//Resizing message
			Transform messageTransform = NightMessageBackground.cachedTransform.parent;
			Useful.RepositionY(messageTransform, messageTransform.localPosition.y + scaledBeltButtonHeightDeltaHalf*2f);
			
			float nightMessageScale = 1.5f;
			int nightMessageBackgroundHeight = NightMessageBackground.height;
			NightMessageBackground.width = Mathf.RoundToInt(NightMessageBackground.width*nightMessageScale);
			// Background, label width, font, indicator radius and both night message widgets are
			// scaled by 1.5.
			NightMessageBackground.height = Mathf.RoundToInt(NightMessageBackground.height*nightMessageScale);
			NightMessageLabel.width = Mathf.RoundToInt(NightMessageLabel.width*nightMessageScale);
			NightMessageLabel.fontSize = Mathf.RoundToInt(NightMessageLabel.fontSize*nightMessageScale);
			NightMessageIndicatorRadius = Mathf.RoundToInt(NightMessageIndicatorRadius*nightMessageScale);
			NightMessageIndicator.ScaleContents(nightMessageScale, nightMessageScale);
			NightMessageButton.ScaleContents(nightMessageScale, nightMessageScale);
			float nightMessageButtonIconX = NightMessageButton.CachedTransform.localPosition.x;
			// Button and indicator X positions are multiplied by the scale too, keeping their
			// positions proportional inside the larger background.
			UI.RepositionX(NightMessageButton, Mathf.Round(nightMessageButtonIconX*nightMessageScale));
			nightMessageButtonIconX = NightMessageIndicator.CachedTransform.localPosition.x;
			Useful.RepositionX(NightMessageIndicator.CachedTransform, Mathf.Round(nightMessageButtonIconX*nightMessageScale));
			// The container is raised again by the background's height growth; for example a
			// height of 60 becomes 90 and it moves up 30.
			Useful.RepositionY(messageTransform, messageTransform.localPosition.y + (NightMessageBackground.height - nightMessageBackgroundHeight));
			
			float taskScepecifierFontSizeScale = isHeightOptimized ? 1.9f : 2f;
			
			UISprite taskDetailsFocusButtonSprite = TaskDetailsFocusButton.GetSprite(0);
			// Growth of the description label is measured before its width and height are changed
			// below.
			float taskDetailsScaledDescriptionWidthDelta = TaskDetailsDescriptionLabel.width*taskScepecifierFontSizeScale - TaskDetailsDescriptionLabel.width;
			float taskDetailsScaledDescriptionHeightDelta = TaskDetailsDescriptionLabel.height*taskScepecifierFontSizeScale - TaskDetailsDescriptionLabel.height;
			
			// The focus button moves right by the description's width growth minus its sprite
			// width divided by the scale, and down by the height growth plus its sprite height
			// divided by the scale.
			float taskDetailsFocusButtonPositionXDelta = Mathf.RoundToInt(taskDetailsScaledDescriptionWidthDelta - taskDetailsFocusButtonSprite.width/taskScepecifierFontSizeScale);
			float taskDetailsFocusButtonPositionYDelta = Mathf.RoundToInt(taskDetailsScaledDescriptionHeightDelta + taskDetailsFocusButtonSprite.height/taskScepecifierFontSizeScale);
			
			UI.ScaleWidget(TaskDetailsBackground, taskScepecifierFontSizeScale, taskScepecifierFontSizeScale);
			UI.ScaleWidget(TaskDetailsGradient, taskScepecifierFontSizeScale, taskScepecifierFontSizeScale);
			TaskDetailsDescriptionLabel.fontSize = Mathf.RoundToInt(TaskDetailsDescriptionLabel.fontSize*taskScepecifierFontSizeScale);
			TaskDetailsDescriptionLabel.width = Mathf.RoundToInt(TaskDetailsDescriptionLabel.width*taskScepecifierFontSizeScale);
			TaskDetailsDescriptionLabel.height = Mathf.RoundToInt(TaskDetailsDescriptionLabel.height*taskScepecifierFontSizeScale);
			TaskDetailsFocusButton.ScaleContents(taskScepecifierFontSizeScale, taskScepecifierFontSizeScale);
			UILabel taskDetailsFocusButtonLabel = TaskDetailsFocusButton.GetLabel(0);
			taskDetailsFocusButtonLabel.fontSize = Mathf.RoundToInt(taskDetailsFocusButtonLabel.fontSize*taskScepecifierFontSizeScale);
			UI.RepositionXY(TaskDetailsFocusButton, TaskDetailsFocusButton.CachedTransform.localPosition.x + taskDetailsFocusButtonPositionXDelta, TaskDetailsFocusButton.CachedTransform.localPosition.y - taskDetailsFocusButtonPositionYDelta);
			
			UISprite taskDetailsRefuseButtonSprite = TaskRefuseButton.GetSprite(0);
			// The refuse button is placed relative to the focus button's new position, offset by
			// half the difference between the two sprites' sizes divided by the scale.
			float taskScepecifierRejectButtonPositionXDelta = Mathf.RoundToInt(((taskDetailsFocusButtonSprite.width - taskDetailsRefuseButtonSprite.width)/(taskScepecifierFontSizeScale*2)));
			float taskScepecifierRejectButtonPositionYDelta = Mathf.RoundToInt(((taskDetailsFocusButtonSprite.height - taskDetailsRefuseButtonSprite.height)/(taskScepecifierFontSizeScale*2)));
			
			TaskRefuseButton.ScaleContents(taskScepecifierFontSizeScale, taskScepecifierFontSizeScale);
			UILabel taskRefuseButtonLabel = TaskRefuseButton.GetLabel(0);
			taskRefuseButtonLabel.fontSize = Mathf.RoundToInt(taskRefuseButtonLabel.fontSize*taskScepecifierFontSizeScale);
			UI.RepositionXY(TaskRefuseButton, TaskDetailsFocusButton.CachedTransform.localPosition.x + taskScepecifierRejectButtonPositionXDelta, TaskDetailsFocusButton.CachedTransform.localPosition.y - taskScepecifierRejectButtonPositionYDelta);
			
			//Save current info message center X before transformations. It will be used later to sustain info message box position centered.
			float initialInfoMessageCenterWidth = Mathf.Round(InfoMessageBackground.width/taskScepecifierFontSizeScale);
			// Both widths are divided by the scale before the widgets grow; the queue label and
			// its background then move left by the difference between these two values.
			float initialInfoMessageQueueLabelWidth = Mathf.Round(InfoMessageQueueLabelBackground.width/taskScepecifierFontSizeScale);
			InfoMessageBackground.width = Mathf.RoundToInt(InfoMessageBackground.width*taskScepecifierFontSizeScale);
			// The background grows by one label height, and the tap collider is scaled by the same
			// factor as the widgets.
			InfoMessageBackground.height += InfoMessageLabel.height;
			InfoMessageLabel.fontSize = Mathf.RoundToInt(InfoMessageLabel.fontSize*taskScepecifierFontSizeScale);
			InfoMessageLabel.width = Mathf.RoundToInt(InfoMessageLabel.width*taskScepecifierFontSizeScale);
			InfoMessageQueueLabel.fontSize = Mathf.RoundToInt(InfoMessageQueueLabel.fontSize*taskScepecifierFontSizeScale);
			InfoMessageQueueLabel.width = Mathf.RoundToInt(InfoMessageQueueLabel.width*taskScepecifierFontSizeScale);
			UI.ScaleWidget(InfoMessageQueueLabelBackground, taskScepecifierFontSizeScale, taskScepecifierFontSizeScale);
			Vector2 infoMessageTapCollisionSize = InfoMessageCollisionControl.BoxCollision.size;
			infoMessageTapCollisionSize.x *= taskScepecifierFontSizeScale;
			infoMessageTapCollisionSize.y *= taskScepecifierFontSizeScale;
			InfoMessageCollisionControl.BoxCollision.size = infoMessageTapCollisionSize;
			// The message label's X is set to minus its new width divided by the scale.
			UI.RepositionX(InfoMessageLabel, -Mathf.Round(InfoMessageLabel.width/taskScepecifierFontSizeScale));
			UI.RepositionX(InfoMessageQueueLabel, InfoMessageQueueLabel.cachedTransform.localPosition.x - initialInfoMessageCenterWidth + initialInfoMessageQueueLabelWidth);
			UI.RepositionX(InfoMessageQueueLabelBackground, InfoMessageQueueLabelBackground.cachedTransform.localPosition.x - initialInfoMessageCenterWidth + initialInfoMessageQueueLabelWidth);
		}

		
		// The belt is refreshed once more after the phone layout pass.
		UpdateBelt(false);
		
		// Defaults are captured only here, after any phone scaling, so they hold the sizes
		// actually shown; the message is hidden after they are recorded.
		defaultInfoMessageBackgroundHeight = InfoMessageBackground.height;
		defaultInfoMessageLabelHeight = InfoMessageLabel.printedSize.y;
		InfoMessageCollisionControl.onClickAction = () => HideInfoMessage();
		HideInfoMessage();
		
		UITexture nightMessageButtonIcon = NightMessageButton.GetTexture(0);
		// Night message icon size and position defaults are read after the phone scaling of its
		// button.
		defaultNightMessageButtonIconSize = new Vector2(nightMessageButtonIcon.width, nightMessageButtonIcon.height);
		defaultNightMessageButtonIconPos = new Vector2(nightMessageButtonIcon.cachedTransform.localPosition.x, nightMessageButtonIcon.cachedTransform.localPosition.y);
		
		NightMessageLabel.Visible = false;
		NightMessageBackground.Visible = false;
		NightMessageIndicator.Visible = false;
		NightMessageButton.Visible = false;
		// The indicator's collider starts disabled along with the hidden night message widgets.
		NightMessageIndicatorCollision.BoxCollision.enabled = false;
		NightMessageButton.onClickAction = onNightMessageButtonClick;
		NightMessageIndicatorCollision.onClickAction = onNightMessageIndicatorCollisionClick;
		
		xDefaultNightMessageLabelPosition = NightMessageLabel.cachedTransform.localPosition.x;
		defaultNightMessageLabelWidth = NightMessageLabel.width;
		
		// Further defaults recorded from the final layout: fish area height, the task arrow sprite
		// Y and the quest buttons' parent Y.
		defaultFishCatchingAreaHeight = FishCatchingArea.height;
		
		UISprite taskCheckButtonArrowSprite = ActiveTaskCheckButton.GetSprite(2);
		yDefaultActiveTaskCheckButtonArrowSpritePos = taskCheckButtonArrowSprite.cachedTransform.localPosition.y;
		
		yDefaultQuestButtonVariantsPos = QuestButtons[0].CachedTransform.parent.localPosition.y;
		
		ActiveTaskTTLLabel.Visible = false;
		
		LootPickupButton.Visible = false;
		
		// Starting areas are stored before the areas are recalculated.
		defaultHealthBarArea = HealthBarArea;
		defaultJoystickMovementArea = JoystickMovementArea;
		defaultThrowablesActiveArea = ThrowablesActiveArea;
		recalculateUIAreas();
		
		// The construction indicator radius is the absolute X and Y distance from centre to focal
		// point; focal (300, 200) with centre (0, 0) gives (300, 200). The mob radius uses the Y
		// distance only.
		constructionIndicatorsCircleRadius.x = Mathf.Abs(ConstructionIndicatorsFocalPoint.x - ConstructionIndicatorsCenterPoint.x);
		constructionIndicatorsCircleRadius.y = Mathf.Abs(ConstructionIndicatorsFocalPoint.y - ConstructionIndicatorsCenterPoint.y);
		
		mobIndicatorsCircleRadius = Mathf.Abs(MobIndicatorsFocalPoint.y - MobIndicatorsCenterPoint.y);
		
		// Distance limits are kept squared, so a limit of 50 becomes 2500; they must be compared
		// with squared distances.
		sqrConstructionIndicatorMaxDistance = settings.HUDConstructorIndicatorMaxDistance*settings.HUDConstructorIndicatorMaxDistance;
		sqrConstructionIndicatorMinDistance = settings.HUDConstructorIndicatorMinDistance*settings.HUDConstructorIndicatorMinDistance;
		
		sqrMobIndicatorMaxDistance = settings.HUDMobIndicatorMaxDistance*settings.HUDMobIndicatorMaxDistance;
		sqrMobIndicatorMinDistance = settings.HUDMobIndicatorMinDistance*settings.HUDMobIndicatorMinDistance;
		
		sqrSphereRadius = settings.QuestSphereRadius*settings.QuestSphereRadius;
		
		// The largest crosshair distance is the diagonal of the logical screen; 1920 by 1080 gives
		// about 2203.
		maxCrosshairDistance = new Vector2(UIRoot.Root.activeWidth, UIRoot.Root.activeHeight).magnitude;
		
		MessageLabel.Visible = false;
		
		// Anomaly, observer, pause, craft, campfire and construction labels get their text or are
		// cleared, and start hidden.
		AnomalyOutburstLabel.text = string.Empty;
		AnomalyOutburstWarningLabel.text = string.Empty;
		ObserverLabel.text = string.Empty;
		OutburstCountdownLabel.Visible = false;
		
		PlasmaAmountLabel.Visible = false;
		
		PauseLabel.text = locale.Get("UI/Global/Pause");
		PauseLabel.Visible = false;
		
		CraftHeaderLabel.text = locale.Get("UI/HUD/CraftHeader");
		CraftHeaderLabel.Visible = false;
		
		CampfireFuelHeaderLabel.text = locale.Get("UI/HUD/CampfireFuelHeader");
		CampfireFuelHeaderLabel.Visible = false;
		
		ConstructionActionsLabel.text = string.Empty;
		ConstructionActionsLabel.Visible = false;
		
		ConstructionHeaderLabel.text = locale.Get("UI/Construction/IngredientsHeader");
		ConstructionHeaderLabel.Visible = false;
		
		// Further interpolators for blackout, crosshair position and damage marks, each with its
		// own curve.
		blackoutFadeInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.BlackoutEffectFadeCurve, true);
		crosshairPositionInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.CrosshairPositionCurve, true);
		damageMarksInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDDamageMarksFadeCurve, true);
		
		// All four status icons share the same alpha curve, each through its own interpolator.
		healthIconInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.StatusBarIconAlphaAnimation, true);
		satiationIconInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.StatusBarIconAlphaAnimation, true);
		moraleIconInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.StatusBarIconAlphaAnimation, true);
		virusIconInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.StatusBarIconAlphaAnimation, true);
		
		healthIconSizeInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDHealthCriticalChangeCurve, true);
		moraleIconSizeInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDMoraleCriticalChangeCurve, true);
		satiationIconSizeInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDSatiationCriticalChangeCurve, true);
		// The virus size interpolator uses the morale curve.
		virusIconSizeInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDMoraleCriticalChangeCurve, true);
		
		SettingsButton.onCheckAction = onSettingsButtonCheck;
		HealthInteractiveArea.OnClickAction = onHealthIconClick;
		SatiationInteractiveArea.OnClickAction = onSatiationIconClick;
		MoraleInteractiveArea.OnClickAction = onMoraleIconClick;
		HealthInteractiveArea.OnPressAction = onHealthInteractiveAreaPress;
		SatiationInteractiveArea.OnPressAction = onSatiationInteractiveAreaPress;
		MoraleInteractiveArea.OnPressAction = onMoraleInteractiveAreaPress;
		// Stamina gets only a press handler, with no click handler.
		StaminaInteractiveArea.OnPressAction = omStaminaInteractiveAreaPress;
		
		// Virus icon handlers are attached only on the SECONDARY map type.
		if(Useful.GetCurrentMapType() == MapTypes.SECONDARY)
		{
			VirusInteractiveArea.OnClickAction = onVirusIconClick;
			VirusInteractiveArea.OnPressAction = onVirusInteractiveAreaPress;
		}
		
		// Debuffs already active are replayed through the same handler first, so the HUD shows
		// them; subscribing afterwards keeps them from being added twice.
		var playerDebuffs = player.PlayerData.myDebuffsController.DebuffsList;
		for(int i = 0; i < playerDebuffs.size; i++)
		{
			onAppliedPlayerDebuff(playerDebuffs[i]);	
		}
		
		player.PlayerData.myDebuffsController.OnAppliedDebuff += onAppliedPlayerDebuff;
		player.PlayerData.myDebuffsController.OnClearedDebuff += onRemovedPlayerDebuff;
		
		// Screen resizes are routed to this HUD's resize handler.
		UICamera.onScreenResize += onScreenResize;
	}
	#endregion
}
