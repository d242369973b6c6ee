/*
 * Drives the HUD's crafting shortcut row, the construction and campfire-fuel ingredient buttons,
 * the vanishing shortcut animation and the message label. updateNearbyConstructionShortcuts is the
 * entry point when the player comes near a construction or leaves it. It clears outdated buttons,
 * keeps matching ones and refills the pool through showConstructionShortcuts and
 * ShowCraftShortcutButton. Each button it removes is copied into a separate animated pool by
 * StartVanishingCraftShortcutAnimation, and updateVanishingCraftShortcuts then moves it toward
 * RecipesTarget. All of these share the fixed craftShortcutButtons pool, where a hidden button
 * counts as a free slot, and they keep CraftHeaderLabel in sync with what is visible.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// UI class for heads-up display in game screen.
/// </summary>
public partial class HUD : CachedMonoBehaviour
{
	#region non-static
	/// <summary>
	/// Rebuilds the shortcut row for a construction type the player has just come near
	/// (bPlayerIsNearby true) or moved away from (false). It works in three passes: remove
	/// unrelated buttons, keep or clear matching ones, then add new buttons for the current type.
	/// </summary>
	private void updateNearbyConstructionShortcuts(RecipeData.Types nearbyConstructionType, bool bPlayerIsNearby)
	{
		// While this flag is set the row is frozen and no pass runs.
		if(bBlockNearbyConstructionShortcutsUpdate)
			return;

		// Both extra types start equal to the given type, so comparing against them changes
		// nothing unless a branch below widens the set of related types.
		RecipeData.Types nearbyConstructionType2 = nearbyConstructionType; // Better equivalent type
		RecipeData.Types nearbyConstructionType3 = nearbyConstructionType; // Worse or equivalent type
		// Near a stove, campfire and fireplace recipes count as related too, so the set becomes
		// {STOVE, CAMPFIRE, FIREPLACE}. The branch only applies when the flag agrees with the
		// player's near-stove state.
		if(nearbyConstructionType == RecipeData.Types.STOVE && bPlayerIsNearby == player.PlayerData.IsNearStove)
		{
			nearbyConstructionType2 = RecipeData.Types.CAMPFIRE;
			nearbyConstructionType3 = RecipeData.Types.FIREPLACE;
		}
		else if(nearbyConstructionType == RecipeData.Types.CAMPFIRE && bPlayerIsNearby == player.PlayerData.IsNearFireplace)
		{
			nearbyConstructionType2 = RecipeData.Types.FIREPLACE;
		}
		else if(nearbyConstructionType == RecipeData.Types.FIREPLACE)
		{
			// The parameter itself is rewritten here, while both extra types stay FIREPLACE. The
			// set becomes {CAMPFIRE, FIREPLACE}, and every later pass, including the CONSTRUCTION
			// and PUDDLE checks, sees CAMPFIRE.
			nearbyConstructionType = RecipeData.Types.CAMPFIRE;
		}
		else if(nearbyConstructionType == RecipeData.Types.METAL_WORKBENCH && bPlayerIsNearby == player.PlayerData.IsNearMetalWorkbench)
		{
			nearbyConstructionType2 = RecipeData.Types.WORKBENCH;
		}
		else if(nearbyConstructionType == RecipeData.Types.WORKBENCH && bPlayerIsNearby == player.PlayerData.IsNearMetalWorkbench)
		{
			nearbyConstructionType2 = RecipeData.Types.METAL_WORKBENCH;
		}

		// The removal pass runs only on approach. When leaving, matching buttons are handled by
		// the keep pass below.
		if(bPlayerIsNearby)
		{
			// removing all crafting shortcut buttons not for nearby construction or for better or equivalent type construction
			for(int i = 0; i < craftShortcutButtons.size; ++i)
			{
				UICraftShortcutButton button = craftShortcutButtons.buffer[i];
				if(!button.Visible)
					continue;

				// Special buttons (build, cancel, puddle) are always cleared on approach and are
				// recreated below if they still apply.
				if(button.SpecialType != UICraftShortcutButton.SpecialTypes.NONE)
				{
					button.SetData(null, null, 0);
				}
				else if(button.ProgressBar.Visible)
				{
					// button with current crafting MUST NOT be canceled
				}
				else if
				(
					nearbyConstructionType == RecipeData.Types.CONSTRUCTION ||
					(
						button.CurrentRecipe.Type != nearbyConstructionType &&
						button.CurrentRecipe.Type != nearbyConstructionType2 &&
						button.CurrentRecipe.Type != nearbyConstructionType3
					)
				)
				{
					// A recipe of UNKNOWN type also has its availability report dropped from the
					// player data before its button goes away.
					if(button.CurrentRecipe.Type == RecipeData.Types.UNKNOWN)
						player.PlayerData.RemoveAvailableRecipeReport(button.CurrentRecipe.ID);

					// The animation copies CurrentRecipe and CurrentItem from this button, so it
					// has to start before SetData clears them.
					StartVanishingCraftShortcutAnimation(button);
					button.SetData(null, null, 0);
				}
			}
		}

		// keeping crafting shortcut buttons for nearby construction and for better or equivalent type construction
		for(int i = 0; i < craftShortcutButtons.size; ++i)
		{
			UICraftShortcutButton button = craftShortcutButtons.buffer[i];
			if(!button.Visible)
				continue;

			// Handles buttons whose recipe type is in the related set.
			if(button.SpecialType == UICraftShortcutButton.SpecialTypes.NONE
			&& (button.CurrentRecipe.Type == nearbyConstructionType || button.CurrentRecipe.Type == nearbyConstructionType2 || button.CurrentRecipe.Type == nearbyConstructionType3)
			)
			{
				if(bPlayerIsNearby)
				{
					BetterList<CraftedItemData> craftedItemDataList = null;
					// TryGetValue sets the out value to its default (null) on a miss. The explicit
					// null keeps the check below uniform.
					if(!player.CraftedItemsMap.TryGetValue(button.CurrentRecipe.ID, out craftedItemDataList))
						craftedItemDataList = null;

					// If nothing for this recipe is being crafted and the player cannot pay for
					// it, the shortcut is dropped. A recipe already in progress is kept regardless
					// of cost.
					if(craftedItemDataList == null || craftedItemDataList.size == 0)
					{
						// Checking if player has enough collectibles to start crafting item or recipe
						bool bPaymentTypeCollectible = false;
						if(!player.DoesPlayerHaveEnoughCollectiblesForPurchase(null, button.CurrentRecipe, out bPaymentTypeCollectible))
						{
							button.SetData(null, null, 0);
							continue;
						}
					}

					// While the player stays near, a matching shortcut must not vanish on its own
					// timer.
					button.IsVanishingAllowed = false;
				}
				else if(button.ProgressBar.Visible)
				{
					// After leaving, a button with a visible progress bar stays shown but may now
					// vanish on its own timer.
					button.IsVanishingAllowed = true;
				}
				else
				{
					// After leaving, a matching button with no progress is cleared at once.
					button.SetData(null, null, 0);
				}

				continue;
			}

			// Non-matching buttons still left: on approach every one of them is examined, and
			// after leaving only special buttons are.
			if(bPlayerIsNearby || button.SpecialType != UICraftShortcutButton.SpecialTypes.NONE)
			{
				// player is near construction, analyzing if button is outdated
				// player is not near construction, analyzing if puddle button is outdated
				if(button.SpecialType == UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT)
				{
					// A puddle shortcut survives only while the current nearby type (read through
					// the property, not the parameter) is PUDDLE and the inventory still holds the
					// item it exchanges.
					List<Item> items = (NearbyConstructionType == RecipeData.Types.PUDDLE) ? player.Inventory.GetItemsByID(button.CurrentItem.ID) : null;
					if(items == null || items.Count == 0)
						button.SetData(null, null, 0);
				}
				else
				{
					button.SetData(null, null, 0);
				}
			}
		}

		if(bPlayerIsNearby)
		{
			// Near an unfinished construction the row holds only the build controls.
			if(nearbyConstructionType == RecipeData.Types.CONSTRUCTION)
			{
				// Detaching every button and then re-attaching them in buffer order makes the
				// group's children follow the buffer order before Reposition lays them out.
				for(int i = 0; i < craftShortcutButtons.size; ++i)
				{
					UICraftShortcutButton button = craftShortcutButtons.buffer[i];
					button.CachedTransform.parent = CraftShortcutsGroup.CachedTransform.parent;
				}

				for(int i = 0; i < craftShortcutButtons.size; ++i)
				{
					UICraftShortcutButton button = craftShortcutButtons.buffer[i];
					button.CachedTransform.parent = CraftShortcutsGroup.CachedTransform;
				}

				// The cancel button, when present, takes slot 0 and pushes the build button to
				// slot 1. Otherwise the build button takes slot 0.
				int buttonIndex = 0;
				// A ManualPlaceholderRecipeID of -1 is the case where the build can also be
				// cancelled.
				if(nearestPlaceholderTrigger != null && nearestPlaceholderTrigger.ManualPlaceholderRecipeID == -1)
				{
					UICraftShortcutButton button = craftShortcutButtons.buffer[buttonIndex];
					button.SetCustomData(UICraftShortcutButton.SpecialTypes.BUILD_CANCEL_BUTTON, 0.0f);
					buttonIndex += 1;
				}

				UICraftShortcutButton button2 = craftShortcutButtons.buffer[buttonIndex];
				// The build button is given the placeholder recipe's ActualCraftTime as its
				// duration.
				button2.SetCustomData(UICraftShortcutButton.SpecialTypes.BUILD_BUTTON, nearestPlaceholderTrigger.Placeholder.Recipe.ActualCraftTime);

				CraftShortcutsGroup.Reposition(true);
			}
			else if(nearbyConstructionType == RecipeData.Types.PUDDLE)
			{
				bool bShortcutAdded = false;
				Dictionary<int, int> puddleReplacingMap = null;
				string headerLocalizationKey = string.Empty;
				// The zone type picks both the exchange map and the header key. Any zone other
				// than ACID or WATER leaves the map null, so no puddle button is added.
				switch(FPSPlayer.Instance.PuddleZoneType)
				{
					case WaterFreeZoneTrigger.ZoneTypes.ACID:
					{
						puddleReplacingMap = settings.AcidPuddleExchangeMap;
						headerLocalizationKey = "UI/HUD/CollectAcid";
						break;
					}
					case WaterFreeZoneTrigger.ZoneTypes.WATER:
					{
						puddleReplacingMap = settings.WaterPuddleExhchangeMap;
						headerLocalizationKey = "UI/HUD/GatherWater";
						break;
					}
				}

				if(puddleReplacingMap != null)
				{
					// iterating over puddle replacing items
					foreach(KeyValuePair<int, int> kv in puddleReplacingMap)
					{
						// For each exchange key, the scan below checks whether a visible puddle
						// button already shows that item and remembers the first hidden button as
						// a free slot.
						UICraftShortcutButton availableShortcutButton = null;

						// getting existing puddle shortcut buttons
						bool bFound = false;
						for(int i = 0; i < craftShortcutButtons.size; ++i)
						{
							UICraftShortcutButton button = craftShortcutButtons.buffer[i];
							if(button.Visible)
							{
								// player have already some puddle shortcuts
								if(button.SpecialType == UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT && button.CurrentItem.ID == kv.Key)
								{
									bFound = true;
									break;
								}
							}
							else
							{
								// found current hidden, but existing shortcut button
								if(availableShortcutButton == null)
									availableShortcutButton = button;
							}
						}

						// updating puddle replacing buttons with current item
						if(!bFound && availableShortcutButton != null)
						{
							// A new puddle button appears only if the player carries the input
							// item (the map key). Its shop item is the exchange result (the map
							// value).
							List<Item> availableItems = player.Inventory.GetItemsByID(kv.Key);
							if(availableItems != null && availableItems.Count > 0)
							{
								Item shopItem = shopManager.GetAnyShopItem(kv.Value);
								availableShortcutButton.SetCustomData(UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT, 0, availableItems[0], shopItem);
								bShortcutAdded = true;
							}
						}
					}
				}

				// The header and layout change only when at least one puddle button was actually
				// added in this call.
				if(bShortcutAdded)
				{
					CraftHeaderLabel.text = locale.Get(headerLocalizationKey);
					CraftHeaderLabel.Visible = true;
					CraftShortcutsGroup.Reposition(true);
				}
			}
			else
			{
				// Shows shortcuts for every type in the related set. Near a fireplace the calls
				// are CAMPFIRE, FIREPLACE and FIREPLACE again, and the repeated recipes cause no
				// duplicates because ShowCraftShortcutButton returns true for a recipe already
				// shown.
				showConstructionShortcuts(nearbyConstructionType);
				if(nearbyConstructionType2 != nearbyConstructionType)
					showConstructionShortcuts(nearbyConstructionType2);
				if(nearbyConstructionType3 != nearbyConstructionType)
					showConstructionShortcuts(nearbyConstructionType3);
			}
		}
		else
		{
			// On leaving, the row falls back to showing what is currently being crafted.
			showEntitiesBeingCrafted();
		}
	}

	/// <summary>
	/// Adds a shortcut for each recipe of the given type that the player can use here. It returns
	/// early when the type has no recipes, or when ShowCraftShortcutButton reports no free slot,
	/// which stops the remaining recipes.
	/// </summary>
	private void showConstructionShortcuts(RecipeData.Types constructionType)
	{
		BetterList<RecipeData> typeRecipesList = null;
		if(!recipesManager.TypeRecipesMap.TryGetValue(constructionType, out typeRecipesList))
			return;

		// Blocking craft types cannot be shown unaffordable even while in progress, because such
		// recipes are skipped below.
		bool bBuildable = !RecipeData.IsBlockingCraftType(constructionType);

		float distance;
		Vector3 playerPosition = FPSPlayer.Instance.CachedTransform.position;

		for(int i = 0; i < typeRecipesList.size; ++i)
		{
			RecipeData recipe = typeRecipesList.buffer[i];

			// Recipes the player can neither access nor has marked as favourite are skipped.
			if(!player.CanPlayerAccessRecipe(recipe) && !player.PlayerData.IsRecipeBeingFavourite(recipe.ID))
				continue;

			bool bPaymentTypeCollectible = false;
			// An unaffordable recipe is still shown if it is already being crafted at the
			// construction nearest to the player.
			if(!player.DoesPlayerHaveEnoughCollectiblesForPurchase(null, recipe, out bPaymentTypeCollectible))
			{
				// recipe is already being crafted or preparing to be crafted
				BetterList<CraftedItemData> craftedItemDataList = null;
				// A blocking type or a recipe with no crafting entries skips the shortcut.
				if(!bBuildable || !player.CraftedItemsMap.TryGetValue(recipe.ID, out craftedItemDataList))
					continue;

				if(craftedItemDataList != null)
				{
					bool bFound = false;
					for(int j = 0; j < craftedItemDataList.size; ++j)
					{
						CraftedItemData craftedItemData = craftedItemDataList.buffer[j];
						// A crafting entry matches when the nearest entity of the recipe's type
						// sits at exactly the position stored in NearestLinkedEntityPosition.
						// Other recipe types never match.
						switch(recipe.Type)
						{
							case RecipeData.Types.CAMPFIRE:
							{
								ICampfireConstruction campfire = player.PlayerData.GetClosestCampfire(playerPosition, false, out distance);
								if(campfire != null && campfire.CachedTransform.position == craftedItemData.NearestLinkedEntityPosition)
									bFound = true;
								break;
							}
							case RecipeData.Types.FIREPLACE:
							{
								ICampfireConstruction fireplace = player.PlayerData.GetClosestFireplace(playerPosition, false, out distance);
								if(fireplace != null && fireplace.CachedTransform.position == craftedItemData.NearestLinkedEntityPosition)
									bFound = true;
								break;
							}
							case RecipeData.Types.FUMATORY:
							{
								Fumatory fumatory =	Fumatory.GetNearest(playerPosition, false, out distance);
								if(fumatory != null && fumatory.CachedTransform.position == craftedItemData.NearestLinkedEntityPosition)
									bFound = true;
								break;
							}
							case RecipeData.Types.POT_STILL:
							{
								PotStill potStill =	PotStill.GetNearest(playerPosition, false, out distance);
								if(potStill != null && potStill.CachedTransform.position == craftedItemData.NearestLinkedEntityPosition)
									bFound = true;
								break;
							}
							case RecipeData.Types.STOVE:
							{
								Stove stove =	Stove.GetNearest(playerPosition, false, out distance);
								if(stove != null && stove.CachedTransform.position == craftedItemData.NearestLinkedEntityPosition)
									bFound = true;
								break;
							}
						}
					}

					// An unaffordable recipe in progress only at other constructions gets no
					// shortcut here.
					if(!bFound)
					{
						continue;
					}
				}
			}

			// passing no visibility time to indicate that shortcut must be vivible while near construction is visible
			if(!ShowCraftShortcutButton(recipe.ID, recipe.ResultingItemID, 0, true))
				return;
		}
	}

	/// <summary>
	/// Looks up the recipe by ID and the item in the shop catalogue, falling back to the artifact
	/// descriptions, then delegates to the overload below.
	/// </summary>
	public bool ShowCraftShortcutButton(int recipeID, int itemID, float visibilityTime, bool bPreventVanishing = false)
	{
		RecipeData recipe = recipesManager[recipeID];
		Item item = shopManager.GetAnyShopItem(itemID);
		if(item == null)
			item = artifactsDescriptions.GetItemByID(itemID);

		return ShowCraftShortcutButton(recipe, item, visibilityTime, bPreventVanishing);
	}

	/// <summary>
	/// Puts the recipe in the first hidden button. It returns false while the construction header
	/// is shown or when every button is visible. It returns true at once, without changes, if a
	/// normal button already shows the same recipe ID or the same item ID.
	/// </summary>
	public bool ShowCraftShortcutButton(RecipeData recipe, Item item, float visibilityTime, bool bPreventVanishing = false)
	{
		if(ConstructionHeaderLabel.Visible)
			return false;

		int freeButtonIndex = -1;
		int visibleButtonCount = 0;
		for(int i = 0; i < craftShortcutButtons.size; ++i)
		{
			UICraftShortcutButton button = craftShortcutButtons.buffer[i];
			if(button.Visible)
			{
				visibleButtonCount += 1;
				if(button.SpecialType == UICraftShortcutButton.SpecialTypes.NONE
				&& (button.CurrentRecipe.ID == recipe.ID || button.CurrentItem.ID == item.ID))
				{
					return true;
				}
			}
			else if(freeButtonIndex == -1)
			{
				freeButtonIndex = i;
			}
		}

		if(freeButtonIndex != -1)
		{
			// Reaching the desired limit does not block the new button; instead one visible
			// non-puddle button is allowed to vanish.
			if(visibleButtonCount >= settings.HUDDesiredCraftShortcutsLimit)
			{
				// desired shortcut buttons limit is reached, finding one with earliest vanishing time
				UICraftShortcutButton shortcutButton = null;
				for(int i = 0; i < craftShortcutButtons.size; ++i)
				{
					UICraftShortcutButton currentShortcutButton = craftShortcutButtons.buffer[i];
					if(currentShortcutButton.Visible && currentShortcutButton.SpecialType != UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT)
					{
						// The choice keeps the first candidate unless both it and the current
						// button have a nonzero VanishingTime and the current one is earlier. With
						// times 12, 8, 0 the choice goes 12, then 8, and stays 8, since a zero
						// time is never chosen over a nonzero one. A first candidate with time 0
						// is never replaced.
						if(shortcutButton == null || (shortcutButton.VanishingTime != 0 && currentShortcutButton.VanishingTime != 0 && currentShortcutButton.VanishingTime < shortcutButton.VanishingTime))
							shortcutButton = currentShortcutButton;
					}
				}

				if(shortcutButton != null)
					shortcutButton.AllowVanishing = true;
			}

			UICraftShortcutButton availableCraftShortcutButton = craftShortcutButtons.buffer[freeButtonIndex];
			availableCraftShortcutButton.SetData(recipe, item, visibilityTime);

			// Construction shortcuts pass true so the button stays while the construction is near.
			// Timed shortcuts keep their visibility time.
			if(bPreventVanishing)
				availableCraftShortcutButton.IsVanishingAllowed = false;

			updateCraftHeaderText();
			CraftHeaderLabel.Visible = true;
		}

		return (freeButtonIndex != -1);
	}

	/// <summary>
	/// Updates the layout for a button about to hide. The button is taken out of the group, the
	/// group is repositioned without it, and the button is put back so the pool stays complete. The
	/// header stays visible only if any other button is visible.
	/// </summary>
	public void HideCraftShortcutButton(UICraftShortcutButton shortcutButton)
	{
		int visibleButtonCount = 0;
		for(int i = 0; i < craftShortcutButtons.size; ++i)
		{
			UICraftShortcutButton button = craftShortcutButtons.buffer[i];
			if(button == shortcutButton)
			{
				button.CachedTransform.parent = CraftShortcutsGroup.CachedTransform.parent;
				CraftShortcutsGroup.Reposition(true);
				button.CachedTransform.parent = CraftShortcutsGroup.CachedTransform;
			}
			else if(button.Visible)
			{
				visibleButtonCount += 1;
			}
		}

		updateCraftHeaderText();
		CraftHeaderLabel.Visible = (visibleButtonCount > 0);
	}

	/// <summary>
	/// Reads the nearbyConstructionType field, not a parameter. PUDDLE uses the zone-specific
	/// collect or gather key, and every other type uses the generic craft header.
	/// </summary>
	private void updateCraftHeaderText()
	{
		string headerText = string.Empty;
		if(nearbyConstructionType == RecipeData.Types.PUDDLE)
		{
			switch(FPSPlayer.Instance.PuddleZoneType)
			{
				case WaterFreeZoneTrigger.ZoneTypes.ACID:
				{
					headerText = "UI/HUD/CollectAcid";
					break;
				}
				case WaterFreeZoneTrigger.ZoneTypes.WATER:
				{
					headerText = "UI/HUD/GatherWater";
					break;
				}
			}
		}
		else
		{
			headerText = "UI/HUD/CraftHeader";
		}

		CraftHeaderLabel.text = locale.Get(headerText);
	}

	/// <summary>
	/// Starts location's animation for disposable craft shortcut, this shorctut is used to signal that craft have started or finished.
	/// </summary>
	/// <param name="shortcutButton">Button that is used as a start position for animation.</param>
	public void StartVanishingCraftShortcutAnimation(UICraftShortcutButton shortcutButton)
	{
		// Reuses the first hidden button of the animated pool. The pool only grows, adding a
		// non-clickable copy with a 0 to 1 interpolator when all are busy.
		UICraftShortcutButton availableCraftShortcutButton = null;
		for(int i = 0; i < animatedCraftShortcutButtons.size; ++i)
		{
			UICraftShortcutButton button = animatedCraftShortcutButtons.buffer[i];
			if(!button.Visible)
			{
				availableCraftShortcutButton = button;
				break;
			}
		}

		if(availableCraftShortcutButton == null)
		{
			availableCraftShortcutButton = UI.AddUIObject<UICraftShortcutButton>(RecipesTarget.parent.gameObject, CraftShortcutPrefab);
			availableCraftShortcutButton.IsClickable = false;
			availableCraftShortcutButton.Interpolator = new CustomInterpolator(settings.HUDCraftShortcutVanishingAnimationTime, 0.0f, 1.0f, true);

			animatedCraftShortcutButtons.Add(availableCraftShortcutButton);
		}
		availableCraftShortcutButton.SetData(shortcutButton.CurrentRecipe, shortcutButton.CurrentItem, 0);
		UI.RepositionXY(availableCraftShortcutButton, shortcutButton.CachedTransform.localPosition.x, shortcutButton.CachedTransform.localPosition.y);

		Transform parentTransform = shortcutButton.CachedTransform.parent;
		// The start point adds the source button's local position to its parent's local position,
		// placing it in the same space as RecipesTarget under the common parent.
		availableCraftShortcutButton.AnimationStartPosition.x = shortcutButton.CachedTransform.localPosition.x + parentTransform.localPosition.x;
		availableCraftShortcutButton.AnimationStartPosition.y = shortcutButton.CachedTransform.localPosition.y + parentTransform.localPosition.y;

		// since horizontal track is longer than vertical track recalculating animation duration
		float verticalDistance = Mathf.Sqrt((availableCraftShortcutButton.AnimationStartPosition.y - RecipesTarget.localPosition.y) * (availableCraftShortcutButton.AnimationStartPosition.y - RecipesTarget.localPosition.y));
		// The duration is scaled by the full distance over the vertical distance. With a delta of
		// (300, 400) to the target, the actual distance is 500 and the vertical one 400, so the
		// duration becomes 1.25 times the setting.
		float actualDistance = new Vector2(availableCraftShortcutButton.AnimationStartPosition.x - RecipesTarget.localPosition.x, availableCraftShortcutButton.AnimationStartPosition.y - RecipesTarget.localPosition.y).magnitude;
		availableCraftShortcutButton.Interpolator.Duration = settings.HUDCraftShortcutVanishingAnimationTime * (actualDistance / verticalDistance);
		availableCraftShortcutButton.Interpolator.Start();

		availableCraftShortcutButton.Visible = true;

		// Placing the button at once keeps it from showing a frame at its stale position.
		updateVanishingCraftShortcuts(availableCraftShortcutButton);
	}

	/// <summary>
	/// Moves each visible animated button along a straight line from AnimationStartPosition to
	/// RecipesTarget by the interpolator value. A null filter updates all buttons, otherwise only
	/// the given one.
	/// </summary>
	private void updateVanishingCraftShortcuts(UICraftShortcutButton filter = null)
	{
		for(int i = 0; i < animatedCraftShortcutButtons.size; ++i)
		{
			UICraftShortcutButton button = animatedCraftShortcutButtons.buffer[i];
			if(button.Visible)
			{
				if(filter == null || filter == button)
				{
					Vector2 localPosition = button.CachedTransform.localPosition;

					float value = button.Interpolator.GetValue();
					localPosition.x = button.AnimationStartPosition.x + (RecipesTarget.localPosition.x - button.AnimationStartPosition.x) * value;
					localPosition.y = button.AnimationStartPosition.y + (RecipesTarget.localPosition.y - button.AnimationStartPosition.y) * value;
					UI.RepositionXY(button, localPosition.x, localPosition.y);

					// When the interpolator finishes, the copy hides and the recipes button
					// animation starts unless it is already running.
					if(!button.Interpolator.IsActive)
					{
						button.Visible = false;
						if(!recipesButtonInterpolator.IsActive)
							recipesButtonInterpolator.Start();
					}
				}
			}
		}
	}

	/// <summary>
	/// Updates campfire fuel buttons.
	/// </summary>
	public void updateCampfireFuelButtons()
	{
		// Fills the shared ingredient button pool in one of two modes. Near a construction
		// placeholder it lists the required ingredients; otherwise, around camp, it lists burnable
		// fuel. Unused buttons are hidden at the end.
		int buttonIndex = 0;
		ConstructionActionsLabel.Visible = (ConstructionPlaceholderTrigger.NearestPlaceholder != null);
		ConstructionHeaderLabel.Visible = (ConstructionPlaceholderTrigger.NearestPlaceholder != null);
		if(ConstructionPlaceholderTrigger.NearestPlaceholder != null)
		{
			bool bConstructionCanBeFinished = true;
			// This is a field rather than a local, so the result stays available to the rest of
			// the HUD after this call.
			bConstructionCanBeBuilt = true;

			ConstructionPlaceholder nearestPlaceholder = ConstructionPlaceholderTrigger.NearestPlaceholder.Placeholder;
			// Bonus recipes are never auto-finished here, and their header stays hidden.
			if(nearestPlaceholder.Recipe.IsBonusRecipe)
			{

				bConstructionCanBeFinished = false;
				ConstructionHeaderLabel.Visible = false;
			}

			Item item = shopManager.GetAnyShopItem(nearestPlaceholder.Recipe.ResultingItemID);

			string craftHeaderText = locale.Get("UI/HUD/CraftHeader");
			// The last two characters of the localized craft header are cut off and replaced by
			// the item title and a colon.
			ConstructionActionsLabel.text = craftHeaderText.Substring(0, craftHeaderText.Length - 2) + " " + item.Title + ":";
			foreach(KeyValuePair<int, int> kv in nearestPlaceholder.Recipe.RequiredIngredientsMap)
			{
				UICustomButton campfireFuelButton = campfireFuelButtons.buffer[buttonIndex];

				Item ingredientItem = shopManager.GetAnyShopItem(kv.Key);
				if(ingredientItem == null)
					ingredientItem = artifactsDescriptions.GetItemByID(kv.Key);

				if(ingredientItem != null)
				{
					int count = kv.Value;
					int tempIngredientCount = nearestPlaceholder.GetTotalAmount(kv.Key);
					int playerIngredientCount = player.Inventory.GetTotalAmount(ingredientItem.ID);

					string ingredientCountText = string.Empty;
					CampfireFuelButtonStates phase = CampfireFuelButtonStates.DEFAULT;
					// Example: with 3 required, 1 placed and 2 carried, the text is "1 / " plus
					// the insufficient colour and "3", the phase is INGREDIENTS_CAN_BE_ADDED,
					// finishing is false, and building stays possible since 1 + 2 >= 3.
					if(tempIngredientCount < count)
					{
						if(playerIngredientCount > 0)
						{
							ingredientCountText = tempIngredientCount + " / " + encodedInsufficientAmountColor + count + "[-]";
							phase = CampfireFuelButtonStates.INGREDIENTS_CAN_BE_ADDED;
						}
						else
						{
							ingredientCountText = encodedInsufficientAmountColor + tempIngredientCount + " / " + count + "[-]";
							phase = CampfireFuelButtonStates.NO_INGREDIENTS;
						}
					}
					else
					{
						ingredientCountText = encodedAllIngredientsAddedColor + tempIngredientCount + " / " + count + "[-]";
						phase = CampfireFuelButtonStates.INGREDIENTS_ADDED;
					}

					// The optimal crafting recipe is looked up only when the ingredient is
					// complete or the player carries none, so the button data can point to a way
					// to make it.
					List<Item> ingredientItems = (tempIngredientCount < count) ? player.Inventory.GetItemsByID(ingredientItem.ID) : null;
					RecipeData ingredientCraftRecipe = null;
					if(ingredientItems == null || ingredientItems.Count == 0)
					{
						recipesList.Clear();
						recipesManager.FindRecipes(ingredientItem.ID, null, ref recipesList);
						ingredientCraftRecipe = recipesManager.SelectOptimalRecipe(ref recipesList);
					}

					campfireFuelButton.Phase = (int)phase;
					campfireFuelButton.IsClickable = ((tempIngredientCount < count) && true);
					campfireFuelButton.Text = ingredientCountText;
					campfireFuelButton.OverlayText = string.Empty;
					campfireFuelButton.DynamicIcon = ingredientItem.IconName;
					// In this mode UserData is an IngredientData. In camp mode it is the plain
					// item ID, so click handlers must tell the two apart.
					campfireFuelButton.UserData = new IngredientData(ingredientItem.ID, ingredientCraftRecipe);
					campfireFuelButton.Visible = true;

					if(tempIngredientCount < count)
						bConstructionCanBeFinished = false;

					if(tempIngredientCount + playerIngredientCount < count)
						bConstructionCanBeBuilt = false;
				}
				else
				{
						// An ingredient ID with no known item makes the construction impossible
						// both to finish and to build.
						bConstructionCanBeFinished = false;
						bConstructionCanBeBuilt = false;
				}

				buttonIndex += 1;
			}

			// Once every ingredient is placed, the trigger's nearest placeholder is cleared and
			// building starts straight away.
			if(bConstructionCanBeFinished)
			{
				ConstructionPlaceholderTrigger.NearestPlaceholder = null;

				Item item2 = shopManager.GetAnyShopItem(nearestPlaceholder.Recipe.ResultingItemID);
				player.StartBuildingConstruction(nearestPlaceholder, item2, nearestPlaceholder.Recipe);
			}
		}
		else if(player.PlayerData.IsAroundCamp)
		{
			// summing up amounts of fuel items with the same ID
			campfireIngredientsMap.Clear();
			// Totals the inventory amounts per item ID over the fuel types, in the order of
			// CampfireFuelTypesOrder. Only firewood and weapon items with positive ThermalPower
			// count.
			for(int i = 0; i < CampfireFuelTypesOrder.Length; ++i)
			{
				Item.Types type = CampfireFuelTypesOrder[i];
				List<Item> items = player.Inventory.GetItemsByType(type);

				if(items == null)
					continue;

				for(int j = 0; j < items.Count; ++j)
				{
					Item item = items[j];

					float thermalPower = 0;

					if (item.Type == Item.Types.FIREWOOD)
					{
						FirewoodItem firewoodItem = (FirewoodItem)item;
						thermalPower = firewoodItem.ThermalPower;
					}
					else if (item.Type == Item.Types.WEAPON)
					{
						WeaponItem weaponItem = (WeaponItem)item;
						thermalPower = weaponItem.ThermalPower;
					}

					if(thermalPower <= 0)
						continue;

					if(campfireIngredientsMap.ContainsKey(item.ID))
						campfireIngredientsMap[item.ID] += item.Amount;
					else
						campfireIngredientsMap.Add(item.ID, item.Amount);
				}
			}

			// Each fuel ID gets one button showing the burn time one unit adds, with "1 / total"
			// as the overlay. The loop stops when the pool is full.
			foreach(KeyValuePair<int, int> kv in campfireIngredientsMap)
			{
				UICustomButton campfireFuelButton = campfireFuelButtons.buffer[buttonIndex];

				Item ingredientItem = shopManager.GetAnyShopItem(kv.Key);
				if(ingredientItem == null)
					ingredientItem = artifactsDescriptions.GetItemByID(kv.Key);

				float realThermalPower = 0;

				if (ingredientItem.Type == Item.Types.FIREWOOD)
				{
					FirewoodItem firewoodItem = (FirewoodItem)ingredientItem;
					realThermalPower = firewoodItem.RealThermalPower;
				}
				else if (ingredientItem.Type == Item.Types.WEAPON)
				{
					WeaponItem weaponItem = (WeaponItem)ingredientItem;
					realThermalPower = weaponItem.RealThermalPower;
				}

				campfireFuelButton.Phase = (int)CampfireFuelButtonStates.DEFAULT;
				campfireFuelButton.IsClickable = true;
				campfireFuelButton.DynamicIcon = ingredientItem.IconName;
				campfireFuelButton.Text = "+" + DayController.RSecondsToString(realThermalPower);
				campfireFuelButton.OverlayText = "1 / " + kv.Value;
				campfireFuelButton.UserData = kv.Key;
				campfireFuelButton.Visible = true;

				buttonIndex += 1;
				if(buttonIndex >= campfireFuelButtons.size)
					break;
			}
		}

		// The fuel header shows only in camp mode with no placeholder and at least one button
		// filled.
		CampfireFuelHeaderLabel.Visible = (ConstructionPlaceholderTrigger.NearestPlaceholder == null && player.PlayerData.IsAroundCamp && buttonIndex > 0);

		for(;buttonIndex < campfireFuelButtons.size; ++buttonIndex)
		{
			UICustomButton button = campfireFuelButtons[buttonIndex];
			button.Visible = false;
		}

		CampfireFuelGroup.Reposition(true);
	}

	/// <summary>
	/// Sets the message label from the message source and its hide time. The task and sub-task
	/// branches and plain strings fall through to show the label for the message duration.
	/// </summary>
	private void processMessage(MessageData messageData)
	{
		if(messageData.MessageSource is TaskData)
		{
			processTaskMessage((TaskData)messageData.MessageSource);
		}
		else if(messageData.MessageSource is SubTaskData)
		{
			processSubTaskMessage((SubTaskData)messageData.MessageSource);
		}
		else if(messageData.MessageSource is GlobalTaskData)
		{
			GlobalTaskData globalTaskData = (GlobalTaskData)messageData.MessageSource;
			// A global task message never shows on this label. Non-active states go to the quest
			// message instead, and the hide time is set to now in both cases.
			if(globalTaskData.State == BaseTaskData.States.ACTIVE)
			{
				messageHideTime = Time.time;
			}
			else
			{
				processGlobalTaskMessage(globalTaskData);
				messageHideTime = Time.time;
			}
			return;
		}
		else if(messageData.MessageSource is QuestTaskData)
		{
			// A quest task message hides the label at once.
			messageHideTime = Time.time;
			return;
		}
		else
		{
			// A plain string source is passed to the localizer unless it is flagged as already
			// localized.
			MessageLabel.text = messageData.bAlreadyLocalized ? (string)messageData.MessageSource : locale.Get((string)messageData.MessageSource);
		}

		MessageLabel.Visible = true;
		// A duration of 0 selects the default MessageTTL.
		messageHideTime = Time.time + ((messageData.MessageDuration == 0) ? MessageTTL : messageData.MessageDuration);
	}

	private void processTaskMessage(TaskData task)
	{
		if(task.Type == TaskTypes.RECOVER_INVENTORY)
		{
			switch(task.State)
			{
				case BaseTaskData.States.ACTIVE:
				{
					// The time left until expiry is split into whole minutes and leftover seconds.
					// For 125 seconds this gives 2 and 5, rendered with the localized unit words.
					// When both are zero the label text is left as it was.
					TimeSpan alarmSpan = task.ExpirationTime - Shared.ServerTime.S.DateTime;
					int minutes = (int)alarmSpan.TotalMinutes;
					int seconds = (int)(alarmSpan.TotalSeconds - minutes * 60);

					string timeString = string.Empty;
					if(minutes > 0)
						timeString += minutes + " " + locale.Get("UI/LostBagExpirationMessageMinutes");

					if(seconds > 0)
					{
						if(timeString.Length > 0)
							timeString += " ";
						timeString += seconds + " " + locale.Get("UI/LostBagExpirationMessageSeconds");
					}

					if(timeString.Length > 0)
						MessageLabel.text = locale.Get("UI/LostBagExpirationMessage").Replace("{x}", timeString);
					break;
				}
				case BaseTaskData.States.COMPLETED:
				{
					MessageLabel.text = locale.Get("UI/LostBagSuccessfulRecoveryMessage");
					break;
				}
				case BaseTaskData.States.FAILED:
				{
					MessageLabel.text = locale.Get("UI/LostBagRecoveryFailedMessage");
					break;
				}
			}
		}
		else
		{
			// The order is checked as failed, then reported, then completed, then in progress. A
			// reported task shows its reported text even if it is also completed.
			if(task.State == BaseTaskData.States.FAILED)
			{
				string taskFailedText = locale.Get("UI/TaskFailed");
				if(task.IsExpired)
					taskFailedText += " " + locale.Get("UI/TaksExpired");

				MessageLabel.text = taskFailedText + " " + locale.Get("UI/Tasls/ReturnToBase");
			}
			else if(task.IsReported)
			{
				MessageLabel.text = locale.Get("UI/TaskReported");
			}
			else if(task.State == BaseTaskData.States.COMPLETED)
			{
				MessageLabel.text = locale.Get("UI/TaskCompleted");
			}
			else
			{
				// FIND_ITEM tasks take their target name from the item identifiers with the Items/
				// prefix. Every other type uses the mob identifiers with the ID/ prefix.
				string objectName = (task.Type == TaskTypes.FIND_ITEM) ?
					ItemIdentifiers.S.GetValue(task.TargetID) :
					MobIdentifiers.S.GetValue(task.TargetID);

				string objectText = locale.Get(((task.Type == TaskTypes.FIND_ITEM) ? "Items/" + objectName : "ID/" + objectName));
				// Once progress is above zero, the status format (current, target, name) replaces
				// the initial task format (target, name).
				if(task.CurrentAmount > 0)
				{
					string topicStatus = locale.Get((task.Type == TaskTypes.FIND_ITEM) ? "UI/FindItemTaskStatus" : "UI/KillMobTaskStatus");
					MessageLabel.text = string.Format(topicStatus, task.CurrentAmount.ToString(), task.TargetObjectsCount.ToString(), objectText);
				}
				else
				{
					string topicText = locale.Get((task.Type == TaskTypes.FIND_ITEM) ? "UI/FindItemTask" : "UI/KillMobTask");
					MessageLabel.text = string.Format(topicText, task.TargetObjectsCount.ToString(), objectText);
				}
			}
		}
	}

	private void processSubTaskMessage(SubTaskData subTask)
	{
		// Only a failed sub-task changes the label text.
		if(subTask.State == BaseTaskData.States.FAILED)
			MessageLabel.text = string.Format(locale.Get("UI/SubTaskFailure"), subTask.Description);
	}

	private void processGlobalTaskMessage(GlobalTaskData globalTask)
	{
		string message = string.Empty;
		switch(globalTask.State)
		{
			case BaseTaskData.States.COMPLETED:
			{
				message = string.Format(locale.Get("UI/CompletedGlobalTask"), globalTask.Description);
				break;
			}
			case BaseTaskData.States.FAILED:
			{
				message = string.Format(locale.Get("UI/ExpiredGlobalTask"), globalTask.Description);
				break;
			}
		}

		// Only completed or failed global tasks produce a message, and they are routed to the
		// quest message display.
		if(message.Length > 0)
			showQuestMessage(message, false, true);
	}

	private void processQuestTaskMessage(QuestTaskData questTask)
	{
		// Only active quest tasks update the label, with a format chosen by task type. Unlisted
		// types leave the text unchanged.
		if(questTask.State != BaseTaskData.States.ACTIVE)
			return;

		switch(questTask.Type)
		{
			case TaskTypes.FIND_ITEM:
			{
				string itemName = locale.Get("Items/" + ItemIdentifiers.S.GetValue(questTask.TargetID));
				MessageLabel.text = string.Format(locale.Get("UI/QuestFindItemTaskStatus"),
				                                  questTask.CurrentAmount.ToString(),
				                                  questTask.TargetObjectsCount.ToString(),
				                                  itemName);
				break;
			}
			case TaskTypes.KILL_MOB:
			{
				string mobName = locale.Get("ID/" + MobIdentifiers.S.GetValue(questTask.TargetID));
				MessageLabel.text = string.Format(locale.Get("UI/QuestKillMobTaskStatus"),
				                                  questTask.CurrentAmount.ToString(),
				                                  questTask.TargetObjectsCount.ToString(),
				                                  mobName);
				break;
			}
			case TaskTypes.KILL_OBJECT:
			{
				// The target ID is cast to the entity type enum, and the enum's name forms the
				// localization key.
				string entityName = locale.Get("InteractiveObjects/" + ((EntityController.EntityTypes)questTask.TargetID));
				MessageLabel.text = string.Format(locale.Get("UI/QuestDestroyInteractiveObjectStatus"),
				                                  questTask.CurrentAmount.ToString(),
				                                  questTask.TargetObjectsCount.ToString(),
				                                  entityName);
				break;
			}
			case TaskTypes.SURVIVE:
			{
				MessageLabel.text = string.Format(locale.Get("UI/QuestSurvivalTaskStatus"),
				                                  questTask.CurrentAmount.ToString(),
				                                  questTask.TargetObjectsCount.ToString());
				break;
			}
			case TaskTypes.USE_ITEM:
			{
				string itemName = locale.Get("Items/" + ItemIdentifiers.S.GetValue(questTask.TargetID));
				MessageLabel.text = string.Format(locale.Get("UI/QuestUseItemTaskStatus"),
				                                  questTask.CurrentAmount.ToString(),
				                                  questTask.TargetObjectsCount.ToString(),
				                                  itemName);
				break;
			}
		}
	}

	private void onInventoryButtonCheck(UICheckButton button)
	{
		if(bForbidWindowsOpening)
			return;

		// The button stays unclickable until the window animation ends and
		// onInventoryWindowAnimationEnd restores it and clears the callback.
		InventoryButton.IsClickable = false;
		UIWindowsManager.OnAnimationsEnd = onInventoryWindowAnimationEnd;

		InventoryWindow inventoryWindow = (InventoryWindow)UIWindowsManager.GetOpenedWindow<InventoryWindow>();
		// The window opens only if it is closed and the button is checked, and closes only in the
		// opposite state.
		if(inventoryWindow == null && button.IsChecked)
		{
			UIWindowsManager.OpenWindow<InventoryWindow>(UIWindow.AnimationTypes.TOP);
		}
		else if(inventoryWindow != null && !button.IsChecked)
		{
			UIWindowsManager.CloseWindow(inventoryWindow, UIWindow.AnimationTypes.TOP);
		}
	}

	private void onInventoryWindowAnimationEnd()
	{
		InventoryButton.IsClickable = true;
		UIWindowsManager.OnAnimationsEnd = null;
	}

	private void openMiniMapWindow()
	{
		LocationData currentLocation = null;
		// The mini map opens only for a known current location and when either grid source is
		// present.
		if((LocationsManager.S.LocationsMap.TryGetValue(GameClient.S.CurrentLocationID, out currentLocation)))
		{
			if(Grid.grid != null || GridStreaming.S != null)
			{
				MiniMapWindow.Location = currentLocation;
				UIWindowsManager.OpenWindow<MiniMapWindow>(UIWindow.AnimationTypes.FADE);
			}
		}
	}

	private void onArtifactIndicatorButtonClick(UICustomButton button)
	{
		// A button with no artifact does nothing. Otherwise the artifact becomes the info window's
		// item before the window opens.
		UIArtifactIndicatorButton artifactButton = (UIArtifactIndicatorButton)button;
		if(artifactButton.Artifact != null)
		{
			ItemInfoWindow.CurrentItem = artifactButton.Artifact;
			UIWindowsManager.OpenWindow<ItemInfoWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
		}
	}
	#endregion
}
