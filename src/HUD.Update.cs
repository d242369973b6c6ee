/*
 * Drives the HUD once per frame, mostly by comparing `Time.time` with timestamp fields that other
 * code sets. A timestamp of zero means nothing is scheduled; when one is reached, its action runs
 * and the field is set back to zero so it fires once. The method also animates the crosshair and
 * popup labels through interpolators, and builds the outburst and security countdown texts on a
 * 0.1-second throttle. It takes items from several queues (messages, delayed popups, delayed 3D
 * labels, quest reports, quest descriptions) in order. Modal dialogs are opened only when no
 * window, animation, controller or pending save report is active, and at most one such dialog
 * opens per frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debuffs;

public partial class HUD : CachedMonoBehaviour
{
	/// <summary>
	/// Each block below checks a timestamp field: zero means idle, a reached time triggers the
	/// action, and the field is then reset to zero so the action does not repeat next frame.
	/// </summary>
	private void Update()
	{
		// The craft loop sound starts only once a `CraftController` exists. `bFirstUpdate` stays
		// set until then, so the check is retried every frame rather than skipped.
		if (bFirstUpdate && CraftController.Instance != null)
		{
			AudioClip randomCraftSound = FPSPlayer.Instance.GetRandomCraftSound();
			if (randomCraftSound != null)
			{
				this.SpecialSoundsSource.loop = true;
				this.SpecialSoundsSource.clip = randomCraftSound;
				this.SpecialSoundsSource.Play();
			}
			bFirstUpdate = false;
		}
		// Hiding the message label schedules the next queued message for one second later. For
		// example, a hide at t=10 lets the next message appear at t=11 at the earliest.
		if (this.messageHideTime > 0f && Time.time >= this.messageHideTime)
		{
			this.MessageLabel.Visible = false;
			this.messageHideTime = 0f;
			this.messageShowTime = Time.time + 1f;
		}
		// Shows only the head of `messagesList`, and only after the label is hidden and the
		// one-second gap has passed, so queued messages appear one at a time.
		if (this.messagesList.size > 0 && !this.MessageLabel.Visible && this.messageShowTime > 0f && Time.time >= this.messageShowTime)
		{
			this.processMessage(this.messagesList.buffer[0]);
			this.messagesList.RemoveAt(0);
			this.messageShowTime = 0f;
		}
		if (this.infoMessageClosureTime != 0f && Time.time >= this.infoMessageClosureTime)
		{
			this.infoMessageClosureTime = 0f;
			this.HideInfoMessage();
		}
		// While the cooldown runs, the second sprite of the fire button is filled by the remaining
		// fraction. For example, with a 2 s cooldown ending at t=12, t=11.5 gives (12 - 11.5) / 2
		// = 0.25. When the time is reached, the button is enabled again.
		if (this.fireButtonCooldownEndTime > 0f)
		{
			if (Time.time >= this.fireButtonCooldownEndTime)
			{
				this.FireButton.IsDisabled = false;
				this.fireButtonCooldownEndTime = 0f;
			}
			else
			{
				UISprite sprite = this.FireButton.GetSprite(1);
				sprite.fillAmount = (this.fireButtonCooldownEndTime - Time.time) / this.fireButtonCooldownTime;
			}
		}
		if (this.saveIndicatorVanishingTime != 0f && Time.time >= this.saveIndicatorVanishingTime)
		{
			this.SaveIndicatorLabel.Visible = false;
			this.SaveIndicatorTexture.Visible = false;
			this.SaveIndicatorOverlayTexture.Visible = false;
			this.saveIndicatorVanishingTime = 0f;
		}
		// The crosshair phase switch is deferred until `crosshairChangeTime`, then applied from
		// `crosshairType`.
		if (this.crosshairChangeTime > 0f && Time.time >= this.crosshairChangeTime)
		{
			this.Crosshair.Phase = (int)this.crosshairType;
			this.crosshairChangeTime = 0f;
		}
		// Linear interpolation from `initialCrosshairPosition` to `targetCrosshairPosition` by the
		// interpolator value. For example, 0.5 places the crosshair at the midpoint.
		if (this.crosshairPositionInterpolator.IsActive)
		{
			float value = this.crosshairPositionInterpolator.GetValue(0f);
			float x = this.initialCrosshairPosition.x + (this.targetCrosshairPosition.x - this.initialCrosshairPosition.x) * value;
			float y = this.initialCrosshairPosition.y + (this.targetCrosshairPosition.y - this.initialCrosshairPosition.y) * value;
			UI.RepositionXY(this.Crosshair, x, y, true);
		}
		// The scheduled death waits until the message label is hidden, so a message on screen
		// finishes first. It then applies 1e9 damage once and clears the schedule.
		if (!this.MessageLabel.Visible && this.playerDeathTime > 0f && Time.time >= this.playerDeathTime)
		{
			FPSPlayer.Instance.ApplyDamage(null, 1E+09f, Debuffs.DamageType.NOTYPE, DeathReason.UNKNOWN, false, CharacterDamage.DamageDirection.UNKNOWN_SIDE, false, new Color?(Color.red));
			this.playerDeathTime = 0f;
		}
		// The security countdown shares `OutburstCountdownLabel` with the outburst countdown. This
		// flag stops the throttled block below from hiding or overwriting the label while a
		// security system is active.
		bool bSecurityCountdownShown = false;
		if (SecuritySystemTrigger.ActiveSecuritySystem != null)
		{
			bSecurityCountdownShown = true;
			this.OutburstCountdownLabel.text = DayController.RSecondsToString(SecuritySystemTrigger.ActiveSecuritySystem.TTL);
			this.OutburstCountdownLabel.Visible = true;
		}
		// The first throwable button is hidden in observer mode. Outside STORY mode it is
		// otherwise shown; in STORY mode it also needs `IsWeaponThrowingAvailable`.
		this.ThrowableButtons[0].Visible = (!FPSPlayer.IsObserverMode && (this.globalPlayerData.CurrentGameMode != GameModes.STORY || this.player.PlayerData.IsWeaponThrowingAvailable));
		// The observer, outburst-warning and outburst-countdown updates run at most every 0.1
		// seconds of game time.
		if (Time.time >= this.outburstRefreshTime)
		{
			this.ObserverTexture.Visible = FPSPlayer.IsObserverMode;
			this.ObserverLabel.Visible = FPSPlayer.IsObserverMode;
			if (FPSPlayer.IsObserverMode)
			{
				float observerSecondsLeft = this.player.PlayerData.ObserverModeEndTime - Time.time;
				this.ObserverLabel.text = DayController.RSecondsToString(observerSecondsLeft);
			}
			this.updateAnomalyOutburst();
			this.outburstRefreshTime = Time.time + 0.1f;
			// The warning is hidden when the controller does not exist, has not started, or is
			// already in an outburst; it is shown only while waiting for one.
			if (!OutburstController.isInstantiated() || !OutburstController.S.IsStarted || OutburstController.S.IsInOutburst)
			{
				this.AnomalyOutburstWarningLabel.Visible = false;
			}
			else
			{
				string warningText = this.locale.Get("UI/HUD/TimeTillAnomalyOutburst", null);
				// Remaining seconds are turned into game days by `DayLength`, then the fractional
				// part is split into hours and minutes. A part that is zero replaces its
				// placeholder with an empty string. For example, `DayLength` 1200 and 1500 s left
				// give 1.25 days: 1 day, then 0.25 × 24 = 6 hours, then 0 minutes, so {m}
				// disappears.
				float unitsLeft = OutburstController.S.SecondsTillOutburst / DayController.S.DayLength;
				int wholeUnitsLeft = Mathf.FloorToInt(unitsLeft);
				warningText = warningText.Replace("{d}", (wholeUnitsLeft <= 0) ? string.Empty : (" " + wholeUnitsLeft + " " + this.locale.Get("UI/HUD/Days", null)));
				unitsLeft = (unitsLeft - wholeUnitsLeft) * 24f;
				wholeUnitsLeft = Mathf.FloorToInt(unitsLeft);
				warningText = warningText.Replace("{h}", (wholeUnitsLeft <= 0) ? string.Empty : (" " + wholeUnitsLeft + " " + this.locale.Get("UI/HUD/Hours", null)));
				unitsLeft = (unitsLeft - wholeUnitsLeft) * 60f;
				wholeUnitsLeft = Mathf.FloorToInt(unitsLeft);
				warningText = warningText.Replace("{m}", (wholeUnitsLeft <= 0) ? string.Empty : (" " + wholeUnitsLeft + " " + this.locale.Get("UI/HUD/Minutes", null)));
				this.AnomalyOutburstWarningLabel.text = warningText;
				this.AnomalyOutburstWarningLabel.Visible = !FPSPlayer.IsObserverMode;
			}
			// Only while an outburst is in progress, the end countdown is shown in game minutes:
			// seconds × 1440 / `DayLength`. For example, 50 s left with `DayLength` 1200 gives 60
			// minutes. The text is still written when seconds are negative, but the label is then
			// hidden.
			if (!bSecurityCountdownShown)
			{
				if (!OutburstController.isInstantiated() || !OutburstController.S.IsStarted || !OutburstController.S.IsInOutburst)
				{
					this.OutburstCountdownLabel.Visible = false;
				}
				else
				{
					this.OutburstCountdownLabel.Visible = (OutburstController.S.OutburstSecondsLeft >= 0f);
					float gameMinutesLeft = OutburstController.S.OutburstSecondsLeft * 24f * 60f / DayController.S.DayLength;
					this.OutburstCountdownLabel.text = string.Concat(new object[]
					{
						this.locale.Get("UI/HUD/TimeTillAnomalyOutburstEnd", null),
						" ",
						Mathf.FloorToInt(gameMinutesLeft),
						" ",
						this.locale.Get("UI/HUD/Minutes", null)
					});
				}
			}
		}
		// Plasma label, task details, throwables list, weapons list, quest list and throw button
		// each follow the same one-shot timestamp pattern.
		if (this.plasmaAmountLabelVanishingTime > 0f && Time.time >= this.plasmaAmountLabelVanishingTime)
		{
			this.PlasmaAmountLabel.Visible = false;
			this.plasmaAmountLabelVanishingTime = 0f;
		}
		if (this.taskDetailsClosureTime != 0f && Time.time >= this.taskDetailsClosureTime)
		{
			this.ActiveTaskCheckButton.IsChecked = false;
			this.taskDetailsClosureTime = 0f;
		}
		if (this.throwablesListShowTime != 0f && Time.time >= this.throwablesListShowTime)
		{
			this.showThrowablesList();
			this.throwablesListShowTime = 0f;
		}
		// Hiding the weapons list is checked before showing it, so if both fall due in the same
		// frame the list ends up shown.
		if (this.weaponsListHideTime != 0f && Time.time >= this.weaponsListHideTime)
		{
			this.hideWeaponsList();
			this.weaponsListHideTime = 0f;
		}
		if (this.weaponsListShowTime != 0f && Time.time >= this.weaponsListShowTime)
		{
			this.showWeaponsList();
			this.weaponsListShowTime = 0f;
		}
		if (this.questsListShowTime != 0f && Time.time >= this.questsListShowTime)
		{
			this.showQuestsList();
			this.questsListShowTime = 0f;
		}
		if (this.nextThrowTime != 0f && Time.time >= this.nextThrowTime)
		{
			this.ThrowableButtons[0].IsClickable = true;
			this.nextThrowTime = 0f;
		}
		// Copies the current weapon's broken state to its button and to the fire button. With no
		// weapon selected, both keep their previous state.
		UIWeaponButton uiweaponButton = this.WeaponButtons[0];
		if (uiweaponButton.CurrentWeapon != null)
		{
			uiweaponButton.IsBroken = uiweaponButton.CurrentWeapon.IsBroken;
			this.FireButton.IsBroken = uiweaponButton.IsBroken;
		}
		// Popup processing waits until the player is initialized.
		// `bRecalculatePopupMessagesTimings` is only cleared inside this block, so a requested
		// recalculation stays pending until then.
		if (FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized)
		{
			// Restarts every active popup's animation and activation time from now. Each element
			// is copied out of the buffer, changed and stored back.
			if (this.bRecalculatePopupMessagesTimings)
			{
				for (int i = 0; i < this.popupMessagesList.size; i++)
				{
					HUD.PopupMessageData value = this.popupMessagesList.buffer[i];
					value.factorInterpolator.Start();
					value.ActivationTime = Time.time;
					this.popupMessagesList.buffer[i] = value;
				}
				this.lastPopupMessageTime = Time.time;
			}
			// Iterates backward so `RemoveAt(i)` does not shift entries that are still to be
			// visited.
			for (int i = this.popupMessagesList.size - 1; i >= 0; i--)
			{
				HUD.PopupMessageData popupMessageData = this.popupMessagesList.buffer[i];
				Vector2 popupPosition = Vector2.zero;
				popupPosition = popupMessageData.PopupLabel.CachedTransform.localPosition;
				float animationFactor = popupMessageData.factorInterpolator.GetValue(0f);
				// Each popup moves from `defaultPopupLabelPos` toward its target by the animation
				// factor. The first three types change only y, up to 416, and keep the label's
				// current x. A type not listed keeps its current position.
				switch (popupMessageData.AnimationType)
				{
				case HUD.PopupMessageAnimationTypes.LEARNED_RECIPE:
				case HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY:
				case HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_TOP:
					popupPosition.y = this.defaultPopupLabelPos.y + (416f - this.defaultPopupLabelPos.y) * animationFactor;
					break;
				case HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_CHARACTERISTICS:
					popupPosition.x = this.defaultPopupLabelPos.x + (this.CharacteristicsTarget.localPosition.x - this.defaultPopupLabelPos.x) * animationFactor;
					popupPosition.y = this.defaultPopupLabelPos.y + (this.CharacteristicsTarget.localPosition.y - this.defaultPopupLabelPos.y) * animationFactor;
					break;
				case HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_MENU:
					popupPosition.x = this.defaultPopupLabelPos.x + (this.MenuTarget.localPosition.x - this.defaultPopupLabelPos.x) * animationFactor;
					popupPosition.y = this.defaultPopupLabelPos.y + (this.MenuTarget.localPosition.y - this.defaultPopupLabelPos.y) * animationFactor;
					break;
				case HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_WEAPON_SELECTOR:
					popupPosition.x = this.defaultPopupLabelPos.x + (this.WeaponSelectorTarget.localPosition.x - this.defaultPopupLabelPos.x) * animationFactor;
					popupPosition.y = this.defaultPopupLabelPos.y + (this.WeaponSelectorTarget.localPosition.y - this.defaultPopupLabelPos.y) * animationFactor;
					break;
				case HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_PLACEHOLDER_MENU:
					popupPosition.x = this.defaultPopupLabelPos.x + (this.ConstructionMenuTarget.localPosition.x - this.defaultPopupLabelPos.x) * animationFactor;
					popupPosition.y = this.defaultPopupLabelPos.y + (this.ConstructionMenuTarget.localPosition.y - this.defaultPopupLabelPos.y) * animationFactor;
					break;
				}
				// A finished animation first triggers its follow-up effect. The label is then
				// hidden with its icons, returned to `cachedPopupLabelsList` for reuse, and
				// dropped from the active list.
				if (!popupMessageData.factorInterpolator.IsActive)
				{
					// The inventory button animation starts only if the button is visible and that
					// animation is not already running.
					if (popupMessageData.AnimationType == HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY && this.InventoryButton.Visible && !this.inventoryButtonInterpolator.IsActive)
					{
						this.inventoryButtonInterpolator.Start();
					}
					else if (popupMessageData.AnimationType == HUD.PopupMessageAnimationTypes.LEARNED_RECIPE)
					{
						// A highlight on the recipes button is added only when no highlight exists
						// yet, then the recipes button animation starts if idle.
						if (UIHilight.Instance == null)
						{
							UIHilight.AddToScene(QuestTaskDescriptor.UIHilightedElementTypes.HUD_RECIPES_BUTTON, QuestTaskDescriptor.UIHilightTypes.BOTTOM, -1, 5f);
						}
						if (!this.recipesButtonInterpolator.IsActive)
						{
							this.recipesButtonInterpolator.Start();
						}
					}
					popupMessageData.PopupLabel.Visible = false;
					popupMessageData.PopupLabel.BackgroundIcon.Visible = false;
					popupMessageData.PopupLabel.OverlayIcon.Visible = false;
					this.cachedPopupLabelsList.Add(popupMessageData.PopupLabel);
					this.popupMessagesList.RemoveAt(i);
				}
				else
				{
					Useful.RepositionXY(popupMessageData.PopupLabel.CachedTransform, popupPosition.x, popupPosition.y, true);
				}
			}
			// On recalculation, all delayed popups are copied out and the queue is cleared before
			// they are replayed with the final argument true. Anything `ShowPopupMessage` adds to
			// the queue during the replay is therefore not processed again in the same loop.
			if (this.bRecalculatePopupMessagesTimings)
			{
				List<HUD.DelayedPopupMessageData> list = new List<HUD.DelayedPopupMessageData>();
				for (int i = 0; i < this.delayedPopupMessages.size; i++)
				{
					list.Add(this.delayedPopupMessages[i]);
				}
				this.delayedPopupMessages.Clear();
				for (int i = 0; i < list.Count; i++)
				{
					HUD.DelayedPopupMessageData delayedPopupMessageData = list[i];
					this.ShowPopupMessage(delayedPopupMessageData.animationType, delayedPopupMessageData.message, delayedPopupMessageData.TTL, delayedPopupMessageData.color, delayedPopupMessageData.iconFolder, delayedPopupMessageData.iconName, delayedPopupMessageData.backgroundSpriteName, delayedPopupMessageData.overlaySpriteName, delayedPopupMessageData.AlignType, true);
				}
			}
			else
			{
				// Otherwise only delayed popups whose activation time has passed are shown,
				// iterating backward so removals are safe.
				for (int i = this.delayedPopupMessages.size - 1; i >= 0; i--)
				{
					HUD.DelayedPopupMessageData delayedPopupMessageData = this.delayedPopupMessages.buffer[i];
					if (Time.time >= delayedPopupMessageData.activationTime)
					{
						this.ShowPopupMessage(delayedPopupMessageData.animationType, delayedPopupMessageData.message, delayedPopupMessageData.TTL, delayedPopupMessageData.color, delayedPopupMessageData.iconFolder, delayedPopupMessageData.iconName, delayedPopupMessageData.backgroundSpriteName, delayedPopupMessageData.overlaySpriteName, delayedPopupMessageData.AlignType, false);
						this.delayedPopupMessages.RemoveAt(i);
					}
				}
			}
			this.bRecalculatePopupMessagesTimings = false;
		}
		this.updateVanishingCraftShortcuts(null);
		// Delayed 3D labels are shown once their activation time passes and are removed in the
		// same backward pass.
		for (int i = this.delayed3DLabelsList.size - 1; i >= 0; i--)
		{
			HUD.Delayed3DLabel delayed3DLabel = this.delayed3DLabelsList.buffer[i];
			if (Time.time >= delayed3DLabel.activationTime)
			{
				this.Show3DLabel(delayed3DLabel.hostPosition, delayed3DLabel.hostHeight, delayed3DLabel.text, delayed3DLabel.color, 0f, delayed3DLabel.bTopMost);
				this.delayed3DLabelsList.RemoveAt(i);
			}
		}
		if (this.activeTask != null)
		{
			// For LEARN_RECIPE tasks, the progress background shows only when progress is required
			// and the completion icon is hidden. HOLD_OUT progress is refreshed only while its
			// label is visible.
			if (this.activeTask.Type == TaskTypes.LEARN_RECIPE)
			{
				bool bProgressRequired = this.activeTask != null && this.activeTask.IsProgressRequired();
				this.ActiveTaskProgressBackground.Visible = (bProgressRequired && !this.ActiveTaskCompletionIcon.Visible);
				this.ActiveTaskProgressLabel.Visible = bProgressRequired;
				this.updateTaskProgress();
			}
			else if (this.ActiveTaskProgressLabel.Visible && this.activeTask.Type == TaskTypes.HOLD_OUT)
			{
				this.updateTaskProgress();
			}
		}
		if (this.SaveIndicatorTexture.Visible)
		{
			// Uses `unscaledDeltaTime`, so the save indicator keeps rotating while `timeScale` is
			// zero. The angle decreases by 100 degrees per real second.
			this.saveIndicatorDegrees -= Time.unscaledDeltaTime * 100f;
			Useful.SetRotationZ(this.SaveIndicatorTexture.cachedTransform, this.saveIndicatorDegrees);
		}
		this.updateHUDAnimations();
		// The pause text shows when time is stopped. In observer mode with time running, the
		// resurrection text is used instead.
		bool bShowPauseLabel = Time.timeScale == 0f || FPSPlayer.IsObserverMode;
		if (bShowPauseLabel)
		{
			this.PauseLabel.text = this.locale.Get((Time.timeScale == 0f) ? "UI/Global/Pause" : "UI/Resurrection", null);
		}
		this.PauseLabel.Visible = bShowPauseLabel;
		// The durability bar shows only with a weapon selected, with durability mapped over 0–1.
		// Phase 1 is used when the weapon is broken.
		this.SelectedWeaponDurabilityProgressBar.Visible = !(this.WeaponButtons[0].CurrentWeapon == null);
		if (this.SelectedWeaponDurabilityProgressBar.Visible)
		{
			this.SelectedWeaponDurabilityProgressBar.SetProgress(this.WeaponButtons[0].CurrentWeapon.Durability, 0f, 1f, false);
			this.SelectedWeaponDurabilityProgressBar.Bar.Phase = ((!this.WeaponButtons[0].CurrentWeapon.IsBroken) ? 0 : 1);
		}
		this.updateActiveTask();
		this.updateArrowIndicators();
		this.updateAnomalyIndicators();
		this.updateBeltCooldowns();
		this.updateClickerNotifications();
		this.updateCompass();
		this.updateCrosshair();
		this.updateDamageMarks();
		this.updateRadiationShelterNotifications();
		this.updateConstructionIndicators();
		this.updateFishingMiniGame();
		this.updateMobIndicators();
		this.updateStatus();
		this.updateTargets();
		this.updatePickupButton();
		this.checkRecipes();
		this.determineNearbyConstruction();
		this.updateNightMessage();
		// Quest reports wait until no window, window animation, QTE, craft or placement
		// controller, and no save or IAP report is active. Completions are reported before
		// delivery starts, and at most one report is handled per frame.
		if (this.completedQuestTasksWhichNeedReporting.size > 0 || this.questTasksWhichNeedDeliveryStartReporting.size > 0)
		{
			if (!UIWindowsManager.IsAnimating && UIWindowsManager.TopWindow == null && UIWindowsManager.IsStackEmpty && QTEController.Instance == null && CraftController.Instance == null && PlaceholderPlacementController.Instance == null && !FPSPlayer.ReportCorruptedGlobalSave && !FPSPlayer.ReportCorruptedSave && !FPSPlayer.ReportSaveVersionsMismatch && !FPSPlayer.ReportSuccessfulIAPTransactionsRecovery && !FPSPlayer.ReportFailedIAPTransactionsRecovery)
			{
				bool bIsCompletion = this.completedQuestTasksWhichNeedReporting.size > 0;
				QuestTaskData questTask = bIsCompletion ? this.completedQuestTasksWhichNeedReporting[0] : this.questTasksWhichNeedDeliveryStartReporting[0];
				QuestTaskDescriptor questDescriptor = QuestTasksSettings.S.GetQuestDescriptor(questTask.ID);
				bool bShowReport = true;
				// `DeactivationTime` is measured in `realtimeSinceStartup`. A completed task whose
				// time has not yet passed is held back, and this covers the wait for its
				// completion sound.
				if (bIsCompletion && questTask != null && questTask.DeactivationTime > 0f && Time.realtimeSinceStartup < questTask.DeactivationTime)
				{
					bShowReport = false;
				}
				// The first time a completion with a sound is seen (`DeactivationTime` 0), the
				// sound plays and the report is delayed by the clip length. If the clip fails to
				// load, the error is logged and the report goes ahead at once.
				if (bIsCompletion && questDescriptor != null && questDescriptor.CompletionSoundPath.Length > 0 && questTask.DeactivationTime == 0f)
				{
					AudioClip clip = Resources.Load<AudioClip>(questDescriptor.CompletionSoundPath);
					if (clip != null)
					{
						NGUITools.PlaySound(clip, 1f);
						questTask.DeactivationTime = Time.realtimeSinceStartup + clip.length;
						bShowReport = false;
					}
					else
					{
						Debug.LogError("Failed to load audio clip " + questDescriptor.CompletionSoundPath + "!");
					}
				}
				// Completed generated quests are not shown as an info box; the branch further down
				// handles them.
				if (bShowReport && bIsCompletion && questTask != null && questTask.IsGeneratedQuest)
				{
					bShowReport = false;
				}
				if (bShowReport)
				{
					// The locale key has the form "QuestTasks/<identifier>/CompletionMessage" or
					// ".../DeliveryMessage".
					string key = string.Concat(new object[]
					{
						"QuestTasks/",
						QuestTaskIdentifiers.S.GetValue(questTask.ID),
						bIsCompletion ? "/CompletionMessage" : "/DeliveryMessage"
					});
					// An info box is used only when the localized text exists and is non-empty.
					// For a completion, the log receives the description, the delivery message if
					// it has text, and the conclusion, in that order.
					if (this.locale.ContainsKey(key) && this.locale.Get(key, null).Length > 0)
					{
						if (bIsCompletion)
						{
							this.player.PlayerData.RegisterLogEntry(Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_DESCRIPTION, questTask.ID);
							string deliveryMessageKey = "QuestTasks/" + QuestTaskIdentifiers.S.GetValue(questTask.ID) + "/DeliveryMessage";
							if (this.locale.ContainsKey(deliveryMessageKey) && this.locale.Get(deliveryMessageKey, null).Length > 0)
							{
								this.player.PlayerData.RegisterLogEntry(Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_DELIVERY_MESSAGE, questTask.ID);
							}
							this.player.PlayerData.RegisterLogEntry(Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_CONCLUSION, questTask.ID);
						}
						UIInfoBoxSettings uiinfoBoxSettings = new UIInfoBoxSettings();
						string messageTitle = string.Empty;
						// A non-empty formatted title is followed by a blank line before the
						// message body.
						if (questTask.Title.Length > 0)
						{
							messageTitle = string.Format(this.locale.Get(bIsCompletion ? "UI/CompletedQuestMessageTitle" : "UI/QuestDeliveryMessageTitle", null), questTask.Title);
							if (messageTitle.Length > 0)
							{
								messageTitle += "\n\n";
							}
						}
						uiinfoBoxSettings.MessageType = Helper.MessageTypes.QUEST;
						uiinfoBoxSettings.BackgroundType = (bIsCompletion ? UIInfoBox.BackgroundTypes.QUEST_COMPLETION : UIInfoBox.BackgroundTypes.QUEST_MESSAGE);
						// Literal backslash-n sequences in the localized text become real line
						// breaks.
						uiinfoBoxSettings.Message = messageTitle + this.locale.Get(key, null).Replace("\\n", "\n");
						uiinfoBoxSettings.ButtonText = this.locale.Get("UI/Global/Ok", null);
						if (questDescriptor != null && questDescriptor.MessageIconPath.Length > 0)
						{
							uiinfoBoxSettings.CustomIconPostfix = "/" + questDescriptor.MessageIconPath;
						}
						if (bIsCompletion)
						{
							// For completions, pressing OK opens the completion window, and quest
							// dialogs are embedded in the same box.
							uiinfoBoxSettings.OnButtonClick = delegate()
							{
								this.showQuestTaskCompletionWindow(questTask);
							};
							this.embedQuestDialogs(uiinfoBoxSettings, questDescriptor, questTask, false);
						}
						UIInfoBox.Show(uiinfoBoxSettings, null);
					}
					else if (bIsCompletion)
					{
						this.player.PlayerData.RegisterLogEntry(Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_DESCRIPTION, questTask.ID);
						string deliveryMessageKey = "QuestTasks/" + QuestTaskIdentifiers.S.GetValue(questTask.ID) + "/DeliveryMessage";
						if (this.locale.ContainsKey(deliveryMessageKey) && this.locale.Get(deliveryMessageKey, null).Length > 0)
						{
							this.player.PlayerData.RegisterLogEntry(Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_DELIVERY_MESSAGE, questTask.ID);
						}
						this.showQuestTaskCompletionWindow(questTask);
					}
					if (bIsCompletion)
					{
						this.completedQuestTasksWhichNeedReporting.RemoveAt(0);
					}
					else
					{
						this.questTasksWhichNeedDeliveryStartReporting.RemoveAt(0);
					}
				}
				else if (questTask.IsGeneratedQuest)
				{
					this.completedQuestTasksWhichNeedReporting.RemoveAt(0);
					this.OnPlayerAbandonedSecondaryQuestTask(questTask);
					ContractWindow.Contract = questTask;
					ContractWindow.Mode = ContractWindow.Modes.COMPLETION;
					UIWindowsManager.OpenWindow<ContractWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE, null, false);
				}
			}
		}
		// Optional quests queued for completion are all completed in one pass, and then the queue
		// is cleared.
		for (int i = 0; i < this.optionalQuestsWhichNeedCompletion.size; i++)
		{
			this.player.tasksManager.CompleteQuestTask(this.optionalQuestsWhichNeedCompletion.buffer[i]);
		}
		this.optionalQuestsWhichNeedCompletion.Clear();
		// The head of the list is removed only when `showQuestTaskDescription` returns true;
		// otherwise it is retried next frame. Quest messages follow the same rule.
		if (this.nonShownQuestTasksList.size > 0 && this.showQuestTaskDescription(this.nonShownQuestTasksList[0]))
		{
			this.nonShownQuestTasksList[0].ShowUnlockedRecipes = false;
			this.nonShownQuestTasksList.RemoveAt(0);
		}
		if (this.questMessagesList.size > 0)
		{
			HUD.QuestMessageData questMessageData = this.questMessagesList.buffer[0];
			if (this.showQuestMessage(questMessageData.Message, questMessageData.bUseInfoBox, false))
			{
				this.questMessagesList.RemoveAt(0);
			}
		}
		// While an info message is visible, the badge shows how many more are queued and is hidden
		// at zero.
		if (this.InfoMessageLabel.Visible)
		{
			int queuedInfoMessagesCount = this.getQueuedInfoMessagesCount();
			this.InfoMessageQueueLabel.Visible = (queuedInfoMessagesCount > 0);
			this.InfoMessageQueueLabelBackground.Visible = (queuedInfoMessagesCount > 0);
			this.InfoMessageQueueLabel.text = queuedInfoMessagesCount.ToString();
		}
		// Only the first matching branch runs per frame, so at most one dialog opens. The IAP
		// flags are left out of this gate because they are handled by branches inside it.
		if (!UIWindowsManager.IsAnimating && UIWindowsManager.TopWindow == null && UIWindowsManager.IsStackEmpty && QTEController.Instance == null && CraftController.Instance == null && PlaceholderPlacementController.Instance == null && !FPSPlayer.ReportCorruptedGlobalSave && !FPSPlayer.ReportCorruptedSave && !FPSPlayer.ReportSaveVersionsMismatch)
		{
			// The rating prompt appears on `RatingWindowDay` until the game is marked rated.
			// Either button marks it rated, and Rate also sends `AppID` to the review app.
			if (!this.globalPlayerData.HasPlayerRatedGame && this.player.PlayerData.Day == this.settings.RatingWindowDay)
			{
				UIInfoBoxSettings ratingBoxSettings = new UIInfoBoxSettings();
				ratingBoxSettings.Mode = UIMessageBox.Modes.YES_NO;
				ratingBoxSettings.BackgroundType = UIInfoBox.BackgroundTypes.RATING;
				ratingBoxSettings.Message = this.locale.Get("UI/GameRating/Description", null);
				ratingBoxSettings.ButtonText = this.locale.Get("UI/GameRating/Later", null);
				ratingBoxSettings.RightButtonText = this.locale.Get("UI/GameRating/Rate", null);
				ratingBoxSettings.OnButtonClick = delegate()
				{
					this.globalPlayerData.HasPlayerRatedGame = true;
				};
				ratingBoxSettings.OnRightButtonClick = delegate()
				{
					this.globalPlayerData.HasPlayerRatedGame = true;
					NativePlugin.SendToReviewApp(this.settings.AppID);
				};
				UIInfoBox.Show(ratingBoxSettings, null);
			}
			else if (FPSPlayer.ReportSuccessfulIAPTransactionsRecovery)
			{
				// Each IAP flag is cleared only in the box's callback, so the message is shown
				// again on later frames until that callback runs.
				UI.ShowSimpleMessageBox(this.locale.Get("UI/IAP/SuccessfullyRestoredTransactions", null), UIMessageBox.BackgroundTypes.DEFAULT, delegate
				{
					FPSPlayer.ReportSuccessfulIAPTransactionsRecovery = false;
				});
			}
			else if (FPSPlayer.ReportFailedIAPTransactionsRecovery)
			{
				UI.ShowSimpleMessageBox(this.locale.Get("UI/IAP/FailedToRestoreTransactions", null), UIMessageBox.BackgroundTypes.SUICIDE, delegate
				{
					FPSPlayer.ReportFailedIAPTransactionsRecovery = false;
				});
			}
			else if (this.globalPlayerData.CurrentGameMode == GameModes.STORY2 && this.player.PlayerData.STORY2HouseQuestsReportTime > 0f && Time.time >= this.player.PlayerData.STORY2HouseQuestsReportTime)
			{
				string messageKey = "UI/OptionalQuests/HouseQuestsActivated";
				Helper.MessageTypes type = Helper.MessageTypes.LIGHTBULB;
				UI.ShowSimpleInfoBox(this.locale.Get(messageKey, null), type, UIInfoBox.BackgroundTypes.QUEST_COMPLETION);
				this.player.PlayerData.RegisterLogEntry(type, LogEntry.EntryTypes.HELPER_MESSAGE, messageKey);
				this.player.PlayerData.STORY2HouseQuestsReportTime = 0f;
			}
			else if (this.globalPlayerData.CurrentGameMode == GameModes.STORY2 && this.player.PlayerData.STORY2SparksQuestsReportTime > 0f && Time.time >= this.player.PlayerData.STORY2SparksQuestsReportTime)
			{
				string messageKey = "UI/OptionalQuests/SparksQuestsActivated";
				Helper.MessageTypes type = Helper.MessageTypes.LIGHTBULB;
				UI.ShowSimpleInfoBox(this.locale.Get(messageKey, null), type, UIInfoBox.BackgroundTypes.QUEST_COMPLETION);
				this.player.PlayerData.RegisterLogEntry(type, LogEntry.EntryTypes.HELPER_MESSAGE, messageKey);
				this.player.PlayerData.STORY2SparksQuestsReportTime = 0f;
			}
			else if (this.beltItemInfoShowTime != 0f && Time.time >= this.beltItemInfoShowTime)
			{
				if (this.pressedBeltButton != null && this.pressedBeltButton.CurrentItem != null)
				{
					UI.ShowItemInformationWindow(this.pressedBeltButton.CurrentItem);
				}
				this.beltItemInfoShowTime = 0f;
				this.pressedBeltButton = null;
			}
			else if (this.timeIndicatorShowTime != 0f && Time.time >= this.timeIndicatorShowTime)
			{
				UI.ShowSimpleMessageBox(this.locale.Get("UI/TimeIndicatorInfo", null), UIMessageBox.BackgroundTypes.DEFAULT, null);
				this.timeIndicatorShowTime = 0f;
			}
			else if (this.healthCharacteristicInfoShowTime != 0f && Time.time >= this.healthCharacteristicInfoShowTime)
			{
				UI.ShowSimpleMessageBox(this.locale.Get("UI/CharacteristicsInfo/Health", null), UIMessageBox.BackgroundTypes.DEFAULT, null);
				this.healthCharacteristicInfoShowTime = 0f;
			}
			else if (this.satiationCharacteristicInfoShowTime != 0f && Time.time >= this.satiationCharacteristicInfoShowTime)
			{
				UI.ShowSimpleMessageBox(this.locale.Get("UI/CharacteristicsInfo/Satiation", null), UIMessageBox.BackgroundTypes.DEFAULT, null);
				this.satiationCharacteristicInfoShowTime = 0f;
			}
			else if (this.moraleCharacteristicInfoShowTime != 0f && Time.time >= this.moraleCharacteristicInfoShowTime)
			{
				UI.ShowSimpleMessageBox(this.locale.Get("UI/CharacteristicsInfo/Morale", null), UIMessageBox.BackgroundTypes.DEFAULT, null);
				this.moraleCharacteristicInfoShowTime = 0f;
			}
			else if (this.staminaCharacteristicInfoShowTime != 0f && Time.time >= this.staminaCharacteristicInfoShowTime)
			{
				UI.ShowSimpleMessageBox(this.locale.Get("UI/CharacteristicsInfo/Stamina", null), UIMessageBox.BackgroundTypes.DEFAULT, null);
				this.staminaCharacteristicInfoShowTime = 0f;
			}
			else if (this.virusCharacteristicInfoShowTime != 0f && Time.time >= this.virusCharacteristicInfoShowTime)
			{
				// The radiation info key ends with the current `RadiationDamage.curRadationState`
				// value.
				UI.ShowSimpleMessageBox(this.locale.Get("UI/CharacteristicsInfo/Radiation/" + RadiationDamage.curRadationState, null), UIMessageBox.BackgroundTypes.DEFAULT, null);
				this.virusCharacteristicInfoShowTime = 0f;
			}
			else
			{
				// When no dialog is due, the four menu toggle buttons are unchecked every frame.
				this.GlobalTasksButton.IsChecked = false;
				this.InventoryButton.IsChecked = false;
				this.SettingsButton.IsChecked = false;
				this.StoreButton.IsChecked = false;
			}
		}
	}
}
