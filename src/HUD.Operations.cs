/*
 * Pools the world-space HUD widgets (labels, progress bars, buttons and clocks) in per-kind lists:
 * each get method pops a pooled instance or spawns one from a prefab, and the Free methods hide
 * it, clear its callbacks and push it back. The rest of the partial class drives HUD state from
 * gameplay calls: crafting and its QTE, the fishing mini-game, the night message queue, target
 * markers, crosshair animation, the blackout coroutine, the belt slots and the stat labels. Shared
 * fields link calls: StartCrafting stores QTERecipeID for onCraftingQTEEnd, and the bBlackout flag
 * both lets DoBlackout run and ends it. Many methods only record an end time or start an
 * interpolator; they do not advance it themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using IEnumerator = System.Collections.IEnumerator;
/// <summary>
/// Contains instances links and logic to operate with HUD.
/// </summary>
public partial class HUD : CachedMonoBehaviour
{

	/// <summary>
	/// Clearing TimeRequestCallback stops a reused label from calling back into its previous owner.
	/// The pool is chosen by IsTopMost, which get3DLabel sets on every fetch, so the label goes
	/// back to the list it came from.
	/// </summary>
	public void Free3DTimeLabel(ThreeDimensionalLabel label)
	{
		label.Visible = false;
		label.TimeRequestCallback = null;
		if (label.IsTopMost) {
			cachedTopMostThreeDimensionalLabels.Add(label);
		} else {
			cachedThreeDimensionalLabels.Add(label);
		}
	}

	/// <summary>
	/// Hides the bar and drops its callback before pooling, so get3DProgress hands it out in that
	/// reset state.
	/// </summary>
	public void Free3DProgress(ThreeDimensionalProgress progress)
	{
		progress.Visible = false;
		progress.ProgressRequestCallback = null;
		cachedThreeDimensionalProgresses.Add(progress);
	}

	/// <summary>
	/// Restores AllowLookAt to true and removes the click action so a reused button starts neutral.
	/// The switch mirrors the first switch in get3DButton; a type outside these four cases is not
	/// pooled.
	/// </summary>
	public void Free3DButton(ThreeDimensionalButton button)
	{
		button.AllowLookAt = true;
		button.Visible = false;
		button.Button.onClickAction = null;
		switch (button.Type) {
		case ThreeDimensionalButtonTypes.CRAFT:
			cachedThreeDimensionalCraftButtons.Add(button);
			break;
		case ThreeDimensionalButtonTypes.DEFAULT:
			cachedThreeDimensionalButtons.Add(button);
			break;
		case ThreeDimensionalButtonTypes.PICKUP:
			cachedThreeDimensionalPickupButtons.Add(button);
			break;
		case ThreeDimensionalButtonTypes.TOP_MOST:
			cachedTopMostThreeDimensionalButtons.Add(button);
			break;
		}
	}

	/// <summary>
	/// Get a 3D watch label from cache or spawns a new one if cache is empty.
	/// </summary>
	/// <param name="bTopMost">Flag indicating if HUD instance must return top most label or not.</param>
	/// <returns>3D label for watch.</returns>
	ThreeDimensionalLabel get3DLabel(bool bTopMost)
	{
		ThreeDimensionalLabel label = null;
		// The chosen list is captured by the OnAnimationEnd lambda below, so a label created here
		// returns itself to that same list when its animation ends.
		BetterList<ThreeDimensionalLabel> cachedLabelsList = bTopMost ? cachedTopMostThreeDimensionalLabels : cachedThreeDimensionalLabels; 
		if (cachedLabelsList.size > 0) {
			label = cachedLabelsList.Pop();
		} else {
			if (bTopMost) {
				label = UI.AddUIObject<ThreeDimensionalLabel>(TopMostThreeDimensionalLabelsPanel.cachedGameObject, TopMostThreeDimensionalLabelPrefab);
			} else {
				label = UI.AddUIObject<ThreeDimensionalLabel>(ThreeDimensionalLabelsPanel.cachedGameObject, ThreeDimensionalLabelPrefab);
			}
			// Only the bool result of IsPhoneResolution is used here; the out value is ignored.
			bool bPhoneResolution = false;
			if (Useful.IsPhoneResolution(out bPhoneResolution)) {
				// Applies only to newly spawned labels; pooled labels keep the size they were
				// created with.
				label.Label.fontSize = 90;
			}
			// Assigned only at creation, so pooled labels keep this handler for their whole
			// lifetime.
			label.OnAnimationEnd =
			(ThreeDimensionalLabel control) =>
			{
				control.Visible = false;
				cachedLabelsList.Add(control);
			};
		}
		// Set on every fetch so that Free3DTimeLabel routes the label back to the matching pool.
		label.IsTopMost = bTopMost;
		return label;
	}

	ThreeDimensionalProgress get3DProgress()
	{
		ThreeDimensionalProgress progress = null;
		// Pooled bars come back as Free3DProgress left them: hidden, with no callback. New bars
		// are parented under the non-top-most panel.
		if (cachedThreeDimensionalProgresses.size > 0) {
			progress = cachedThreeDimensionalProgresses.Pop();
		} else {
			progress = UI.AddUIObject<ThreeDimensionalProgress>(ThreeDimensionalLabelsPanel.cachedGameObject, ThreeDimensionalProgressPrefab);
		}
		return progress;
	}

	ThreeDimensionalButton get3DButton(ThreeDimensionalButtonTypes buttonType)
	{
		ThreeDimensionalButton button = null;
		BetterList<ThreeDimensionalButton> cachedButtonsList = null;
		// Selects the pool for the requested type. The same four types are handled again below to
		// pick the parent panel and prefab when the pool is empty.
		switch (buttonType) {
		case ThreeDimensionalButtonTypes.CRAFT:
			cachedButtonsList = cachedThreeDimensionalCraftButtons;
			break;
		case ThreeDimensionalButtonTypes.DEFAULT:
			cachedButtonsList = cachedThreeDimensionalButtons;
			break;
		case ThreeDimensionalButtonTypes.PICKUP:
			cachedButtonsList = cachedThreeDimensionalPickupButtons;
			break;
		case ThreeDimensionalButtonTypes.TOP_MOST:
			cachedButtonsList = cachedTopMostThreeDimensionalButtons;
			break;
		}

		if (cachedButtonsList.size > 0) {
			button = cachedButtonsList.Pop();
		} else {
			UIPanel parentPanel = null;
			GameObject prefab = null;

			// Only TOP_MOST buttons go under the top-most panel; CRAFT, DEFAULT and PICKUP all
			// share ThreeDimensionalLabelsPanel and differ only by prefab.
			switch (buttonType) {
			case ThreeDimensionalButtonTypes.CRAFT:
				parentPanel = ThreeDimensionalLabelsPanel;
				prefab = ThreeDimensionalCraftButtonPrefab;
				break;
			case ThreeDimensionalButtonTypes.DEFAULT:
				parentPanel = ThreeDimensionalLabelsPanel;
				prefab = ThreeDimensionalButtonPrefab;
				break;
			case ThreeDimensionalButtonTypes.PICKUP:
				parentPanel = ThreeDimensionalLabelsPanel;
				prefab = ThreeDimensionalPickupButtonPrefab;
				break;
			case ThreeDimensionalButtonTypes.TOP_MOST:
				parentPanel = TopMostThreeDimensionalLabelsPanel;
				prefab = ThreeDimensionalTopMostButtonPrefab;
				break;
			}

			button = UI.AddUIObject<ThreeDimensionalButton>(parentPanel.cachedGameObject, prefab);
		}

		return button;
	}

	ThreeDimensionalClock get3DClock()
	{
		ThreeDimensionalClock clock = null;
		// Same pop-or-spawn pattern as get3DProgress, using the clock pool and prefab.
		if (cachedThreeDimensionalClocks.size > 0) {
			clock = cachedThreeDimensionalClocks.Pop();
		} else {
			clock = UI.AddUIObject<ThreeDimensionalClock>(ThreeDimensionalLabelsPanel.cachedGameObject, ThreeDimensionalClockPrefab);
		}
		return clock;
	}

	public void ShowCheckpointSaveIndicator()
	{
		// The indicator is shown only in story mode; in other modes the call does nothing.
		if (!globalPlayerData.IsStoryMode()) {
			return;
		}

		// The spin angle and rotation reset only when the indicator was hidden. A call while it is
		// already visible keeps the rotation going and just pushes the vanishing time further out.
		if (!SaveIndicatorLabel.Visible) {
			saveIndicatorDegrees = 0;
			Useful.SetRotationZ(SaveIndicatorTexture.cachedTransform, 0);
		}
		SaveIndicatorLabel.Visible = true;
		SaveIndicatorTexture.Visible = true;
		SaveIndicatorOverlayTexture.Visible = true;

		// For example, at Time.time 100 with a show time of 2, the indicator is due to vanish at
		// 102.
		saveIndicatorVanishingTime = Time.time + settings.HUDCheckpointIndicatorShowTime;
	}

	public void StartCrafting(RecipeData recipe, ConstructionPlaceholder placeholder = null)
	{
		// The craft sound loops on SpecialSoundsSource until CancelQTE, PauseConstruction or a
		// successful QTE stops it.
		AudioClip clip = FPSPlayer.Instance.GetRandomCraftSound();
		if (clip != null) {
			SpecialSoundsSource.loop = true;
			SpecialSoundsSource.clip = clip;
			SpecialSoundsSource.Play();
		}

		// The QTE path stores the recipe ID so onCraftingQTEEnd knows which craft to settle. The
		// placeholder is passed only on the non-QTE path.
		if (recipe.IsQTESupported) {
			QTERecipeID = recipe.ID;
			QTEController.LinkedRecipe = recipe;
			QTEController.OnQTEEnd = onCraftingQTEEnd;
			QTEController.AddToScene();
		} else {
			CraftController.AddToScene(recipe, placeholder);
		}
	}

	public void CancelQTE(int recipeID)
	{
		if (SpecialSoundsSource.isPlaying) {
			SpecialSoundsSource.Stop();
		}

		// Stops the looping craft sound first, then has the player cancel that recipe's craft.
		player.CancelItemCraft(recipeID);
	}

	public void PauseConstruction(ConstructionPlaceholder placeholder)
	{
		if (SpecialSoundsSource.isPlaying) {
			SpecialSoundsSource.Stop();
		}
		// Clears every visible shortcut button whose progress bar shows this placeholder's recipe,
		// so a paused construction no longer shows progress there.
		for (int i = 0; i < craftShortcutButtons.size; i++) {
			UICraftShortcutButton shortcutButton = craftShortcutButtons.buffer[i];
			if (shortcutButton.Visible && shortcutButton.ProgressBar.Visible && shortcutButton.CurrentRecipe == placeholder.Recipe) {
				shortcutButton.SetData(null, null, 0.0f);
			}
		}
		placeholder.IsCraftPaused = true;
	}

	void onCraftingQTEEnd(QTEController.QTEResult result)
	{
		// CANCELLED cancels the craft. FAILURE reopens the plain craft controller without a
		// placeholder, but only if the player still has crafted entries under this recipe ID.
		// SUCCESS completes the craft at once.
		switch (result) {
		case QTEController.QTEResult.CANCELLED:
			CancelQTE(QTERecipeID);
			break;
		case QTEController.QTEResult.FAILURE:
			if (player.CraftedItemsMap.ContainsKey(QTERecipeID)) {
				RecipeData recipe = recipesManager[QTERecipeID];
				CraftController.AddToScene(recipe, null);
			}
			break;
		case QTEController.QTEResult.SUCCESS:
			if (SpecialSoundsSource.isPlaying) {
				SpecialSoundsSource.Stop();
			}
			foreach (KeyValuePair<int, BetterList<CraftedItemData>> entry in player.CraftedItemsMap) {
				for (int i = 0; i < entry.Value.size; i++) {
					CraftedItemData craftedItem = entry.Value.buffer[i];
					if (craftedItem.RecipeID == QTERecipeID) {
						RecipeData recipe = recipesManager[craftedItem.RecipeID];
						// Moves the start time back by the full craft time, so the craft counts as
						// finished: at Time.time 50 with ActualCraftTime 20, the start becomes 30.
						// Every entry with this recipe ID, in all lists, is changed.
						craftedItem.CraftStartTime = Time.time - recipe.ActualCraftTime;
					}
				}
			}
			break;
		}
		// Resetting to -1 keeps a later QTE end from acting on a stale recipe.
		QTERecipeID = -1;
	}

	public void OnAllWindowsClosure()
	{
		// bForbidWindowsOpening is true only while the window buttons are unchecked below, and it
		// is false again when the method returns.
		bForbidWindowsOpening = true;

		GlobalTasksButton.IsChecked = false;
		InventoryButton.IsChecked = false;
		InventoryButton.IsClickable = true;
		SettingsButton.IsChecked = false;
		StoreButton.IsChecked = false;

		bForbidWindowsOpening = false;
	}

	public void ShowDamageMarks(CharacterDamage.DamageDirection damageDirection)
	{
		LeftDamageMark.alpha = 1;
		RightDamageMark.alpha = 1;
		// UNKNOWN_SIDE shows both marks; LEFT_SIDE and RIGHT_SIDE show one each. Both alphas are
		// reset to 1 before the fade interpolator restarts.
		LeftDamageMark.Visible = (damageDirection == CharacterDamage.DamageDirection.LEFT_SIDE || damageDirection == CharacterDamage.DamageDirection.UNKNOWN_SIDE);
		RightDamageMark.Visible = (damageDirection == CharacterDamage.DamageDirection.RIGHT_SIDE || damageDirection == CharacterDamage.DamageDirection.UNKNOWN_SIDE);

		damageMarksInterpolator.Duration = settings.HUDDamageMarksFadeDuration;
		damageMarksInterpolator.Start();
	}

	public void StartFishCatchingMiniGame(FishTypes fishType)
	{
		// The area height and slider time are reset to their starting values because
		// AttemptToCatchFish shrinks both after each miss.
		FishCatchingArea.height = defaultFishCatchingAreaHeight;

		fishingSliderTime = settings.FishingInitialFishingSliderTime;

		string fishCatchingSpriteName = string.Empty;
		switch (fishType) {
		case FishTypes.SMALL:
		case FishTypes.LARGE:
		case FishTypes.POISONOUS:
			fishCatchingSpriteName = "fish";
			break;
		case FishTypes.WEED:
			fishCatchingSpriteName = "weed";
			break;
		}
		UI.LoadDynamicTexture(FishCatchingTexture, "/Items/" + fishCatchingSpriteName);

		// The area gets a random Y inside the background, measured from its center. For example, a
		// background of 400 and an area of 100 give a range of 150 to -150; a random 0.25 gives
		// 150 - 300*0.25 = 75. The fish texture is moved to the same Y.
		float maxHeighPos = (FishCatchingBackground.height - FishCatchingArea.height) * 0.5f;
		float minHeightPos = -maxHeighPos;
		float catchingAreaNewYLocalPos = maxHeighPos + (minHeightPos - maxHeighPos) * UnityEngine.Random.Range(0.0f, 1.0f);
		UI.RepositionY(FishCatchingArea, catchingAreaNewYLocalPos);
		UI.RepositionY(FishCatchingTexture, catchingAreaNewYLocalPos);

		fishingSliderStartTime = Time.time;

		bReverseFishingSlider = false;
		fishingFailedAttempts = 0;

		// IsFishing is set before updateFishingMiniGame so that the update sees the game as
		// running.
		IsFishing = true;
		updateFishingMiniGame();
	}

	public void CancelFishingMiniGame()
	{
		IsFishing = false;
	}

	public FishCatchResults AttemptToCatchFish(FishController fish)
	{
		// Counts as a catch when the slider's vertical span overlaps the area's span. For example,
		// an area centered at 0 with height 100 spans 50 to -50; a slider at 60 with height 30
		// spans 75 to 45. Since 45 <= 50 and 75 >= -50, the fish is caught.
		float catchingAreaTop = FishCatchingArea.cachedTransform.localPosition.y + FishCatchingArea.height / 2;
		float catchingAreaBottom = catchingAreaTop - FishCatchingArea.height;
		float fishCatchingSliderCenter = FishCatchingSlider.cachedTransform.localPosition.y;
		bool fishCaught = (fishCatchingSliderCenter - FishCatchingSlider.height / 2 <= catchingAreaTop && fishCatchingSliderCenter + FishCatchingSlider.height / 2 >= catchingAreaBottom);
		if (fishCaught) {
			IsFishing = false;
			return FishCatchResults.CAUGHT_FISH;
		} else {
			fishingFailedAttempts++;
			// The third miss ends the game with FISHING_FAILED; the first two only make it harder.
			if (fishingFailedAttempts >= 3) {
				IsFishing = false;
				return FishCatchResults.FISHING_FAILED;
			} else {
				// Each miss shrinks the area by 30%, rounded (100, then 70, then 49), and shortens
				// the slider time by the settings multiplier (2 s with 0.1 becomes 1.8 s). The
				// slider then restarts from its start direction.
				FishCatchingArea.height = Mathf.RoundToInt(FishCatchingArea.height - FishCatchingArea.height * 0.3f);
				fishingSliderTime -= fishingSliderTime * settings.FishingSpeedReductionMultiplier;

				fishingSliderStartTime = Time.time;
				bReverseFishingSlider = false;

				updateFishingMiniGame();
				return FishCatchResults.FAILED_ATTEMPT;
			}
		}
	}

	public UIBeltButton GetSlotButton(int index)
	{
		// Returns null for an index outside the slot list instead of throwing.
		return index >= 0 && index < slotButtons.size ? slotButtons.buffer[index] : null;
	}

	public UIBeltButton GetFirstFilledSlotButton()
	{
		for (int i = 0; i < slotButtons.size; i++) {
			UIBeltButton slotButton = slotButtons.buffer[i];
			// Skips hidden slots and empty slots, returning the first that has an item, or null.
			if (slotButton.Visible && slotButton.CurrentItem != null) {
				return slotButton;
			}
		}
		return null;
	}

	public UICustomButton GetSpecificSlotButton(int itemID)
	{
		for (int i = 0; i < slotButtons.size; i++) {
			UIBeltButton slotButton = slotButtons.buffer[i];
			// Returns the first visible slot holding an item with this ID; later matches are
			// ignored.
			if (slotButton.Visible && slotButton.CurrentItem != null && slotButton.CurrentItem.ID == itemID) {
				return slotButton;
			}
		}
		return null;
	}

	public UICustomButton GetFirstVisbileShortcutButton()
	{
		// Returns the first visible button in list order, or null if none is visible.
		for (int i = 0; i < craftShortcutButtons.size; i++) {
			UICraftShortcutButton shortcutButton = craftShortcutButtons.buffer[i];
			if (shortcutButton.Visible) {
				return shortcutButton;
			}
		}
		return null;
	}

	public UICustomButton GetFirstVisbileCampfireFuelButton()
	{
		for (int i = 0; i < campfireFuelButtons.size; i++) {
			UICustomButton fuelButton = campfireFuelButtons.buffer[i];
			if (fuelButton.Visible) {
				return fuelButton;
			}
		}
		return null;
	}

	public void PlayInventoryButtonAnimation()
	{
		// A call while the animation is already running is ignored, so the animation does not
		// restart from the beginning.
		if (InventoryButton.Visible && !inventoryButtonInterpolator.IsActive) {
			inventoryButtonInterpolator.Start();
		}
	}

	public void RegisterItemMessage(Item item)
	{
		// Items are queued without the duplicate check that the blueprint, quest and
		// secondary-quest registrations perform.
		nightObjectMessagesQueue.Add(new NightMessageObject(item));
		updateNightMessage();
	}

	public void RegisterBlueprintMessage(BlueprintData blueprint)
	{
		// Duplicates are detected by reference, so the same blueprint object is queued at most
		// once.
		for (int i = 0; i < nightObjectMessagesQueue.size; i++) {
			if (nightObjectMessagesQueue[i].blueprint == blueprint) {
				return;
			}
		}
		nightObjectMessagesQueue.Add(new NightMessageObject(blueprint));
		updateNightMessage();
	}

	public void RegisterGeneratedQuestMessage(QuestTaskData questTask)
	{ 
		for (int i = 0; i < nightObjectMessagesQueue.size; i++) {
			if (nightObjectMessagesQueue[i].quest == questTask) {
				return;
			} 
		}
		nightObjectMessagesQueue.Add(new NightMessageObject(questTask));
		updateNightMessage();
	}

	public void RemoveGeneratedQuestMessage(QuestTaskData questTask)
	{
		// Only the first matching entry is considered. It is removed, and the notification end
		// time is zeroed, only when it is at the head of the queue; a match further back stays
		// queued.
		for (int i = 0; i < nightObjectMessagesQueue.size; i++) {
			NightMessageObject nightMessageObject = nightObjectMessagesQueue[i];
			if (nightMessageObject.quest != null && nightMessageObject.quest == questTask) {
				if (i == 0) {
					unreadBookNotificationEndTime = 0;
					nightObjectMessagesQueue.RemoveAt(0);
				}
				break;
			} 
		}
	}

	public void RegisterSecondaryQuestMessage(QuestTaskDescriptor descriptor)
	{
		for (int i = 0; i < nightObjectMessagesQueue.size; i++) {
			if (nightObjectMessagesQueue[i].secondaryQuestDescriptor == descriptor) {
				return;
			}
		}
		nightObjectMessagesQueue.Add(new NightMessageObject(descriptor));
		updateNightMessage();
	}

	public void RemoveSecondaryQuestMessage(QuestTaskDescriptor descriptor)
	{
		// Same rule as RemoveGeneratedQuestMessage: only a head-of-queue match is removed and
		// resets the notification time.
		for (int i = 0; i < nightObjectMessagesQueue.size; i++) {
			NightMessageObject nightMessageObject = nightObjectMessagesQueue[i];
			if (nightMessageObject.secondaryQuestDescriptor != null && nightMessageObject.secondaryQuestDescriptor == descriptor) {
				if (i == 0) {
					unreadBookNotificationEndTime = 0;
					nightObjectMessagesQueue.RemoveAt(0);
				}
				break;
			}
		}
	}

	public void OnBookOrArtifactMovedToWarehouse(Item item)
	{
		for (int i = 0; i < nightObjectMessagesQueue.size; i++) {
			NightMessageObject nightMessageObject = nightObjectMessagesQueue[i];
			// Zeroes the notification end time when the item's message is at the head of the
			// queue. The entry itself is not removed here.
			if (nightMessageObject.item != null && nightMessageObject.item == item) {
				if (i == 0) {
					unreadBookNotificationEndTime = 0;
				}
				break;
			}
		}
	}

	public void RegisterTarget(IUITarget target, float vanishingTime, bool bForceUpdate = false)
	{
		// Every call clears CurrentTarget.
		CurrentTarget = null;
		UITargetData targetData = null;
		for (int i = 0; i < targetsList.size; i++) {
			UITargetData currentTargetData = targetsList.buffer[i];
			if (currentTargetData.Target == target) {
				// A vanishingTime of 0 removes a known target and refreshes the markers.
				// bForceUpdate with a positive time removes the target, and it is then re-added at
				// the end of the list with the new time. Otherwise an existing entry keeps its
				// place and only its time changes.
				if (vanishingTime == 0 || bForceUpdate) {
					targetsList.RemoveAt(i);
					if (vanishingTime == 0) {
						updateTargets();
						return;
					}
				} else {
					targetData = currentTargetData;
				}
				break;
			}
		}

		// An unknown target with a zero or negative time is not added, and the markers are not
		// refreshed.
		if (vanishingTime > 0) {
			if (targetData == null) {
				targetData = new UITargetData();
				targetData.Target = target;
				targetsList.Add(targetData);
			}
			targetData.VanishingTime = vanishingTime;
			updateTargets();
		}
	}

	public void AnimateCrosshair(float fStretch, float delay = 0)
	{
		// A delayed request only stores the time and stretch to apply later. If an animation is
		// running, its remaining time is added: a delay of 0.5 with 0.3 of 0.4 s left gives
		// Time.time + 0.8.
		if (delay > 0) {
			delayedCrosshairAnimationTime = Time.time + delay;
			delayedCrosshairAnimationStretchMode = fStretch;
			if (crosshairInterpolator.IsActive) {
				delayedCrosshairAnimationTime += crosshairInterpolator.Duration - crosshairInterpolator.TimePassed;
			}
			return;
		} else {
			// An immediate request cancels any pending delayed one.
			if (delayedCrosshairAnimationTime > 0) {
				delayedCrosshairAnimationTime = 0;
			}
		}

		// Stretching is used when the target is larger than the current scale factor; shrinking is
		// used otherwise.
		float fAnimationDuration = fStretch > crosshairScaleFactor ? settings.HUDCrosshairStretchingDuration : settings.HUDCrosshairShrinkingDuration;
		if (crosshairInterpolator.IsActive) {
			// When interrupting, the new animation starts from the current value. If it continues
			// the same way (the stretch product is positive, or the target is almost the same),
			// the elapsed time is subtracted: 0.3 - 0.1 = 0.2. Otherwise the duration is scaled by
			// the fraction already played: 0.3 * 0.1/0.4 = 0.075.
			crosshairInterpolator.StartValue = crosshairInterpolator.GetValue(0);
			if (fCrosshairStretchAnimation * fStretch > 0.0001f || Mathf.Abs(fCrosshairStretchAnimation - fStretch) < 0.01f) {
				fAnimationDuration -= crosshairInterpolator.TimePassed;
			} else {
				fAnimationDuration *= crosshairInterpolator.TimePassed / crosshairInterpolator.Duration;
			}
			crosshairInterpolator.Stop();
		} else {
			crosshairInterpolator.StartValue = crosshairScaleFactor;
		}
		crosshairInterpolator.TargetValue = fStretch;
		crosshairInterpolator.Duration = fAnimationDuration;

		// The animation starts only if there is a real change, and fCrosshairStretchAnimation then
		// records the last started target for the direction test above.
		if (crosshairInterpolator.TargetValue != crosshairInterpolator.StartValue) {
			crosshairInterpolator.Start();
			fCrosshairStretchAnimation = fStretch;
		}
	}

	public void ChangeCrosshairPosition(Vector2 pos, float baseDuration = 2)
	{
		initialCrosshairPosition = new Vector2(Crosshair.cachedTransform.localPosition.x, Crosshair.cachedTransform.localPosition.y);
		// The target is floored to whole units, while the baseDuration 0 branch snaps to the
		// unfloored pos.
		targetCrosshairPosition.x = Mathf.Floor(pos.x);
		targetCrosshairPosition.y = Mathf.Floor(pos.y);

		float mag = (targetCrosshairPosition - initialCrosshairPosition).magnitude;
		// The duration grows with distance: 100 units with a maxCrosshairDistance of 200 and a
		// base of 2 gives 1 s. The interpolator runs from 0 to 1 as a blend fraction between the
		// two stored positions.
		float animationDuration = mag * baseDuration / maxCrosshairDistance;

		crosshairPositionInterpolator.Stop();

		if (baseDuration == 0f) {
			UI.RepositionXY(Crosshair, pos.x, pos.y);
		} else {
			crosshairPositionInterpolator.StartValue = 0;
			crosshairPositionInterpolator.TargetValue = 1;
			crosshairPositionInterpolator.Duration = animationDuration;
			crosshairPositionInterpolator.Start();
		}
	}

	public void SetAttackButtonCooldown(float cooldownTime)
	{
		// Disables the fire button and fills the cooldown sprite (index 1) completely; the end
		// time marks when the cooldown is over.
		FireButton.IsDisabled = true;
		fireButtonCooldownTime = cooldownTime;
		fireButtonCooldownEndTime = Time.time + cooldownTime;
		UISprite cooldownSprite = FireButton.GetSprite(1);
		cooldownSprite.fillAmount = 1.0f;
	}

	public void OnClickerSound(Transform mob, float period)
	{
		UIDebuffButton button = null;
		// A visible button already tracking this mob is preferred; otherwise the first hidden
		// button is reused. If every button is visible and tracks other mobs, nothing happens.
		for (int i = 0; i < debuffButtonsList.size; i++) {
			UIDebuffButton current = debuffButtonsList.buffer[i];
			if (current.Visible && current.MobController == mob) {
				button = current;
				break;
			} else if (!current.Visible && button == null) {
				button = current;
			}
		}
		if (button != null) {
			button.MobController = mob;
			button.Count = 1;
			button.ClickerSoundPeriod = period;
			button.ClickerSoundStartTime = Time.time;
			button.Alpha = 1;
			button.Visible = true;
			DebuffsGroup.Reposition();
			// The button is appended on every call, even when it was already tracking this mob.
			clickerNotificationsList.Add(button);
		}
	}

	public void WeaponIsOutOfAmmo()
	{
		WeaponItem emptyWeaponItem = WeaponButtons[0].CurrentWeapon; 
		WeaponItem newWeapon = null;
		// Skips the slot of the weapon now in WeaponButtons[0] and any empty slot, then picks the
		// first primary weapon whose ammo has an Amount above zero.
		for (int i = 0; i < PrimaryWeaponSlots.Length; i++) {
			int slotID = PrimaryWeaponSlots[i];
			if (emptyWeaponItem != null && emptyWeaponItem.SlotID == slotID) {
				continue;
			}
			WeaponItem currentWeapon = (WeaponItem)player.InventorySlots.GetItemForSlot(slotID);
			if (currentWeapon == null) {
				continue;
			}
			WeaponBehavior weaponBehavior = FPSPlayer.Instance.FindWeapon(currentWeapon);
			Item ammo = weaponBehavior != null ? weaponBehavior.Ammo : null;
			if (ammo != null && ammo.Amount > 0) {
				newWeapon = currentWeapon;
				break;
			}
		}
		// If no primary weapon has ammo, the item in inventory slot 5 is used, and it may be null.
		if (newWeapon == null) {
			newWeapon = (WeaponItem)player.InventorySlots.GetItemForSlot(5);
		}
		player.InventorySlots.SetWeapon(newWeapon);
	}

	public void OnPlasmaAmountChange(int plasmaAmount)
	{
		// The label reads the localized "UI/Plasma" text followed by the amount, and its vanishing
		// time is pushed out on every change.
		PlasmaAmountLabel.text = locale.Get("UI/Plasma") + " " + plasmaAmount;
		PlasmaAmountLabel.Visible = true;
		plasmaAmountLabelVanishingTime = Time.time + settings.PlasmaDisplayDuration;
	}

	public void StartPainEffect(Color color, float fadeTime, string maskTextureName = "DefaultMask")
	{
		UIPain painInstance = null;
		// Pain overlays are pooled. The OnFaded handler is attached only at creation and returns
		// the instance to painCache when its fade completes.
		if (painCache.size > 0) {
			painInstance = painCache.Pop();
		} else {
			painInstance = UI.AddUIObject<UIPain>(PainPanel.cachedGameObject, PainPrefab);
			painInstance.OnFaded = 
			(UIPain instance) =>
			{
				painCache.Add(instance);
			};
		}
		painInstance.FadeIn(color, fadeTime, maskTextureName);
	}

	public void StartBlackout(float maxAlpha, float fadeLength, float delayBetweenBlinks, BlackoutTypes blackoutType)
	{
		// VIRUS blackouts use green with the default mask texture; every other type uses black
		// with no mask.
		Color color = blackoutType == BlackoutTypes.VIRUS ? Color.green : Color.black;
		string textureName = blackoutType == BlackoutTypes.VIRUS ? "DefaultMask" : null;
		StartBlackout(maxAlpha, fadeLength, delayBetweenBlinks, color, textureName);
	}

	public void StartBlackout(float maxAlpha, float fadeLength, float delayBetweenBlinks, Color color, string maskTextureName = null)
	{
		bBlackout = true;
		BlackoutTexture.color = color;
		// A null or empty mask name unloads any texture from BlackoutTexture instead of loading
		// one.
		if (maskTextureName != null && maskTextureName.Length > 0) {
			UI.LoadDynamicTexture(BlackoutTexture, "/HUD/" + maskTextureName);
		} else {
			UITexturesManager.Unload(BlackoutTexture);
		}
		blackoutRoutine = DoBlackout(maxAlpha, fadeLength, delayBetweenBlinks);
		// A coroutine cannot be started on an inactive object, so the routine is queued in
		// nonStartedCoroutines instead.
		if (CachedGameObject.activeInHierarchy) {
			StartCoroutine(blackoutRoutine);
		} else {
			nonStartedCoroutines.Enqueue(blackoutRoutine);
		}
	}

	public void StopBlackout(bool bForce = false)
	{
		// Without bForce, clearing bBlackout lets DoBlackout exit at its next check. With bForce,
		// the coroutine and its interpolator stop at once.
		bBlackout = false;
		BlackoutPanel.alpha = 0;
		if (bForce && blackoutRoutine != null) {
			StopCoroutine(blackoutRoutine);
			blackoutRoutine = null;
			blackoutFadeInterpolator.Stop();
		}
	}

	IEnumerator DoBlackout(float maxAlpha, float fadeLength, float delayBetweenBlinks)
	{
		// Each blink fades alpha in to maxAlpha times the interpolator value, waits, then fades it
		// out using one minus that value. The fade duration is recomputed every frame from
		// BlackoutSpeedFactor, so a change in that factor takes effect mid-fade: a fadeLength of 1
		// with a factor of 0.5 gives 0.5 s.
		BlackoutPanel.alpha = 0;
		PlayerData pd = player.PlayerData;
		while (bBlackout) {
			blackoutFadeInterpolator.Duration = fadeLength * pd.BlackoutSpeedFactor;
			blackoutFadeInterpolator.Start();
			while (bBlackout && blackoutFadeInterpolator.IsActive) {
				BlackoutPanel.alpha = maxAlpha * blackoutFadeInterpolator.GetValue(0);
				blackoutFadeInterpolator.Duration = fadeLength * pd.BlackoutSpeedFactor;
				yield return 0;
			}

			yield return new WaitForSeconds(delayBetweenBlinks * pd.BlackoutSpeedFactor);

			blackoutFadeInterpolator.Start();
			while (bBlackout && blackoutFadeInterpolator.IsActive) {
				float factor = 1.0f - blackoutFadeInterpolator.GetValue(0); 
				BlackoutPanel.alpha = maxAlpha * factor;
				blackoutFadeInterpolator.Duration = fadeLength * pd.BlackoutSpeedFactor;
				yield return 0;
			}
			BlackoutPanel.alpha = 0;
		}
	}

	public void KillPlayer(float delay)
	{
		// Only records the time of death; nothing else happens in this method.
		playerDeathTime = Time.time + delay;
	}

	public void OnBeforeItemExpiration(Item item)
	{
		for (int i = 0; i < slotButtons.size; i++) {
			// Belt button i reflects inventory slot 20 + i.
			int itemIndex = 20 + i;
			Item belt = player.InventorySlots.GetItemForSlot(itemIndex);
			if (belt == item) {
				List<Item> beltItems = player.Inventory.GetItemsByID(belt.ID);
				Item newItem = null;
				if (beltItems != null && beltItems.Count > 0) {
					// When the expiring item is on the belt, the first other inventory item with
					// the same ID takes its slot. If there is none, the slot is left as it is.
					for (int j = 0; j < beltItems.Count; j++) {
						Item current = beltItems[j];
						if (current != item) {
							newItem = current;
							break;
						}
					}
				}
				if (newItem != null) {
					player.InventorySlots.RemoveItem(belt);
					player.InventorySlots.InsertItem(newItem, itemIndex);
				}
				break;
			}
		}
	}

	public void UpdateBelt(bool bForceVisibility = false)
	{
		for (int i = 0; i < slotButtons.size; i++) {
			UIBeltButton slotButton = slotButtons.buffer[i];
			Item belt = player.InventorySlots.GetItemForSlot(20 + i);

			// For expiring items, the button shows the instance that expires soonest, and an
			// expiration time of -1 is skipped. For example, a belt item due at 300 is replaced by
			// a copy due at 120.
			if (belt != null && belt.Expires) {
				List<Item> beltItems = player.Inventory.GetItemsByID(belt.ID);
				if (beltItems != null) {
					for (int j = 0; j < beltItems.Count; j++) {
						Item current = beltItems[j];
						if (current.ExpirationTime != -1 && current.ExpirationTime < belt.ExpirationTime) {
							belt = current;
						}
					}
				}
			}

			// Slots are visible when forced, outside story mode, or when the inventory is
			// available. IsClickable is set even on hidden slots.
			slotButton.Visible = bForceVisibility || globalPlayerData.CurrentGameMode != GameModes.STORY || player.PlayerData.IsInventoryAvailable;
			slotButton.IsClickable = belt != null;

			if (slotButton.Visible) {
				bool isBroken = belt != null && belt.IsBroken;
				// Phase 0 means a filled slot and phase 1 an empty one. The text shows the total
				// amount for the ID, such as "x5", and the bar shows durability from 0 to 1.
				slotButton.Phase = (belt != null) ? 0 : 1;
				slotButton.DynamicIcon = (belt != null) ? belt.IconName : null;
				slotButton.CurrentItem = belt;
				UITexture itemIcon = slotButton.GetTexture(0);
				itemIcon.color = isBroken ? uiColors.BrokenItemColor : Color.white;
				slotButton.Text = (belt != null) ? "x" + player.Inventory.GetTotalAmount(belt.ID) : string.Empty;
				slotButton.ProgressBar.Visible = (belt != null && belt.Expires);
				if (slotButton.ProgressBar.Visible) {
					slotButton.ProgressBar.Bar.Phase = isBroken ? 1 : 0;
					slotButton.ProgressBar.SetProgress(belt.CurrentDurabilityFactor, 0, 1, false);
				}
			}
		}
		updateBeltCooldowns();
	}

	void updateBeltCooldowns()
	{
		player.PlayerData.UpdateCooldowns();
		for (int i = 0; i < slotButtons.size; i++) {
			UIBeltButton slotButton = slotButtons.buffer[i];
			if (slotButton.Visible) {
				if (slotButton.CurrentItem != null) {
					RemedyItem remedy = slotButton.CurrentItem.Type == Item.Types.REMEDY ? (RemedyItem)slotButton.CurrentItem : null;
					UITexture itemIcon = slotButton.GetTexture(0);
					itemIcon.color = (remedy != null && remedy.IsBroken) ? uiColors.BrokenItemColor : Color.white;
					if (remedy != null) {
						// Only remedies have cooldowns here. An end time of 0 or more means a
						// cooldown is active, and the fill is the remaining fraction: an end of
						// 110 at Time.time 104 with a 12 s cooldown gives 0.5.
						float endCooldownTime = player.PlayerData.GetItemCooldownEndTime(remedy.ID);
						slotButton.IsDisabled = endCooldownTime >= 0;
						if (slotButton.IsDisabled) {
							UISprite cooldownSprite = slotButton.GetSprite(1);
							cooldownSprite.fillAmount = (endCooldownTime - Time.time) / remedy.CooldownTime;
						}
					} else {
						slotButton.IsDisabled = false;
					}
				} else {
					slotButton.IsDisabled = false;
				}
			}
		}
	}

	public void UpdateHealth()
	{
		// Health is rounded for display, and the label shows "∞" while the player is invulnerable.
		// The critical threshold is checked before the low one; with critical 20 and low 50, a
		// health of 30 gets the low color. God mode always uses the normal color.
		hitPoints = Mathf.RoundToInt(FPSPlayer.Instance.hitPoints);
		PlayerHealthLabel.text = FPSPlayer.Instance.IsInvulnerable ? '∞'.ToString() : hitPoints.ToString();
		if (!FPSPlayer.GodMode && hitPoints <= settings.HUDCriticalPlayerHealthValue) {
			PlayerHealthLabel.color = uiColors.CrititcalPlayerHealthColor;
		} else if (!FPSPlayer.GodMode && hitPoints <= settings.HUDLowPlayerHealthValue) {
			PlayerHealthLabel.color = uiColors.LowPlayerHealthColor;
		} else {
			PlayerHealthLabel.color = uiColors.NormalPlayerHealthColor;
		}
	}

	public void UpdateVirusPercent()
	{
		Debuffs.RadiationController radiationController = Debuffs.RadiationController.Contoroller;
		float radiation = radiationController.CurrentRadiation;
		// Radiation is clamped to the maximum, then located in a band between consecutive change
		// places. The last place below the radiation starts the band, and the next place, or the
		// maximum, ends it.
		if (radiation > radiationController.MaxRadiation) {
			radiation = radiationController.MaxRadiation;
		}

		float startRadiation = 0;
		float endRadiation = 0;
		for (int i = 0; i < radiationController.RadiationChangePlaces.Count; i++) {
			float changePlace = radiationController.RadiationChangePlaces[i];
			if (radiation > changePlace) {
				startRadiation = changePlace;
				endRadiation = i + 1 < radiationController.RadiationChangePlaces.Count ? radiationController.RadiationChangePlaces[i + 1] : radiationController.MaxRadiation;
			} else if (i == 0 && radiation < changePlace) {
				startRadiation = 0;
				endRadiation = changePlace;
				break;
			}
		}
		// The label shows what remains of the current band. For example, with places 30 and 60 and
		// a maximum of 100, radiation 45 falls in 30..60 and shows 50, while 10 falls in 0..30 and
		// shows 67. With no band found (for example, an empty list), the label shows 100.
		float progress = (startRadiation == 0 && endRadiation == 0) ? 0 : (radiation - startRadiation) / (endRadiation - startRadiation);
		PlayerVirusLabel.text = Mathf.RoundToInt(((1 - progress) * 100)).ToString();
	}

	public void UpdateVirusGrade(int grade)
	{
		VirusGradeIcon.Phase = grade;
	}

	public void UpdateMorale(int percent)
	{
		PlayerMoraleLabel.text = percent.ToString();
		// Alias is cleared so the numeric text is shown. The color stays white above the low
		// threshold, and the critical threshold is checked first.
		PlayerMoraleLabel.Alias = null;
		Color color = Color.white;
		if (percent <= settings.HUDCriticalPlayerMoraleValue) {
			color = uiColors.CriticalPlayerMoraleColor;
		} else if (percent <= settings.HUDLowPlayerMoraleValue) {
			color = uiColors.LowPlayerMoraleColor;
		}
		PlayerMoraleLabel.color = color;
	}

	public void UpdateSatiation(int percent)
	{
		PlayerSatiationLabel.text = percent.ToString();
		// Same threshold coloring as UpdateMorale, using the satiation settings and colors.
		PlayerSatiationLabel.Alias = null;
		Color color = Color.white;
		if (percent <= settings.HUDCriticalPlayerSatiationValue) {
			color = uiColors.CriticalPlayerSatiationColor;
		} else if (percent <= settings.HUDLowPlayerSatiationValue) {
			color = uiColors.LowPlayerSatiationColor;
		}
		PlayerSatiationLabel.color = color;
	}

	public void UpdateStamina(int percent)
	{
		PlayerStaminaLabel.text = percent.ToString();
		// The run button shows only with stamina above 0, sprint not disabled and no active
		// movement blocks.
		RunButton.Visible = percent > 0 && !FPSPlayer.Instance.DisfunctionData.DisableSprint && !(player.PlayerData.MovementBlocksCount > 0);
	}

	public void PlayCriticalHealthChangeAnimation()
	{
		// Like the other critical-change animations below, a call while the animation is running
		// is ignored rather than restarting it.
		if (!healthIconSizeInterpolator.IsActive) {
			healthIconSizeInterpolator.Start();
		}
	}

	public void PlayCriticalMoraleChangeAnimation()
	{
		if (!moraleIconSizeInterpolator.IsActive) {
			moraleIconSizeInterpolator.Start();
		}
	}

	public void PlayCriticalSatiationChangeAnimation()
	{
		if (!satiationIconSizeInterpolator.IsActive) {
			satiationIconSizeInterpolator.Start();
		}
	}

	public void PlayCriticalVirusChangeAnimation()
	{
		if (!virusIconSizeInterpolator.IsActive) {
			virusIconSizeInterpolator.Start();
		}
	}
}
