/*
 * Refresh routines for the HUD that read game state (player stats, day clock, nearby constructions
 * and NPCs, tracked targets, pickup objects) and rewrite the matching UI widgets. Animated widgets
 * are driven by interpolators: each routine checks IsActive, samples GetValue and maps the sample
 * onto alpha, size or position. Pooled indicators (constructions, mobs) are claimed from index 0
 * through a running counter, and every slot past the counter is hidden afterwards, so a pass that
 * shows nothing hides the whole pool. The routines share state only through the class's fields,
 * such as interpolators, reusable lists, timers and the last picked object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class HUD : CachedMonoBehaviour
{
	/// <summary>
	/// Scale-pop animations for icons and buttons. IsActive is checked again after GetValue, so if
	/// the interpolator has finished by then the scale is forced to 1 and the widget lands exactly
	/// on its default size instead of the last sampled value.
	/// </summary>
	void updateHUDAnimations()
	{
		if (healthIconSizeInterpolator.IsActive)
		{
			float value = healthIconSizeInterpolator.GetValue();
			if (!healthIconSizeInterpolator.IsActive)
				value = 1f;
			// Example: a default width of 64 and a sample of 1.25 give RoundToInt(80.0) = 80.
			HealthIcon.width = Mathf.RoundToInt(defaultHealthIconSize.x * value);
			HealthIcon.height = Mathf.RoundToInt(defaultHealthIconSize.y * value);
		}
		if (moraleIconSizeInterpolator.IsActive)
		{
			float value = moraleIconSizeInterpolator.GetValue();
			if (!moraleIconSizeInterpolator.IsActive)
				value = 1f;
			MoraleIcon.width = Mathf.RoundToInt(defaultMoraleIconSize.x * value);
			MoraleIcon.height = Mathf.RoundToInt(defaultMoraleIconSize.y * value);
		}
		if (satiationIconSizeInterpolator.IsActive)
		{
			float value = satiationIconSizeInterpolator.GetValue();
			if (!satiationIconSizeInterpolator.IsActive)
				value = 1f;
			SatiationIcon.width = Mathf.RoundToInt(defaultSatiationIconSize.x * value);
			SatiationIcon.height = Mathf.RoundToInt(defaultSatiationIconSize.y * value);
		}
		if (virusIconSizeInterpolator.IsActive)
		{
			float value = virusIconSizeInterpolator.GetValue();
			if (!virusIconSizeInterpolator.IsActive)
                value = 1f;
			VirusIcon.width = Mathf.RoundToInt(defaultVirusIconSize.x * value);
			VirusIcon.height = Mathf.RoundToInt(defaultVirusIconSize.y * value);
		}
		if (inventoryButtonInterpolator.IsActive)
		{
            float value = inventoryButtonInterpolator.GetValue();
			// For the buttons only texture 0 of the button is resized, not the button itself.
			UITexture texture = InventoryButton.GetTexture(0);
			if (!inventoryButtonInterpolator.IsActive)
				value = 1f;
			texture.width = Mathf.RoundToInt(defaultInventoryButtonDynamicTextureSize.x * value);
			texture.height = Mathf.RoundToInt(defaultInventoryButtonDynamicTextureSize.y * value);
		}
		if (recipesButtonInterpolator.IsActive)
		{
			float value = recipesButtonInterpolator.GetValue();
			UITexture texture = StoreButton.GetTexture(0);
			if (!recipesButtonInterpolator.IsActive)
				value = 1f;
			texture.width = Mathf.RoundToInt(defaultRecipesButtonDynamicTextureSize.x * value);
			texture.height = Mathf.RoundToInt(defaultRecipesButtonDynamicTextureSize.y * value);
		}
		if (tasksButtonInterpolator.IsActive)
		{
			float value = tasksButtonInterpolator.GetValue();
			UITexture texture = GlobalTasksButton.GetTexture(0);
			if (!tasksButtonInterpolator.IsActive)
				value = 1f;
			texture.width = Mathf.RoundToInt(defaultTasksButtonDynamicTextureSize.x * value);
			texture.height = Mathf.RoundToInt(defaultTasksButtonDynamicTextureSize.y * value);
		}
		if(timeIndicatorInterpolator.IsActive)
		{
			float value = timeIndicatorInterpolator.GetValue();
			if(!timeIndicatorInterpolator.IsActive)
				value = 1f;
			// Background and arrow share one interpolator, so the whole time indicator scales as
			// one piece.
			TimeIndicatorBackground.width = Mathf.RoundToInt(defaultTimeIndicatorBackgroundTextureSize.x * value);
   	    	TimeIndicatorBackground.height = Mathf.RoundToInt(defaultTimeIndicatorBackgroundTextureSize.y * value);
			TimeIndicatorArrow.width = Mathf.RoundToInt(defaultTimeIndicatorArrowTextureSize.x * value);
   	        TimeIndicatorArrow.height = Mathf.RoundToInt(defaultTimeIndicatorArrowTextureSize.y * value);
		}
        // Queued coroutines are drained here; each one is dequeued and started once, and the queue
        // is left empty.
        while(nonStartedCoroutines.Count > 0)
            StartCoroutine(nonStartedCoroutines.Dequeue());
	}

	/// <summary>
	/// Writes the localized day label, with {x} replaced by the player's day number, and turns the
	/// time arrow.
	/// </summary>
	void updateAnomalyOutburst()
	{
		if (DayController.S != null)
		{
			string formatStr = "UI/HUD/TheDay";
			float minutes = DayController.S.curMinutes;
			float totalSecondsFromMidnight = 0f;
			if (minutes >= 0f)
			{
				// curMinutes is passed to FromSeconds, and only the Minutes and Seconds components
				// are kept. Example: 600 gives 10 min 0 s, so 600 seconds.
				TimeSpan timeFromMidnight = TimeSpan.FromSeconds(minutes);
				totalSecondsFromMidnight = timeFromMidnight.Minutes * 60f + timeFromMidnight.Seconds;
				AnomalyOutburstLabel.text = locale.Get(formatStr).Replace("{x}", player.PlayerData.Day.ToString());
			}
			else
			{
				// A negative clock clears the label and leaves totalSecondsFromMidnight at 0, so
				// the arrow rests at 90 degrees.
				AnomalyOutburstLabel.text = string.Empty;
			}
			// Continuing the example: 600 / 1440 = 0.4167, times 360 is 150 degrees, and the arrow
			// is set to 90 - 150 = -60. The clamp caps anything at or above 1440 at a full turn.
			float angle = Mathf.Clamp01(totalSecondsFromMidnight / 1440f) * 360f;
			Useful.SetRotationZ(TimeIndicatorArrow.cachedTransform, 90f - angle);
        }
		else
		{
			// With no DayController the arrow returns to the same 90-degree rest pose as a zero
			// clock.
			Useful.SetRotationZ(TimeIndicatorArrow.cachedTransform, 90f);
			AnomalyOutburstLabel.text = string.Empty;
		}
	}

	void updateCompass()
	{
		float z;

		// With radar disabled the compass gets a new random angle on every call. Otherwise it
		// counter-rotates by the player's yaw.
		if (player.PlayerData.DisableRadar)
			z = UnityEngine.Random.Range(0f, 360f);
		else
			z = -FPSPlayer.Instance.CachedTransform.eulerAngles.y;

		Useful.SetRotationZ(Compass.cachedTransform, z);
	}

	private void updateCrosshair()
	{
        	// A delayed crosshair animation fires once, when its scheduled time is reached.
        	// Resetting the time to 0 marks that nothing is pending.
        	if (delayedCrosshairAnimationTime > 0.0f && Time.time >= delayedCrosshairAnimationTime)
        	{
			AnimateCrosshair(delayedCrosshairAnimationStretchMode, 0.0f);
			delayedCrosshairAnimationTime = 0.0f;
        	}

        	if (crosshairInterpolator.IsActive)
            		CrosshairScaleFactor = crosshairInterpolator.GetValue();
	}

	void updateConstructionIndicators()
	{
		int usedConstrIndicators = 0;
		// Each construction type's getter appends its instances that fall between the squared min
		// and max distances. Each shown entry consumes one pooled indicator through
		// usedConstrIndicators.
		if (!player.PlayerData.DisableRadar)
		{
			constructionsList.Clear();
			Anvil.GetAnvils(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			Campfire.GetCampfires(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			Fireplace.GetFireplaces(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			Fumatory.GetFumatories(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			PotStill.GetPotStills(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			Sanctuary.GetSanctuaries(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			SpawnerConstruct.GetSpawnerConstructs(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			Stove.GetStoves(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			TrapTrigger.GetTraps(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			Turret.GetTurrets(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			WarehouseTrigger.GetWarehouses(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			Workbench.GetWorkbenches(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			for (int i = 0; i < constructionsList.size; i++)
				showConstructionIndicator(constructionsList.buffer[i], ref usedConstrIndicators);
		}
		// Every pooled indicator past the used count is hidden. With radar disabled the count
		// stays 0, so all of them are hidden.
		for (; usedConstrIndicators < constructionIndicatorsList.size; ++usedConstrIndicators)
			constructionIndicatorsList.buffer[usedConstrIndicators].Visible = false;
	}

	void updateFishingMiniGame()
	{
		// The slider ping-pongs over the fishing background. Every fishingSliderTime seconds the
		// timer restarts and the direction flips.
		if (!bFishing)
			return;

		if (Time.time - fishingSliderStartTime > fishingSliderTime)
		{
			fishingSliderStartTime = Time.time;
			bReverseFishingSlider = !bReverseFishingSlider;
		}

		float currentTimeFactor = (Time.time - fishingSliderStartTime) / fishingSliderTime;

		// Example: background centred at 0 with height 400 and slider height 40 give top 180 and
		// bottom 180 - 400 + 40 = -180. A factor of 0.25 moving down puts the slider at 180 - 360
		// * 0.25 = 90.
		float topPos = FishCatchingBackground.cachedTransform.localPosition.y + FishCatchingBackground.height / 2 - FishCatchingSlider.height / 2;
		float bottomPos = topPos - FishCatchingBackground.height + FishCatchingSlider.height;

		float yPos   = bReverseFishingSlider ? (bottomPos + (topPos - bottomPos) * currentTimeFactor) : 
			topPos - (topPos - bottomPos) * currentTimeFactor;

		UI.RepositionY(FishCatchingSlider, yPos);
	}

	void updateMobIndicators()
	{
		// Rebuilt at most once per 0.1 seconds of game time.
		if (Time.time >= nextMobIndicatorsUpdateTime)
		{
			int usedMobIndicators = 0;
			if (!player.PlayerData.DisableRadar)
			{
				nearbyMobsList.Clear();
				// Both AI systems append into the same cleared list, so their NPCs share one
				// indicator pool.
				AI.GetNPCSNearPlayer(sqrMobIndicatorMaxDistance, true, ref nearbyMobsList);
				BetterAI.GetNPCSNearPlayer(sqrMobIndicatorMaxDistance, true, ref nearbyMobsList);
				for (int i = 0; i < nearbyMobsList.size; i++)
				{
					NearbyMobData data = nearbyMobsList.buffer[i];
					showMobIndicator(null, data.Trans, data.State, data.SquareDistance, false, ref usedMobIndicators);
				}
				for (int i = 0; i < rangedMobIndicatorsList.size; i++)
				{
					RangedMobData data = rangedMobIndicatorsList.buffer[i];
					if (data.Interpolator.IsActive)
					{
						// Ranged attackers keep their own dedicated indicator, which fades out as
						// 1 minus the interpolator value.
						showMobIndicator(data.Indicator, data.Mob, MobState.Attacking, 0f, true, ref usedMobIndicators);
						data.Indicator.alpha = 1f - data.Interpolator.GetValue();
					}
					else
					{
						data.Indicator.Visible = false;
						// After RemoveAt, the next element shifts into index i, so i is stepped
						// back to avoid skipping it. The freed indicator returns to the cache and
						// the mob leaves the map.
						rangedMobIndicatorsList.RemoveAt(i);
						--i;
						cachedRangedMobIndicatorsList.Add(data.Indicator);
						rangedMobsMap.Remove(data.Mob);
					}
				}
			}
			for (; usedMobIndicators < mobIndicatorsList.size; ++usedMobIndicators)
				mobIndicatorsList.buffer[usedMobIndicators].Visible = false;

			nextMobIndicatorsUpdateTime = Time.time + 0.1f;
		}
	}

	void updateDamageMarks()
	{
		// Damage marks fade from opaque to clear. Only marks that are currently visible get the
		// new alpha.
		if (damageMarksInterpolator.IsActive)
		{
			float alpha = 1f - damageMarksInterpolator.GetValue();
			if (LeftDamageMark.Visible)
				LeftDamageMark.alpha = alpha;
			if(RightDamageMark.Visible)
				RightDamageMark.alpha = alpha;
		}
	}

	void updateActiveTask()
	{
		// Runs only in second-map mode.
		if(globalPlayerData.IsSecondMapMode())
		{
			if (ActiveTaskTTLLabel.Visible)
			{
				// A countdown is shown only for generated quests. Any other task, a missing task
				// or an expired time gives an empty label.
				float remainingTime = activeTask != null && activeTask.IsGeneratedQuest ? activeTask.CompletionTime - Time.time : 0f;
				ActiveTaskTTLLabel.text = remainingTime > 0f ? DayController.RSecondsToString(remainingTime) : string.Empty;
			}

			// itemProgressVisible is true when ActiveTaskProgressBackground is hidden. Then the
			// arrow sprite and the quest-button parent are offset by that background's height.
			bool itemProgressVisible = !ActiveTaskProgressBackground.Visible;
			float heightOffset = itemProgressVisible ? ActiveTaskProgressBackground.height : 0f;

			UISprite ActiveTaskCheckButtonArrowSprite = ActiveTaskCheckButton.GetSprite(2);

			float yActiveTaskCheckButtonArrowSpritePos = yDefaultActiveTaskCheckButtonArrowSpritePos + heightOffset;

			// Repositioning happens only when the arrow's y differs from its target. The quest
			// buttons' parent is moved in the same step, so the two stay aligned.
			if (ActiveTaskCheckButtonArrowSprite.cachedTransform.localPosition.y != yActiveTaskCheckButtonArrowSpritePos)
			{
				UI.RepositionY(ActiveTaskCheckButtonArrowSprite, yActiveTaskCheckButtonArrowSpritePos);
				Useful.RepositionY(QuestButtons[0].CachedTransform.parent, yDefaultQuestButtonVariantsPos + heightOffset);
            }
        }
	}

	/// <summary>
	/// All four status icons follow one pattern. Falling to the threshold starts a pulse, with the
	/// direction chosen by whether the icon is already faded. Rising above it runs the interpolator
	/// reversed until alpha is back to full. The sample maps alpha from MinIconsAlpha to 1 and size
	/// from 80% to 100%. Example: a value of 0.5 with MinIconsAlpha 0.3 gives alpha 0.65 and factor
	/// 0.9, so a 64-pixel icon becomes 58. When idle, default size is restored only while the size
	/// interpolator is off, so this routine does not fight updateHUDAnimations.
	/// </summary>
	void updateStatus()
	{                      
		#region HealthIcon
        // Phase 1 is used whenever the radiation state is non-zero.
        HealthIcon.Phase = Debuffs.RadiationDamage.curRadationState == 0 ? 0 : 1;
		// In god mode a running health pulse is stopped and full alpha restored. Low health never
		// starts it.
		if(FPSPlayer.GodMode)
		{
			if(healthIconInterpolator.IsActive)
			{
				HealthIcon.alpha= 1f;
				healthIconInterpolator.Stop();
			}
		}
		else if (hitPoints <= settings.HUDLowPlayerHealthValue && !healthIconInterpolator.IsActive)
		{
			healthIconInterpolator.Start();
			bReverseHealthInterpolatorMode = HealthIcon.alpha < 1f;
		}
		else if (hitPoints > settings.HUDLowPlayerHealthValue)
		{
			if (healthIconInterpolator.IsActive || HealthIcon.alpha < 1f)
			{
				bReverseHealthInterpolatorMode = true;
				if (!healthIconInterpolator.IsActive)
					healthIconInterpolator.Start();
			}
		}

		if (healthIconInterpolator.IsActive)
		{
			float value = healthIconInterpolator.GetValue();
            if (!bReverseHealthInterpolatorMode)
                value = 1f - value;
			HealthIcon.alpha = MinIconsAlpha + (1f - MinIconsAlpha) * value;
            float sizeIncreaseFactor = 0.80f + value * (1f - 0.80f);
			HealthIcon.width = Mathf.RoundToInt(defaultHealthIconSize.x * sizeIncreaseFactor);
			HealthIcon.height = Mathf.RoundToInt(defaultHealthIconSize.y * sizeIncreaseFactor);
        }
		else if (!healthIconSizeInterpolator.IsActive)
		{
			HealthIcon.width = Mathf.RoundToInt(defaultHealthIconSize.x);
			HealthIcon.height = Mathf.RoundToInt(defaultHealthIconSize.y);
        }
		#endregion HealthIcon

		#region SatiationIcon
		if (player.PlayerData.Satiation <= settings.HUDLowPlayerSatiationValue && !satiationIconInterpolator.IsActive)
		{
			satiationIconInterpolator.Start();
			bReverseSatiationInterpolatorMode = SatiationIcon.alpha < 1f;
		}
		else if (player.PlayerData.Satiation > settings.HUDLowPlayerSatiationValue)
		{
			if (satiationIconInterpolator.IsActive || SatiationIcon.alpha < 1f)
			{
				bReverseSatiationInterpolatorMode = true;
				if (!satiationIconInterpolator.IsActive)
					satiationIconInterpolator.Start();
			}
		}

		if (satiationIconInterpolator.IsActive)
		{
			float value = satiationIconInterpolator.GetValue();
			if (!bReverseSatiationInterpolatorMode)
				value = 1f - value;
			SatiationIcon.alpha = MinIconsAlpha + (1f - MinIconsAlpha) * value;
            float sizeIncreaseFactor = 0.80f + value * (1f - 0.80f);
			SatiationIcon.width = Mathf.RoundToInt(defaultSatiationIconSize.x * sizeIncreaseFactor);
			SatiationIcon.height = Mathf.RoundToInt(defaultSatiationIconSize.y * sizeIncreaseFactor);
        }
		else if (!satiationIconSizeInterpolator.IsActive)
		{
			SatiationIcon.width = Mathf.RoundToInt(defaultSatiationIconSize.x);
			SatiationIcon.height = Mathf.RoundToInt(defaultSatiationIconSize.y);

		}
		#endregion SatiationIcon

		#region MoraleIcon
		// At night the morale icon uses the night threshold instead of the normal low-morale
		// value.
		float moraleIconTriggerValue = DayController.S != null && DayController.S.CurrentDayTime == TimeOfTheDay.Night ?
			settings.HUDNightDangerousMoraleValue : settings.HUDLowPlayerMoraleValue;
		if (player.PlayerData.Morale <= moraleIconTriggerValue && !moraleIconInterpolator.IsActive)
		{
			moraleIconInterpolator.Start();
			bReverseMoraleInterpolatorMode = MoraleIcon.alpha < 1f;
		}
		else if (player.PlayerData.Morale > moraleIconTriggerValue)
		{
			if (moraleIconInterpolator.IsActive || MoraleIcon.alpha < 1f)
			{
				bReverseMoraleInterpolatorMode = true;
				if (!moraleIconInterpolator.IsActive)
					moraleIconInterpolator.Start();
			}
		}

		if (moraleIconInterpolator.IsActive)
		{
			float value = moraleIconInterpolator.GetValue();
			if (!bReverseMoraleInterpolatorMode)
				value = 1f - value;
			MoraleIcon.alpha = MinIconsAlpha + (1f - MinIconsAlpha) * value;
            float sizeIncreaseFactor = 0.80f + value * (1f - 0.80f);
			MoraleIcon.width = Mathf.RoundToInt(defaultMoraleIconSize.x * sizeIncreaseFactor);
			MoraleIcon.height = Mathf.RoundToInt(defaultMoraleIconSize.y * sizeIncreaseFactor);
        }
		else if (!moraleIconSizeInterpolator.IsActive)
		{
			MoraleIcon.width = Mathf.RoundToInt(defaultMoraleIconSize.x);
			MoraleIcon.height = Mathf.RoundToInt(defaultMoraleIconSize.y);

		}
		#endregion MoraleIcon

		#region VirusIcon
		// The virus icon is driven by a radiation state equal to 4, not by a stat threshold.
		bool bCorrupted = (Debuffs.RadiationDamage.curRadationState == 4);
		if (bCorrupted && !virusIconInterpolator.IsActive)
		{
			virusIconInterpolator.Start();
			bReverseVirusInterpolatorMode = VirusIcon.alpha < 1f;
		}
		else if (!bCorrupted)
		{
			if (virusIconInterpolator.IsActive || VirusIcon.alpha < 1f)
			{
				bReverseVirusInterpolatorMode = true;
				if (!virusIconInterpolator.IsActive)
					virusIconInterpolator.Start();
			}
		}

		if (virusIconInterpolator.IsActive)
		{
			float value = virusIconInterpolator.GetValue();
			if (!bReverseVirusInterpolatorMode)
				value = 1f - value;
			VirusIcon.alpha = MinIconsAlpha + (1f - MinIconsAlpha) * value;
            float sizeIncreaseFactor = 0.80f + value * (1f - 0.80f);
			VirusIcon.width = Mathf.RoundToInt(defaultVirusIconSize.x * sizeIncreaseFactor);
			VirusIcon.height = Mathf.RoundToInt(defaultVirusIconSize.y * sizeIncreaseFactor);
        }
		else if (!virusIconSizeInterpolator.IsActive)
		{
			VirusIcon.width = Mathf.RoundToInt(defaultVirusIconSize.x);
			VirusIcon.height = Mathf.RoundToInt(defaultVirusIconSize.y);
		}
		#endregion VirusIcon
    	}

	void updateTargets()
	{
		CurrentTarget = null;
		UITargetData target = null;
		float minDistance = 0f;
		Transform camTransform = FPSPlayer.Instance.CachedTransform;
		Vector3 position = camTransform.position;
		// The list is walked backwards so that RemoveAt on expired targets does not skip entries.
		for (int i = targetsList.size - 1; i >= 0; i--)
		{
			UITargetData targetData = targetsList[i];
			// Each target chooses real time or game time for its vanishing check.
			float curTime = targetData.Target.IsRealTime() ? Time.realtimeSinceStartup : Time.time;
			if (curTime < targetData.VanishingTime)
			{
				Vector3 targetPos = targetData.Target.GetTransform().position;
				// Copying the target's y into the camera position makes the squared distance
				// horizontal only.
				position.y = targetPos.y;
				float curSqrDistance = (targetPos - position).sqrMagnitude;

				if (curSqrDistance <= settings.SqrHUDHealthBarMaxTargetDistance)
				{
					if (target == null || curSqrDistance < minDistance)
					{
						target = targetData;
						minDistance = curSqrDistance;
					}
				}
			}
			else
				targetsList.RemoveAt(i);
		}

		if (target != null)
		{
			// Label text and bar fill both come from the target's own progress callback.
			ProgressData pData = target.Target.ProgressDataCallback();
			TargetHealthBarLabel.text = pData.ProgressString;
			TargetHealthBar.SetProgress(pData.ProgressFactor, 0f, 1f, false);

			Vector3 projPoint = target.Target.GetTransform().position;
			projPoint.y += target.Target.GetHeightOffset();

			Vector2 onScreenPos = UI.ProjectWorldPoint(FPSPlayer.Instance.mainCamera, projPoint);

			Vector3 projPointWithoutHeight = new Vector3(projPoint.x, camTransform.position.y, projPoint.z);
			Vector3 direction = (projPointWithoutHeight - camTransform.position).normalized;

			float dot = Vector3.Dot(direction, camTransform.forward);

			// The bar is placed only when the horizontal direction lies within about 50 degrees of
			// camera forward (acos 0.64) and the projected y is below 1536. The position is then
			// clamped inside HealthBarArea. Otherwise target is cleared, so the bar hides and
			// CurrentTarget stays null.
			if (dot >= 0.64f && dot <= 1f && onScreenPos.y < 1536f)
			{
				//horizontal
				if (onScreenPos.x < HealthBarArea.x)
					onScreenPos.x = HealthBarArea.x;
				else if (onScreenPos.x > HealthBarArea.x + HealthBarArea.width)
					onScreenPos.x = HealthBarArea.x + HealthBarArea.width;

				//vertical
				if (onScreenPos.y < HealthBarArea.y)
					onScreenPos.y = HealthBarArea.y;
				else if (onScreenPos.y > HealthBarArea.y + HealthBarArea.height)
					onScreenPos.y = HealthBarArea.y + HealthBarArea.height;

                UI.RepositionXY(TargetHealthBar, onScreenPos.x, onScreenPos.y);
			}
			else
				target = null;

			CurrentTarget = target;
		}

		TargetHealthBarLabel.Visible = target != null;
		TargetHealthBar.Visible = target != null;
	}

	void updatePickupButton()
	{
		// Auto-loot hides both pickup buttons and forgets the last object, so a click does
		// nothing.
		if (globalPlayerData.Settings.AutoLootPickup)
		{
			if(pickupButton != null)
				pickupButton.Visible = false;
			lastNearestPickupObject = null;
			LootPickupButton.Visible = false;
			return;
		}

		// The 3D pickup button is created lazily, on the first call with auto-loot off.
		if (pickupButton == null)
		{
			pickupButton = Register3DButton(ThreeDimensionalButtonTypes.PICKUP, Vector3.zero, 0);
			pickupButton.Button.DynamicIconSubFolder = "HUD";
			pickupButton.Button.SecondaryDynamicIcon = "hand_indicator";
			pickupButton.Button.DynamicIconSubFolder = "Items";
			pickupButton.Button.onClickAction = on3DPickupButtonClick;
			pickupButton.Visible = false;
		}

		// Falls back to the nearest non-visible pickup object when no visible one exists.
		PickupObject nearestPickupObj = PickupObject.NearestPickupObject;
		if(nearestPickupObj == null)
			nearestPickupObj = PickupObject.NearestNonVisbilePickupObject;

		bool bItemFound = nearestPickupObj != null;

		bool bItemChanged = lastNearestPickupObject != nearestPickupObj;

		pickupButton.Visible = bItemFound;
		LootPickupButton.Visible = bItemFound;

		// The icon is refreshed only when the nearest object changes. The button is repositioned
		// on every call while an item exists.
		if(bItemFound && bItemChanged)
		{
			string icon = nearestPickupObj.GetItemData().IconName;
			pickupButton.Button.DynamicIcon = icon;
		}

		if(bItemFound)
			pickupButton.Initialize(nearestPickupObj.CachedTransform.position, settings.ManualPickupButtonHeightOffset);

		// The remembered object is the one the click handler will try to pick up.
		lastNearestPickupObject = nearestPickupObj;
	}

	/// <summary>
	/// Acts on the object recorded by the latest updatePickupButton call, not on one looked up at
	/// click time.
	/// </summary>
	private void on3DPickupButtonClick(UICustomButton button)
	{
		if (lastNearestPickupObject != null)
			lastNearestPickupObject.TryToPickItem();
	}
}
