/*
 * Keeps the HUD's direction indicators and notification buttons up to date, using timers, pools
 * and cached IDs kept in fields of the partial HUD class. Edge arrows for the last placed
 * placeholder and for the active quest target are aimed from the player's transform. Before
 * aiming, clampObjectPosition may swap a target in another map section for a passage marker.
 * Construction and mob indicators reuse pooled sprites through an index cursor, and
 * GetScreenCordinates projects world points into UI space for them. Spare debuff buttons are
 * borrowed for clicker, enemy alert and radiation shelter notices, and checkRecipes and
 * showEntitiesBeingCrafted fill the craft shortcut buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class HUD : CachedMonoBehaviour
{
	private void updateArrowIndicators()
	{
		if (Time.time < nextArrowIndicatorsUpdateTime || FPSPlayer.Instance == null)
		{
			return;
		}
		List<Vector3> killTargetPositions = null;
		List<Vector3> findItemPositions = null;
		// A task that is COMPLETED but not delivered and has a completion zone (ID of zero or
		// more) still needs an arrow, pointing to where it is handed in.
		bool mustReachCompletionZone = activeTask != null && activeTask.CompletionZoneID >= 0 && activeTask.State == BaseTaskData.States.COMPLETED && !activeTask.IsDelivered;
		// The quest arrow is a candidate only while the outburst countdown is hidden, indication
		// is allowed, and the task is either ACTIVE or waiting for its completion zone.
		bool showQuestIndicator = activeTask != null && !OutburstCountdownLabel.Visible && !activeTask.IsIndicationForbidden && ((activeTask.State == BaseTaskData.States.ACTIVE) || mustReachCompletionZone);
		bool showPlaceholderIndicator = false;
		ConstructionPlaceholderTrigger lastPlacedPlaceholder = ConstructionPlaceholderTrigger.LastPlacedPlaceholder;
		Transform cachedTransform = FPSPlayer.Instance.CachedTransform;
		// The placeholder arrow is hidden while crafting or placement is open, when the map
		// setting is off, and when the placeholder's own label is already visible.
		if ((lastPlacedPlaceholder != null) && (CraftController.Instance == null) && (PlaceholderPlacementController.Instance == null) && globalPlayerData.Settings.ShowPlaceholdersOnMap && !lastPlacedPlaceholder.IsLabelVisible())
		{
			Vector3 position = lastPlacedPlaceholder.CachedTransform.position;
			// Each target below follows the same steps: possibly swap it for a passage marker,
			// flatten it to the player's height so the angle is horizontal only, rotate the arrow
			// sprite by the negated angle, then move the indicator around ArrowIndicatorsRadius.
			clampObjectPosition(ref position);
			position.y = cachedTransform.position.y;
			float angleBetweenTwoObjects = Useful.GetAngleBetweenTwoObjects(cachedTransform, position);
			Useful.SetRotationZ(PlaceholderIndicator.ArrowIndicator.cachedTransform, 0f - angleBetweenTwoObjects);
			showPlaceholderIndicator = true;
			int resultingItemID = lastPlacedPlaceholder.Placeholder.Recipe.ResultingItemID;
			PlaceholderIndicator.Rotate(angleBetweenTwoObjects, ArrowIndicatorsRadius);
			// curPlaceholderIconID caches the item whose icon is loaded, so the texture is fetched
			// only when the last placed placeholder makes a different item.
			if (curPlaceholderIconID != resultingItemID)
			{
				Item anyShopItem = shopManager.GetAnyShopItem(resultingItemID);
				UI.LoadDynamicTexture(PlaceholderIndicator.DynamicTexture, "/Items/" + anyShopItem.IconName);
				curPlaceholderIconID = resultingItemID;
			}
		}
		if (showQuestIndicator)
		{
			List<Vector3> targetPositions = null;
			switch (activeTask.Type)
			{
			case TaskTypes.FIND_ITEM:
				targetPositions = findItemPositions;
				break;
			case TaskTypes.KILL_MOB:
				targetPositions = killTargetPositions;
				break;
			}
			// Only FIND_ITEM and KILL_MOB choose a list. For every other type targetPositions
			// stays null, so the flag is cleared here and each branch below has to set it again on
			// its own.
			if ((targetPositions == null) || (targetPositions.Count == 0))
			{
				showQuestIndicator = false;
			}
			if (mustReachCompletionZone)
			{
				// A missing zone hides the arrow, and so does a zone the player has already
				// entered.
				QuestZoneTrigger zone = QuestZoneTrigger.GetZone(activeTask.CompletionZoneID);
				if (zone != null)
				{
					showQuestIndicator = !QuestZoneTrigger.HasPlayerEnteredZone(zone.ID);
					if (showQuestIndicator)
					{
						Vector3 position2 = zone.CachedTransform.position;
						clampObjectPosition(ref position2);
						position2.y = cachedTransform.position.y;
						float angleBetweenTwoObjects2 = Useful.GetAngleBetweenTwoObjects(cachedTransform, position2);
						Useful.SetRotationZ(QuestIndicator.ArrowIndicator.cachedTransform, 0f - angleBetweenTwoObjects2);
						QuestIndicator.Rotate(angleBetweenTwoObjects2, ArrowIndicatorsRadius);
						// cutQuestIndicatorItemID caches what the quest arrow shows. This path and
						// the REACH_ZONE path both store -13 after loading the generic quest icon,
						// so moving between them reloads nothing.
						if (cutQuestIndicatorItemID != -13)
						{
							UI.LoadDynamicTexture(QuestIndicator.DynamicTexture, "/Info/QuestIcon");
							QuestIndicator.Circle.color = uiColors.QuestIndicatorColor;
							QuestIndicator.DynamicTexture.shader = defaultQuestIndicatorTextureShader;
							QuestIndicator.DynamicTexture.color = Color.white;
							cutQuestIndicatorItemID = -13;
						}
					}
				}
				else
				{
					showQuestIndicator = false;
				}
			}
			else if (showQuestIndicator)
			{
				// Picks the nearest list entry by squared distance, with the player's height
				// zeroed first. If even the nearest one lies inside sqrSphereRadius, the arrow is
				// hidden instead.
				Vector3 playerPosition = cachedTransform.position;
				playerPosition.y = 0f;
				Vector3 nearestPosition = targetPositions[0];
				float minSqrDistance = float.PositiveInfinity;
				for (int i = 0; i < targetPositions.Count; i++)
				{
					Vector3 candidatePosition = targetPositions[i];
					float sqrMagnitude = (candidatePosition - playerPosition).sqrMagnitude;
					if (sqrMagnitude < minSqrDistance)
					{
						nearestPosition = candidatePosition;
						minSqrDistance = sqrMagnitude;
					}
				}
				if (minSqrDistance < sqrSphereRadius)
				{
					showQuestIndicator = false;
				}
				else
				{
					float angleBetweenTwoObjects3 = Useful.GetAngleBetweenTwoObjects(cachedTransform, nearestPosition);
					Useful.SetRotationZ(QuestIndicator.ArrowIndicator.cachedTransform, 0f - angleBetweenTwoObjects3);
					QuestIndicator.Rotate(angleBetweenTwoObjects3, ArrowIndicatorsRadius);
				}
			}
			else if (activeTask.Type == TaskTypes.BLOW_ITEM || activeTask.Type == TaskTypes.SLEEP || (activeTask.Type == TaskTypes.USE_ITEM && !activeTask.IsIndicationForbidden))
			{
				// The target item chooses the search: a sanctuary for SLEEP tasks, a pending
				// simple construction for a SIMPLE_CONSTRUCTION item, and unfinished placeholders
				// if neither gives a result. The first match in each list wins, not the nearest
				// one.
				int targetID = activeTask.TargetID;
				Item anyShopItem2 = shopManager.GetAnyShopItem(targetID);
				if (activeTask.Type == TaskTypes.SLEEP && anyShopItem2 != null && anyShopItem2.Type == Item.Types.SANCTUARY)
				{
					foreach (Sanctuary allSanctuary in Sanctuary.AllSanctuaries)
					{
						if (allSanctuary.ItemID == targetID)
						{
							Vector3 position4 = allSanctuary.CachedTransform.position;
							clampObjectPosition(ref position4);
							position4.y = cachedTransform.position.y;
							float angleBetweenTwoObjects4 = Useful.GetAngleBetweenTwoObjects(cachedTransform, position4);
							Useful.SetRotationZ(QuestIndicator.ArrowIndicator.cachedTransform, 0f - angleBetweenTwoObjects4);
							QuestIndicator.Rotate(angleBetweenTwoObjects4, ArrowIndicatorsRadius);
							if (cutQuestIndicatorItemID != targetID)
							{
								Item anyShopItem3 = shopManager.GetAnyShopItem(targetID);
								UI.LoadDynamicTexture(QuestIndicator.DynamicTexture, "/Items/" + anyShopItem3.IconName);
								QuestIndicator.Circle.color = uiColors.QuestIndicatorColor;
								QuestIndicator.DynamicTexture.shader = defaultQuestIndicatorTextureShader;
								QuestIndicator.DynamicTexture.color = Color.white;
								cutQuestIndicatorItemID = activeTask.TargetID;
							}
							showQuestIndicator = true;
							break;
						}
					}
				}
				else if (anyShopItem2 != null && anyShopItem2.Type == Item.Types.SIMPLE_CONSTRUCTION)
				{
					foreach (SimpleConstruction allSimpleConstruction in SimpleConstruction.AllSimpleConstructions)
					{
						// Only a construction that has an activation time, is not yet activated
						// and does not have the player inside still needs the player to come to
						// it.
						if (allSimpleConstruction.ActivationTime > 0f && !allSimpleConstruction.IsActivated && !allSimpleConstruction.HasPlayerInside && allSimpleConstruction.ItemID == targetID)
						{
							Vector3 position5 = allSimpleConstruction.CachedTransform.position;
							clampObjectPosition(ref position5);
							position5.y = cachedTransform.position.y;
							float angleBetweenTwoObjects5 = Useful.GetAngleBetweenTwoObjects(cachedTransform, position5);
							Useful.SetRotationZ(QuestIndicator.ArrowIndicator.cachedTransform, 0f - angleBetweenTwoObjects5);
							QuestIndicator.Rotate(angleBetweenTwoObjects5, ArrowIndicatorsRadius);
							if (cutQuestIndicatorItemID != targetID)
							{
								Item anyShopItem4 = shopManager.GetAnyShopItem(targetID);
								UI.LoadDynamicTexture(QuestIndicator.DynamicTexture, "/Items/" + anyShopItem4.IconName);
								QuestIndicator.Circle.color = uiColors.QuestIndicatorColor;
								QuestIndicator.DynamicTexture.shader = defaultQuestIndicatorTextureShader;
								QuestIndicator.DynamicTexture.color = Color.white;
								cutQuestIndicatorItemID = activeTask.TargetID;
							}
							showQuestIndicator = true;
							break;
						}
					}
				}
				if (!showQuestIndicator)
				{
					// When the placeholder arrow already shows this same item, this search is
					// skipped and the quest arrow stays hidden for the target.
					if (!showPlaceholderIndicator || curPlaceholderIconID != targetID)
					{
						for (int j = 0; j < ConstructionPlaceholderTrigger.AllPlaceholders.Count; j++)
						{
							ConstructionPlaceholderTrigger constructionPlaceholderTrigger = ConstructionPlaceholderTrigger.AllPlaceholders[j];
							// Placeholders are matched through their recipe's resulting item,
							// because targetID is an item ID and not a recipe ID.
							RecipeData recipeData = recipesManager[constructionPlaceholderTrigger.Placeholder.RecipeID];
							if (recipeData.ResultingItemID == targetID && !constructionPlaceholderTrigger.IsLabelVisible())
							{
								Vector3 position6 = constructionPlaceholderTrigger.CachedTransform.position;
								clampObjectPosition(ref position6);
								position6.y = cachedTransform.position.y;
								float angleBetweenTwoObjects6 = Useful.GetAngleBetweenTwoObjects(cachedTransform, position6);
								Useful.SetRotationZ(QuestIndicator.ArrowIndicator.cachedTransform, 0f - angleBetweenTwoObjects6);
								QuestIndicator.Rotate(angleBetweenTwoObjects6, ArrowIndicatorsRadius);
								if (cutQuestIndicatorItemID != targetID)
								{
									Item anyShopItem5 = shopManager.GetAnyShopItem(targetID);
									UI.LoadDynamicTexture(QuestIndicator.DynamicTexture, "/Items/" + anyShopItem5.IconName);
									QuestIndicator.Circle.color = uiColors.QuestIndicatorColor;
									// Copies the placeholder arrow's shader and tint, so a quest
									// target that is still a placeholder looks like the
									// placeholder arrow.
									QuestIndicator.DynamicTexture.shader = PlaceholderIndicator.DynamicTexture.shader;
									QuestIndicator.DynamicTexture.color = PlaceholderIndicator.DynamicTexture.color;
									cutQuestIndicatorItemID = targetID;
								}
								showQuestIndicator = true;
								break;
							}
						}
					}
				}
			}
			else if (activeTask.Type == TaskTypes.REACH_ZONE)
			{
				// Works like the completion zone case, but with the task's TargetID as the zone; a
				// zone that is missing or already entered leaves the arrow hidden.
				QuestZoneTrigger zone2 = QuestZoneTrigger.GetZone(activeTask.TargetID);
				if (zone2 != null)
				{
					showQuestIndicator = !QuestZoneTrigger.HasPlayerEnteredZone(zone2.ID);
					if (showQuestIndicator)
					{
						Vector3 position7 = zone2.CachedTransform.position;
						clampObjectPosition(ref position7);
						position7.y = cachedTransform.position.y;
						float angleBetweenTwoObjects7 = Useful.GetAngleBetweenTwoObjects(cachedTransform, position7);
						Useful.SetRotationZ(QuestIndicator.ArrowIndicator.cachedTransform, 0f - angleBetweenTwoObjects7);
						QuestIndicator.Rotate(angleBetweenTwoObjects7, ArrowIndicatorsRadius);
						if (cutQuestIndicatorItemID != -13)
						{
							UI.LoadDynamicTexture(QuestIndicator.DynamicTexture, "/Info/QuestIcon");
							QuestIndicator.Circle.color = uiColors.QuestIndicatorColor;
							QuestIndicator.DynamicTexture.shader = defaultQuestIndicatorTextureShader;
							QuestIndicator.DynamicTexture.color = Color.white;
							cutQuestIndicatorItemID = -13;
						}
					}
				}
			}
			else if (activeTask.Type == TaskTypes.UNIQUE_SEARCH_NEW && !activeTask.IsIndicationForbidden)
			{
				// Destroyed markered items show as null to Unity, so they are dropped from the
				// front of the shared list until a live entry is found to start the nearest
				// search.
				BetterList<Transform> markeredItems = SpawnRandomizerServer.MarkeredItems;
				if (markeredItems.size > 0)
				{
					Vector3 position8 = cachedTransform.position;
					while (markeredItems.size > 0 && (markeredItems[0] == null))
					{
						markeredItems.RemoveAt(0);
					}
					if (markeredItems.size > 0)
					{
						Transform transform = SpawnRandomizerServer.MarkeredItems[0];
						float nearestSqrDistance = float.MaxValue;
						Vector3 nearestItemPosition = Vector3.zero;
						nearestItemPosition = transform.position;
						nearestSqrDistance = (position8 - transform.position).sqrMagnitude;
						// The scan starts at 1 because entry 0 already seeded the nearest values.
						// A null entry is removed and k is stepped back so the item moved into its
						// slot is still checked.
						for (int k = 1; k < markeredItems.size; k++)
						{
							transform = markeredItems[k];
							if (transform != null)
							{
								float sqrMagnitude2 = (position8 - transform.position).sqrMagnitude;
								if (sqrMagnitude2 < nearestSqrDistance)
								{
									nearestItemPosition = transform.position;
									nearestSqrDistance = sqrMagnitude2;
								}
							}
							else
							{
								markeredItems.RemoveAt(k);
								k--;
							}
						}
						clampObjectPosition(ref nearestItemPosition);
						nearestItemPosition.y = cachedTransform.position.y;
						float angleBetweenTwoObjects8 = Useful.GetAngleBetweenTwoObjects(cachedTransform, nearestItemPosition);
						Useful.SetRotationZ(QuestIndicator.ArrowIndicator.cachedTransform, 0f - angleBetweenTwoObjects8);
						QuestIndicator.Rotate(angleBetweenTwoObjects8, ArrowIndicatorsRadius);
						if (cutQuestIndicatorItemID != activeTask.TargetID)
						{
							// Unique search targets can be artifacts, so when no shop item is
							// found the artifact descriptions are tried for the icon.
							Item anyShopItem6 = shopManager.GetAnyShopItem(activeTask.TargetID);
							if (anyShopItem6 == null)
							{
								anyShopItem6 = artifactsDescriptions.GetItemByID(activeTask.TargetID);
							}
							UI.LoadDynamicTexture(QuestIndicator.DynamicTexture, "/Items/" + anyShopItem6.IconName);
							QuestIndicator.Circle.color = uiColors.QuestIndicatorColor;
							QuestIndicator.DynamicTexture.shader = defaultQuestIndicatorTextureShader;
							QuestIndicator.DynamicTexture.color = Color.white;
							cutQuestIndicatorItemID = activeTask.TargetID;
						}
						showQuestIndicator = true;
					}
				}
			}
		}
		QuestIndicator.Visible = showQuestIndicator;
		PlaceholderIndicator.Visible = showPlaceholderIndicator;
		// A lone arrow is centred at x 0. When both show, they sit ArrowIndicatorsXOffset to
		// either side, quest on the left, placeholder on the right. When neither shows, no
		// position changes.
		if (showQuestIndicator && !showPlaceholderIndicator)
		{
			Useful.RepositionX(QuestIndicator.CachedTransform, 0f, true);
		}
		else if (showPlaceholderIndicator && !showQuestIndicator)
		{
			Useful.RepositionX(PlaceholderIndicator.CachedTransform, 0f, true);
		}
		else if (showQuestIndicator && showPlaceholderIndicator)
		{
			Useful.RepositionX(QuestIndicator.CachedTransform, 0f - ArrowIndicatorsXOffset, true);
			Useful.RepositionX(PlaceholderIndicator.CachedTransform, ArrowIndicatorsXOffset, true);
		}
		nextArrowIndicatorsUpdateTime = Time.time + 0.1f;
	}

	/// <summary>
	/// Points a target into another map section at a passage marker, so the arrow leads toward the
	/// way there rather than straight through. objectPosition changes only when that redirect
	/// applies.
	/// </summary>
	private void clampObjectPosition(ref Vector3 objectPosition)
	{
		bool isSecondaryMap = Useful.GetCurrentMapType() == MapTypes.SECONDARY;
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		if (isSecondaryMap)
		{
			// Section indices come from MiniMapWindow. If the player's section is unknown (-1),
			// the position is left as it is.
			int playerMapIndex = -1;
			int objectMapIndex = -1;
			MiniMapWindow.GetCurrentMapData(objectPosition, out objectMapIndex);
			MiniMapWindow.GetCurrentMapData(position, out playerMapIndex);
			if (playerMapIndex != -1 && playerMapIndex != objectMapIndex)
			{
				// Chooses the marker between the player's section and its neighbour toward the
				// object. Example: player in section 3 and object in section 1 gives marker 2;
				// player 1 and object 3 gives marker 1.
				int index = ((playerMapIndex > objectMapIndex) ? (playerMapIndex - 1) : playerMapIndex);
				ZonesPassageMarker markerByIndex = ZonesPassageMarker.GetMarkerByIndex(index);
				if (markerByIndex != null)
				{
					float sqrMagnitude = (position - markerByIndex.CachedTransform.position).sqrMagnitude;
					// 400 is a squared distance, so the marker is used only while the player is
					// more than 20 units from it. Nearer than that, the arrow keeps pointing at
					// the real object or moves to the next marker.
					if (sqrMagnitude > 400f)
					{
						objectPosition = markerByIndex.CachedTransform.position;
					}
					else if (Mathf.Abs(playerMapIndex - objectMapIndex) > 1)
					{
						// When the sections are two or more apart and the player is already at the
						// first marker, the next marker toward the object is tried. In the example
						// with player 3 and object 1, index 2 becomes 1.
						index = ((playerMapIndex > objectMapIndex) ? (index - 1) : (index + 1));
						markerByIndex = ZonesPassageMarker.GetMarkerByIndex(index);
						sqrMagnitude = (position - markerByIndex.CachedTransform.position).sqrMagnitude;
						if (sqrMagnitude > 400f)
						{
							objectPosition = markerByIndex.CachedTransform.position;
						}
					}
				}
			}
		}
		else
		{
			// Outside secondary maps a single marker instance is used. Without one, positions are
			// never redirected.
			if (!(ZonesPassageMarker.Instance != null))
			{
				return;
			}
			float sqrMagnitude2 = (position - ZonesPassageMarker.Instance.CachedTransform.position).sqrMagnitude;
			// Within 10 units of the marker (squared 100) the player is treated as passing
			// through, so the real target is kept.
			if (!(sqrMagnitude2 < 100f))
			{
				int playerMapIndex2 = -1;
				int objectMapIndex2 = -1;
				MiniMapWindow.GetCurrentMapData(position, out playerMapIndex2);
				MiniMapWindow.GetCurrentMapData(objectPosition, out objectMapIndex2);
				if (playerMapIndex2 != -1 && playerMapIndex2 != objectMapIndex2)
				{
					objectPosition = ZonesPassageMarker.Instance.CachedTransform.position;
				}
			}
		}
	}

	/// <summary>
	/// Projects a world point into UI coordinates near center and returns false when it falls
	/// outside the view. x and y are set to 0 before any early return.
	/// </summary>
	public bool GetScreenCordinates(Vector3 trgPos, Vector2 center, Vector2 radius, out float x, out float y)
	{
		Camera viewPortCamera = G.S.ViewPortCamera;
		MeshRenderer viewRenderedTextureMeshRenderer = G.S.ViewRenderedTextureMeshRenderer;
		// The rendered view mesh's height and the viewport camera's orthographic size together
		// scale the main camera's field of view into the angle the view texture really covers.
		Vector3 size = viewRenderedTextureMeshRenderer.bounds.size;
		Vector3 localScale = viewRenderedTextureMeshRenderer.transform.localScale;
		x = 0f;
		y = 0f;
		size.y *= localScale.y;
		size.x *= localScale.x;
		Camera mainCamera = FPSPlayer.Instance.mainCamera;
		Transform mainCamTransform = FPSPlayer.Instance.mainCamTransform;
		// Working in camera local space makes z the forward depth. Atan2 of x or y against z then
		// gives the off-axis angle, and a point behind the camera gives more than 90 degrees and
		// fails the range test.
		Vector3 localPosition = mainCamTransform.InverseTransformPoint(trgPos);
		float halfFieldOfView = mainCamera.fieldOfView * ((float)Math.PI / 180f) / 2f;
		float verticalHalfAngle = Mathf.Atan(Mathf.Tan(halfFieldOfView) * viewPortCamera.orthographicSize * 2f / size.y);
		float horizontalHalfAngle = Mathf.Atan(Mathf.Tan(verticalHalfAngle) * viewPortCamera.aspect);
		float horizontalAngle = Mathf.Atan2(localPosition.x, localPosition.z);
		float absHorizontalAngle = Mathf.Abs(horizontalAngle);
		if (absHorizontalAngle > horizontalHalfAngle)
		{
			return false;
		}
		// The tangent ratio maps the angle onto -1..1 across the screen. Example: a ratio of 0.5
		// with activeWidth 1280 and center.x 0 gives x = 320.
		x = Mathf.Clamp(Mathf.Tan(horizontalAngle) / Mathf.Tan(horizontalHalfAngle), -1f, 1f);
		x = center.x + x * (float)UIRoot.Root.activeWidth * 0.5f;
		float verticalAngle = Mathf.Atan2(localPosition.y, localPosition.z);
		float absVerticalAngle = Mathf.Abs(verticalAngle);
		if (absVerticalAngle > verticalHalfAngle)
		{
			return false;
		}
		y = Mathf.Clamp(Mathf.Tan(verticalAngle) / Mathf.Tan(verticalHalfAngle), -1f, 1f);
		if (absHorizontalAngle <= horizontalHalfAngle)
		{
			y = center.y + y * (float)UIRoot.Root.activeHeight * 0.5f;
		}
		else
		{
			return false;
		}
		// The result is then kept inside the rectangle center ± radius, so indicators stay within
		// their area even near the screen edges.
		x = Mathf.Min(Mathf.Max(x, center.x - radius.x), center.x + radius.x);
		y = Mathf.Min(Mathf.Max(y, center.y - radius.y), center.y + radius.y);
		return true;
	}

	/// <summary>
	/// index is the cursor into the pooled construction sprites. Sprites at or past the cursor are
	/// created on demand, and the cursor advances only when something is drawn.
	/// </summary>
	private void showConstructionIndicator(ConstructionData data, ref int index)
	{
		float x;
		float y;
		// Aims one unit above the construction's origin. A construction outside the view draws
		// nothing and leaves the cursor unchanged.
		bool screenCordinates = GetScreenCordinates(data.Trans.position + Vector3.up, ConstructionIndicatorsCenterPoint, constructionIndicatorsCircleRadius, out x, out y);
		if (!screenCordinates)
		{
			return;
		}
		UISprite indicator = null;
		if (index < constructionIndicatorsList.size)
		{
			indicator = constructionIndicatorsList.buffer[index];
			indicator.Visible = true;
		}
		else
		{
			indicator = UI.AddUIObject<UISprite>(ConstructionIndicatorsPanel.cachedGameObject, ConstructionIndicatorPrefab);
			constructionIndicatorsList.Add(indicator);
		}
		// Size shrinks linearly between the minimum and maximum squared distances, then gets 0.1
		// added and is capped to 0..1. Example: min 100, max 900 and distance 500 give 0.5, then
		// 0.6.
		float scale = 1f - Mathf.Abs((data.SquareDistanceToPlayer - sqrConstructionIndicatorMinDistance) / (sqrConstructionIndicatorMaxDistance - sqrConstructionIndicatorMinDistance));
		scale = Mathf.Clamp01(Mathf.Min(scale + 0.1f, 1f));
		indicator.width = Mathf.RoundToInt(DefaultConstructionIndicatorWidth * scale);
		indicator.height = Mathf.RoundToInt(DefaultConstructionIndicatorHeight * scale);
		// Inactive constructions are drawn white at half alpha. Active ones use their arrow colour
		// at full alpha. The sprite phase is taken from the construction type.
		Color color = ((!data.IsActive) ? Color.white : data.GetArrowColor());
		color.a = ((!data.IsActive) ? 0.5f : 1f);
		indicator.Phase = (int)data.Type;
		indicator.color = color;
		Useful.RepositionXY(indicator.cachedTransform, x, y, false);
		index++;
	}

	/// <summary>
	/// rangedMobsMap keeps each mob to one ranged indicator. The local index is just a throwaway,
	/// since the ranged path of showMobIndicator never reads or moves it.
	/// </summary>
	public void ShowRangedMobIndicator(Transform mob)
	{
		if (!rangedMobsMap.Contains(mob))
		{
			UISprite rangedMobIndicator = getRangedMobIndicator();
			rangedMobIndicator.alpha = 1f;
			int index = 0;
			showMobIndicator(rangedMobIndicator, mob, MobState.Attacking, 0f, true, ref index);
			rangedMobIndicatorsList.Add(new RangedMobData(rangedMobIndicator, mob));
			rangedMobsMap.Add(mob);
		}
	}

	/// <summary>
	/// Places one mob marker on a circle around MobIndicatorsCenterPoint. Regular markers come from
	/// the pool at index and skip mobs in view, dead or undefined. Ranged markers come from the
	/// caller and are drawn even when in view.
	/// </summary>
	private void showMobIndicator(UISprite mobIndicator, Transform mob, MobState mobState, float squareDistance, bool bRangedIndicator, ref int index)
	{
		float angleBetweenTwoObjects = Useful.GetAngleBetweenTwoObjects(FPSPlayer.Instance.CachedTransform, mob.position);
		float fieldOfView = FPSPlayer.Instance.mainCamera.fieldOfView;
		// The mob counts as in view when its horizontal angle lies within plus or minus the
		// camera's fieldOfView value.
		bool isInView = angleBetweenTwoObjects >= 0f - fieldOfView && angleBetweenTwoObjects <= fieldOfView;
		if (isInView && !bRangedIndicator)
		{
			return;
		}
		if (!bRangedIndicator)
		{
			if ((mobState == MobState.Dead) || (mobState == MobState.Undefined))
			{
				return;
			}
			if (index < mobIndicatorsList.size)
			{
				mobIndicator = mobIndicatorsList.buffer[index];
				mobIndicator.Visible = true;
			}
			else
			{
				mobIndicator = UI.AddUIObject<UISprite>(MobIndicatorsPanel.cachedGameObject, MobIndicatorPrefab);
				mobIndicatorsList.Add(mobIndicator);
			}
		}
		float radiusDelta = 0f;
		if (bRangedIndicator)
		{
			mobIndicator.Phase = (isInView ? 1 : 0);
			mobIndicator.color = ((!isInView) ? uiColors.AttackingMobStateIndicatorColor : Color.white);
			// Ranged markers switch sprite phase and ring distance depending on whether the mob is
			// in view, so visible and hidden shooters sit on different radii.
			radiusDelta = ((!isInView) ? InvisibleRangedMobsRadiusDelta : VisibleRangedMobsRadiusDelta);
		}
		else
		{
			Color color = Color.white;
			switch (mobState)
			{
			case MobState.Angry:
				color = uiColors.AngryMobStateIndicatorColor;
				break;
			case MobState.Attacking:
				color = uiColors.AttackingMobStateIndicatorColor;
				break;
			case MobState.LookingForPlayer:
				color = uiColors.SearchingForPlayerMobStateIndicatorColor;
				break;
			}
			// Alpha fades linearly with squared distance. Example: min 100, max 400 and distance
			// 250 give alpha 0.5.
			color.a = 1f - (squareDistance - sqrMobIndicatorMinDistance) / (sqrMobIndicatorMaxDistance - sqrMobIndicatorMinDistance);
			mobIndicator.color = color;
		}
		// The angle is turned into a point on the ring. An angle of 0 gives 180, which puts the
		// marker at center.y + radius; an angle of 90 gives center.x + radius. The rotation of
		// angle + 180 turns the sprite to match its place on the ring.
		float angle = 180f - angleBetweenTwoObjects;
		float posX = MobIndicatorsCenterPoint.x + (mobIndicatorsCircleRadius + radiusDelta) * Mathf.Sin(angle * ((float)Math.PI / 180f));
		float posY = MobIndicatorsCenterPoint.y - (mobIndicatorsCircleRadius + radiusDelta) * Mathf.Cos(angle * ((float)Math.PI / 180f));
		UI.RepositionXY(mobIndicator, posX, posY, true);
		Useful.SetRotationZ(mobIndicator.cachedTransform, angle + 180f);
		if (!bRangedIndicator)
		{
			index++;
		}
	}

	/// <summary>
	/// Ranged mob sprites are popped from a cache of released ones, and a new sprite from the
	/// prefab is made only when the cache is empty.
	/// </summary>
	private UISprite getRangedMobIndicator()
	{
		UISprite indicator = null;
		if (cachedRangedMobIndicatorsList.size > 0)
		{
			indicator = cachedRangedMobIndicatorsList.Pop();
			indicator.Visible = true;
		}
		else
		{
			indicator = UI.AddUIObject<UISprite>(MobIndicatorsPanel.cachedGameObject, RangedMobIndicatorPrefab);
		}
		return indicator;
	}

	/// <summary>
	/// Starts from every shown artifact indicator, removes those still backed by a reacting
	/// artifact in inventory slots 40 to 46, and stops indication for whatever is left.
	/// </summary>
	private void updateAnomalyIndicators()
	{
		tempArtifactIndicatorsSet.Clear();
		foreach (KeyValuePair<Item, UIArtifactIndicatorButton> pair in artifactIndicatorsMap)
		{
			tempArtifactIndicatorsSet.Add(pair.Value);
		}
		for (int i = 40; i < 47; i++)
		{
			Item itemForSlot = player.InventorySlots.GetItemForSlot(i);
			if (itemForSlot != null && itemForSlot.Type == Item.Types.ARTIFACT)
			{
				ArtifactItem artifactItem = (ArtifactItem)itemForSlot;
				// Only artifacts with a positive reaction state keep an indicator. When
				// indicateAnomaly returns null, nothing is removed from the leftover set.
				if (artifactItem.CurrentReactionState > 0f)
				{
					UIArtifactIndicatorButton indicatorButton = indicateAnomaly(artifactItem);
					if (indicatorButton != null)
					{
						tempArtifactIndicatorsSet.Remove(indicatorButton);
					}
				}
			}
		}
		foreach (UIArtifactIndicatorButton unusedIndicator in tempArtifactIndicatorsSet)
		{
			stopAnomalyIndication(unusedIndicator.Artifact);
		}
	}

	/// <summary>
	/// Each clicker notice fades out linearly over its sound period. Example: a period of 2 with
	/// 0.5 elapsed gives alpha 0.75.
	/// </summary>
	private void updateClickerNotifications()
	{
		bool anyRemoved = false;
		for (int i = 0; i < clickerNotificationsList.size; i++)
		{
			UIDebuffButton button = clickerNotificationsList.buffer[i];
			float elapsed = Time.time - button.ClickerSoundStartTime;
			// Once one clicker sound period has passed the button goes back to the debuff pool.
			if (elapsed >= button.ClickerSoundPeriod)
			{
				button.MobController = null;
				button.Alpha = 1f;
				button.Visible = false;
				DebuffsGroup.Reposition(true);
				anyRemoved = true;
				// Stepping i back after RemoveAt keeps the entry that moves into this slot from
				// being skipped. The availability callback runs once after the loop, not once per
				// removal.
				clickerNotificationsList.RemoveAt(i);
				i--;
			}
			else
			{
				button.Alpha = 1f - elapsed / button.ClickerSoundPeriod;
			}
		}
		if (anyRemoved)
		{
			onDebuffControlBecameAvailable();
		}
	}

	private void updateEnemyAlertNotifications()
	{
		// Attacking mobs from either AI counter mean high alert. Searching mobs count as low alert
		// only when no mob is attacking.
		bool highAlert = AI.MobStatesCounter[AIAttackingState] + BetterAI.MobStatesCounter[AIAttackingState] > 0;
		bool lowAlert = !highAlert && AI.MobStatesCounter[AILookingForPlayerState] + BetterAI.MobStatesCounter[AILookingForPlayerState] > 0;
		if (highAlert || lowAlert)
		{
			if (enemyAlertNotificator == null)
			{
				// Borrows the first hidden debuff button. If none is free, no notice is shown now
				// and the search repeats on the next call.
				for (int i = 0; i < debuffButtonsList.size; i++)
				{
					UIDebuffButton button = debuffButtonsList.buffer[i];
					if (!button.Visible)
					{
						enemyAlertNotificator = button;
						enemyAlertNotificator.Count = 1;
						enemyAlertNotificator.SetCustomTexture("MonsterAlertIndicator");
						enemyAlertNotificator.Visible = true;
						DebuffsGroup.Reposition(true);
						break;
					}
				}
			}
			if (enemyAlertNotificator != null)
			{
				// High alert shows the notice at full opacity and low alert at half.
				enemyAlertNotificator.Alpha = (highAlert ? 1f : 0.5f);
			}
		}
		else if (enemyAlertNotificator != null)
		{
			// Alpha is reset to 1 before the button goes back to the pool, so its next user does
			// not start half transparent.
			enemyAlertNotificator.Alpha = 1f;
			enemyAlertNotificator.Visible = false;
			enemyAlertNotificator = null;
			onDebuffControlBecameAvailable();
			DebuffsGroup.Reposition(true);
		}
	}

	private void updateRadiationShelterNotifications()
	{
		// Any radiation modifier other than exactly 1, lower or higher, counts as being in a
		// shelter.
		bool isSheltered = !(player.PlayerData.RadiationModificator == 1f);
		if (isSheltered)
		{
			if (radiationShelterNotificator == null)
			{
				for (int i = 0; i < debuffButtonsList.size; i++)
				{
					UIDebuffButton button = debuffButtonsList.buffer[i];
					if (!button.Visible)
					{
						radiationShelterNotificator = button;
						radiationShelterNotificator.Count = 1;
						radiationShelterNotificator.SetCustomBuffTexture("virusProtection");
						radiationShelterNotificator.Visible = true;
						DebuffsGroup.Reposition(true);
						break;
					}
				}
			}
		}
		else if (radiationShelterNotificator != null)
		{
			radiationShelterNotificator.Visible = false;
			radiationShelterNotificator = null;
			onDebuffControlBecameAvailable();
			DebuffsGroup.Reposition(true);
		}
	}

	private void checkRecipes()
	{
		// A time of 0 or less always lets the check run. Otherwise checks wait until the stored
		// time.
		if (nextRecipesCheckTime > 0f && Time.time < nextRecipesCheckTime)
		{
			return;
		}
		// No shortcut is offered while a QTE, crafting or placeholder placement is in progress.
		if (QTEController.Instance != null || CraftController.Instance != null || PlaceholderPlacementController.Instance != null)
		{
			return;
		}
		float nextCheckDelay = 0f;
		bool recipeShown = false;
		// Favourite recipes are tried before all others, and at most one shortcut is shown per
		// check. After a shortcut is shown, the next check waits 5 seconds; otherwise the delay of
		// 0 lets it run again on the next call.
		foreach (int favouriteRecipeID in player.PlayerData.FavouriteRecipeIDs)
		{
			RecipeData recipeData = recipesManager[favouriteRecipeID];
			recipeShown = checkRecipe(recipeData);
			if (recipeShown)
			{
				nextCheckDelay = 5f;
				break;
			}
		}
		if (!recipeShown)
		{
			foreach (KeyValuePair<int, RecipeData> recipes in recipesManager.RecipesMap)
			{
				recipeShown = checkRecipe(recipes.Value);
				if (recipeShown)
				{
					nextCheckDelay = 5f;
					break;
				}
			}
		}
		nextRecipesCheckTime = Time.time + nextCheckDelay;
	}

	/// <summary>
	/// Returns true only when it has just shown a new shortcut for this recipe. Along the way it
	/// also clears the stored report once the recipe can no longer be crafted.
	/// </summary>
	private bool checkRecipe(RecipeData recipe)
	{
		// A favourite recipe passes this first gate even when the player has no access to it.
		if (!player.CanPlayerAccessRecipe(recipe) && !player.PlayerData.IsRecipeBeingFavourite(recipe.ID))
		{
			return false;
		}
		// In the story tutorial only one set recipe is always allowed. Every other recipe needs
		// its mapped tutorial quest to be active, and a recipe with no mapping is refused.
		if (!player.PlayerData.IsTutorialOver && globalPlayerData.CurrentGameMode == GameModes.STORY && recipe.ID != settings.RecipeShortcutAlwaysShownInTutorial)
		{
			int questID = -1;
			if (!settings.TutorialQuestsNeededToUnblockShortcutsMap.TryGetValue(recipe.ID, out questID) || !player.PlayerData.IsQuestActive(questID))
			{
				return false;
			}
		}
		Item item = shopManager.GetAnyShopItem(recipe.ResultingItemID);
		if (item == null)
		{
			item = artifactsDescriptions.GetItemByID(recipe.ResultingItemID);
		}
		if (item == null || item.ShopInfo == null || item.ShopInfo.RequiredLevel > player.PlayerData.Level)
		{
			return false;
		}
		bool isPackItemAvailable = false;
		// Crafting needs both a nearby required construction and enough collectibles. The pack
		// availability flag it returns is not used here.
		bool canCraft = player.IsPlayerNearRequiredConstruction(recipe) && player.DoesPlayerHaveEnoughCollectiblesForPurchase(item, recipe, out isPackItemAvailable);
		bool wasReported = player.PlayerData.WasAvailableRecipeReported(recipe.ID);
		if (!wasReported && canCraft)
		{
			// If the player is near a construction, only recipes of that construction's type are
			// offered. With UNDEFINED, any type may be offered.
			if (nearbyConstructionType == RecipeData.Types.UNDEFINED || recipe.Type == nearbyConstructionType)
			{
				for (int i = 0; i < craftShortcutButtons.size; i++)
				{
					UICraftShortcutButton button = craftShortcutButtons.buffer[i];
					// A visible normal shortcut already showing the same resulting item blocks a
					// second one.
					if (button.Visible && button.SpecialType == UICraftShortcutButton.SpecialTypes.NONE && button.CurrentRecipe.ResultingItemID == recipe.ResultingItemID)
					{
						return false;
					}
				}
				ShowCraftShortcutButton(recipe, item, 8f, false);
				player.PlayerData.RegisterAvailableRecipeReport(recipe.ID);
				return true;
			}
		}
		if (wasReported && !canCraft)
		{
			player.PlayerData.RemoveAvailableRecipeReport(recipe.ID);
		}
		return false;
	}

	/// <summary>
	/// Shows shortcut buttons for queued crafts first, then for unpaused placeholders still under
	/// construction. It stops at the first ShowCraftShortcutButton call that returns false.
	/// </summary>
	private void showEntitiesBeingCrafted()
	{
		foreach (KeyValuePair<int, BetterList<CraftedItemData>> craftedItems in player.CraftedItemsMap)
		{
			for (int i = 0; i < craftedItems.Value.size; i++)
			{
				CraftedItemData craftedItemData = craftedItems.Value.buffer[i];
				if (!ShowCraftShortcutButton(craftedItemData.RecipeID, craftedItemData.ItemID, 0f, false))
				{
					// A false result here returns from the method, so the placeholder loop below
					// is skipped as well.
					return;
				}
			}
		}
		for (int j = 0; j < ConstructionPlaceholderTrigger.AllPlaceholders.Count; j++)
		{
			ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[j].Placeholder;
			if (placeholder.IsConstructionInProgress() && (!placeholder.IsCraftPaused) && !ShowCraftShortcutButton(placeholder.RecipeID, placeholder.ItemID, 0f, false))
			{
				break;
			}
		}
	}
}
