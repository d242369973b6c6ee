/*
 * Handles the HUD's taps and presses: belt slot use, task focus navigation, task refusal, craft
 * shortcuts, campfire fuel and placeholder ingredients, push-off, artifact indicators, throwing,
 * and the throwable, weapon and quest pop-up lists. Press handlers mainly store a future time
 * (Time.time plus a settings delay) in a timer field, or 0 on release, and release handlers choose
 * between a tap action and closing a list. Inventory and slot change events fan out to refresh the
 * throwable, weapon, fire and belt buttons and the nearby construction shortcuts. Shared state
 * includes pushOffCallbacksMap, artifactIndicatorsMap, reused temp lists, and
 * previouslySelectedWeaponIndex, which ThrowThrowable sets and onWeaponsUnblocked reads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class HUD : CachedMonoBehaviour 
{
	/// <summary>
	/// Uses one unit of the belt item. If a use leaves the item at zero and the inventory still
	/// holds items with the same ID, the first of them is auto-equipped into this belt slot so the
	/// slot stays usable.
	/// </summary>
	private void onSlotButtonClick( UICustomButton button )
	{
		UIBeltButton beltButton = (UIBeltButton)button;
		Item item = beltButton.CurrentItem;

		if( item == null )
			return;

		// For expiring items the unit is taken from the copy that expires first. For example,
		// copies expiring at 300 and 120 switch use to the 120 one; strict less-than keeps the
		// belt's own item on a tie.
		if( item.Expires )
		{
			List<Item> items = player.Inventory.GetItemsByID( item.ID );
			if( items != null )
			{
				for( int i = 0; i < items.Count; i++ )
				{
					Item anotherItem = items[i];

					if( anotherItem.ExpirationTime < item.ExpirationTime )
						item = anotherItem;
				}
			}
		}

		player.UseItem( item, 1 );

		// if this was the last item of this type, then we will search for another item of this type and set
		// it in the appropriate belt slot, because it is impossible to select an item from the slot with
		// no items in it.

		if( item.Amount == 0 )
		{
			List<Item> items = player.Inventory.GetItemsByID( item.ID );
			if( items != null && items.Count > 0 )
			{
				// Stays 0 if the button is not found in slotButtons, which would target slot 20.
				int slotID = 0;
				for( int i = 0; i < slotButtons.size; i++ )
				{
					UIBeltButton button2 = slotButtons.buffer[i];
					if( button2 == beltButton )
					{
						slotID = i;
						break;
					}
				}

				// Belt slots use IDs 20 to 26 (see onPlayerInventorySlotsChanged), so the button
				// at index 2 maps to slot 22.
				player.AutoEquipItem( items[0], 20 + slotID );
			}
		}

 	}

	/// <summary>
	/// Picks a way to show where the active task can be progressed. The mini map opens for a
	/// waypoint, for a completed but undelivered task with a completion zone, for REACH_ZONE, or
	/// when a matching world object or spawn marker exists. Otherwise the shop opens on the recipe
	/// for the task target. Any action found unchecks ActiveTaskCheckButton.
	/// </summary>
	private void onTaskDetailsFocusButtonClick( UICustomButton button )
	{
		if( activeTask == null )
			return;

		bool bActionFound = false;

		if( activeTask != null && MapIconObject.DoesQuestHaveAWaypoint( activeTask.ID ) )
		{
			openMiniMapWindow();
			bActionFound = true;
		} 
		else
		if( activeTask != null && activeTask.CompletionZoneID >= 0 && activeTask.State == BaseTaskData.States.COMPLETED && activeTask.IsDelivered == false )
		{
			openMiniMapWindow();
			bActionFound = true;
		}
		else
		{
			switch( activeTask.Type )
			{
				case TaskTypes.USE_ITEM:
				case TaskTypes.BLOW_ITEM:
				case TaskTypes.LEARN_RECIPE:
				case TaskTypes.SLEEP:
				case TaskTypes.FIND_ITEM:
					// In this shared case, BLOW_ITEM, USE_ITEM and SLEEP look for a world object
					// tied to the target item and FIND_ITEM checks spawn markers. LEARN_RECIPE
					// skips both and goes straight to the shop fallback below.
					if( activeTask.Type == TaskTypes.BLOW_ITEM || activeTask.Type == TaskTypes.USE_ITEM || activeTask.Type == TaskTypes.SLEEP )
					{
						int targetItemID = activeTask.TargetID;
						Item shopItem = shopManager.GetAnyShopItem( targetItemID );

						// The sanctuary search applies only to SLEEP tasks whose target shop item
						// is a SANCTUARY. Other cases may still match the SIMPLE_CONSTRUCTION
						// branch.
						if( activeTask.Type == TaskTypes.SLEEP && shopItem != null && shopItem.Type == Item.Types.SANCTUARY )
						{
							foreach( Sanctuary sanctuary in Sanctuary.AllSanctuaries )
							{
								if( sanctuary.ItemID == targetItemID )
								{
									openMiniMapWindow();
									bActionFound = true;
									break;
								}
							}
						} 
						else
						if( shopItem != null && shopItem.Type == Item.Types.SIMPLE_CONSTRUCTION )
						{
							foreach( SimpleConstruction construction in SimpleConstruction.AllSimpleConstructions )
							{
								// Only constructions with a positive ActivationTime that are not
								// yet activated count as a destination.
								if( construction.ActivationTime > 0f && construction.IsActivated == false && construction.ItemID == targetItemID )
								{
									openMiniMapWindow();
									bActionFound = true;
									break;
								}
							}
						}

						// The last world search looks at construction placeholders whose recipe
						// produces the target item.
						if( bActionFound == false )
						{
							for( int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++ )
							{
								ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;
								RecipeData recipe = recipesManager[placeholder.RecipeID];
								if( recipe.ResultingItemID == targetItemID )
								{
									openMiniMapWindow();
									bActionFound = true;
									break;
								}
							}
						}
					}
					else
					if( activeTask.Type == TaskTypes.FIND_ITEM )
					{
						// The mini map opens for FIND_ITEM only when indication is allowed, some
						// items are markered, and the target has no recipe. A craftable target
						// falls through to the shop.
						if( activeTask.IsIndicationForbidden == false )
						{
							if( SpawnRandomizerServer.MarkeredItems.size > 0 )
							{
								RecipeData recipe2 = recipesManager.FindRecipe( activeTask.TargetID );
								if( recipe2 == null )
								{
									openMiniMapWindow();
									bActionFound = true;
								}
							}
						}
					}
						
					if( bActionFound == false  )
					{
						RecipeData recipe = recipesManager.FindRecipe( activeTask.TargetID );
						if( recipe != null )
						{
							// The StoreButton's check callback is detached while it is checked, so
							// whatever onCheckAction holds does not run. The shop is then opened
							// directly with RequestedRecipe, and the callback is restored
							// afterwards.
							Action<UICheckButton> callback = StoreButton.onCheckAction;
							StoreButton.onCheckAction = null;
							StoreButton.IsChecked = true;
							StoreButton.onCheckAction = callback;

							ShopWindow.RequestedRecipe = recipe;
							UIWindowsManager.OpenWindow<ShopWindow>( UIWindow.AnimationTypes.TOP );

							bActionFound = true;
						}
					}
					break;

				case TaskTypes.REACH_ZONE:
				openMiniMapWindow();
				bActionFound = true;
				break;
			}
		}

		if( bActionFound == true )
			ActiveTaskCheckButton.IsChecked = false;
	}


	/// <summary>
	/// Asks for confirmation with No on the left and Yes on the right; only Yes abandons the quest.
	/// The delegate reads the activeTask field when Yes is pressed, not when the box is shown.
	/// </summary>
	private void onTaskRefuseButtonClick( UICustomButton button )
	{
		if( activeTask != null )
		{
			UIMessageBoxSettings settings = new UIMessageBoxSettings();
			settings.Mode = UIMessageBox.Modes.YES_NO;
			settings.Message = locale.Get( "UI/Messages/OptionalQuestRefusalConfirmation" );
			settings.LeftButtonText = locale.Get( "UI/Global/No" );
			settings.RightButtonText = locale.Get( "UI/Global/Yes" );
			settings.OnRightButtonClick = delegate()
			{
				player.tasksManager.AbandonOptionalQuest( activeTask );
				OnPlayerAbandonedSecondaryQuestTask( activeTask );
			};
			UIMessageBox.Show( settings );
		}
	}


	/// <summary>
	/// Dispatches on the shortcut's SpecialType. BUILD_BUTTON feeds ingredients into the nearest
	/// placeholder, BUILD_CANCEL_BUTTON returns them and destroys the placeholder, NONE crafts or
	/// places a recipe, and PUDDLE_SHORTCUT exchanges one item for a puddle resource.
	/// </summary>
	private void onCraftShortcutButtonClick( UICustomButton button )
	{
		UICraftShortcutButton craftShortcutButton = (UICraftShortcutButton)button;

		switch( craftShortcutButton.SpecialType )
		{
			case UICraftShortcutButton.SpecialTypes.BUILD_BUTTON:
			bool bNotEnoughIngredients = false;
			// tempRequirementsMap is reused across clicks and collects the shortfall per
			// ingredient ID for the message box.
			tempRequirementsMap.Clear();

			// if this is bonus recipe, then there is no need to spend resources on it's construction
			if( nearestPlaceholderTrigger.Placeholder.Recipe.IsBonusRecipe )
			{
				// The static NearestPlaceholder is cleared before building, while the
				// nearestPlaceholderTrigger field still supplies the placeholder and recipe.
				ConstructionPlaceholderTrigger.NearestPlaceholder = null;
				Item item2 = shopManager.GetAnyShopItem( nearestPlaceholderTrigger.Placeholder.Recipe.ResultingItemID );
				player.StartBuildingConstruction( nearestPlaceholderTrigger.Placeholder, item2, nearestPlaceholderTrigger.Placeholder.Recipe );
			}
			else
			{
				foreach( KeyValuePair<int, int> kvp in nearestPlaceholderTrigger.Placeholder.Recipe.RequiredIngredientsMap )
				{
					// Example: a recipe needs 5 logs and 2 are already in the placeholder, so
					// leftAmount is 3. If TakePlayerItems can take only 1, leftAmount drops to 2
					// and usedAmount = 5 - 2 - 2 = 1. One log is added, and 2 are reported
					// missing.
					int alreadyUsedAmount = nearestPlaceholderTrigger.Placeholder.GetTotalAmount( kvp.Key );
					int leftAmount = kvp.Value - alreadyUsedAmount;

					if( leftAmount <= 0 )
						continue;

					player.TakePlayerItems( kvp.Key, ref tempItemsList, ref leftAmount );

					int usedAmount = kvp.Value - alreadyUsedAmount - leftAmount;
					Item item = shopManager.GetAnyShopItem( kvp.Key );

					// The shop catalogue is tried first and the artifact descriptions second, so
					// artifact ingredients can also be cloned.
					if( item == null )
						item = artifactsDescriptions.GetItemByID( kvp.Key );

					// Under NoCraftLimits, usedAmount becomes the shortfall remaining after the
					// take, not the amount taken.
					if( ShopWindow.NoCraftLimits )
						usedAmount = leftAmount;

					for( int i = 0; i < usedAmount; i++ )
					{
						// Each unit is cloned with Amount 1, so the placeholder holds one entry
						// per unit.
						Item item2 = item.Clone();
						item2.Amount = 1;
						nearestPlaceholderTrigger.Placeholder.AddItem( item2 );
					}

				 	if( leftAmount > 0)
					{
						tempRequirementsMap.Add( kvp.Key, leftAmount );
						bNotEnoughIngredients = true;
					}
				}
			}

			updateCampfireFuelButtons();

			if( bNotEnoughIngredients )
				UI.ShowNotEnoughIngredientsMessageBox( tempRequirementsMap, nearestPlaceholderTrigger.Placeholder.Recipe.ResultingItemID );
			break;

			case UICraftShortcutButton.SpecialTypes.BUILD_CANCEL_BUTTON:
			// Moves the placeholder's first item to the inventory for as long as the placeholder
			// reports items, then destroys the trigger's GameObject.
			while( nearestPlaceholderTrigger.Placeholder.ItemsCount > 0 )
				player.Inventory.AddItem( nearestPlaceholderTrigger.Placeholder[0], true );
			GameObject.Destroy( nearestPlaceholderTrigger.CachedGameObject );
			break;

			case UICraftShortcutButton.SpecialTypes.NONE:
			RecipeData recipe = craftShortcutButton.CurrentRecipe;
			Item item3 = craftShortcutButton.CurrentItem;
			// The recipe is marked as viewed before any checks, so this happens even when the
			// click ends at the store.
			player.PlayerData.MarkRecipeAsViewed( recipe.ID );

			// bConstructionTypeRecipe is true for every type except CONSTRUCTION; CONSTRUCTION
			// recipes take the placeholder branch below. Only non-CONSTRUCTION recipes already in
			// CraftedItemsMap count as already crafted.
			bool bConstructionTypeRecipe = recipe.Type != RecipeData.Types.CONSTRUCTION;
			bool bNotEnoughStars = false;
			bool bAlreadyCrafted = recipe.Type != RecipeData.Types.CONSTRUCTION && player.CraftedItemsMap.ContainsKey( recipe.ID );

			// VERY IMPORTANT!!! If player can't buy item, then user should redirected to STORE tab

			if( ( item3.ShopInfo != null && bConstructionTypeRecipe && player.DoesPlayerHaveEnoughCollectiblesForPurchase( item3, recipe, out bNotEnoughStars ) == false ) || bAlreadyCrafted || !player.CanRecipeBeCrafted( recipe ) || !player.IsPlayerNearRequiredConstruction( recipe ) )
			{
				// Any failed check stops here and only checks StoreButton. The failures are: too
				// few collectibles for a shop item, already crafted, not craftable, or not near
				// the required construction.
				StoreButton.IsChecked = true;
				break;
			}

			int miShopDataID = shopManager.GetItemShopDataID( item3.ID );
			ShopData msd = shopManager.GetShopData( miShopDataID );

			bool bMessageAboutNotEnoughIngredientsWasShown = false;

			if( bConstructionTypeRecipe )
			{
				// The flag is raised only for the duration of BuyItem. The explicit
				// updateNearbyConstructionShortcuts call afterwards runs with it cleared.
				bBlockNearbyConstructionShortcutsUpdate = true;
				player.BuyItem( msd, item3, recipe, 1, ref bMessageAboutNotEnoughIngredientsWasShown );
				bBlockNearbyConstructionShortcutsUpdate = false;

				// Crafting, the used-ingredients messages and the shortcut refresh happen only if
				// BuyItem did not report, through its ref flag, that it showed a
				// missing-ingredients message.
				if( !bMessageAboutNotEnoughIngredientsWasShown )
				{
					if( recipe.IsBlockingCraft )
						StartCrafting( recipe );

					ShowUsedIngredientsMessages( recipe );

					if( nearbyConstructionType != RecipeData.Types.NONE )
						updateNearbyConstructionShortcuts( nearbyConstructionType, true );
				}
			}
			else
			if( !bConstructionTypeRecipe )
			{
				// A CONSTRUCTION recipe places a placeholder, and on success the shortcut is
				// cleared with SetData(null, null, 0f).
				if( player.BuildConstructionPlaceholder( item3, recipe ) )
					craftShortcutButton.SetData( null, null, 0f );
			}
			break;

			case UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT:
			Dictionary<int, int> exchangeMap = null;
			// Only ACID and WATER pick a map. The map sends the clicked item's ID to the ID of the
			// resource it becomes.
			switch( FPSPlayer.Instance.PuddleZoneType )
			{
				case WaterFreeZoneTrigger.ZoneTypes.ACID:
				exchangeMap = settings.AcidPuddleExchangeMap;
				break;
				case WaterFreeZoneTrigger.ZoneTypes.WATER:
				exchangeMap = settings.WaterPuddleExhchangeMap;
				break;
			}

			int resourceID = -1;
			if( exchangeMap.TryGetValue( craftShortcutButton.CurrentItem.ID, out resourceID ) )
			{
				Item resourceItem = shopManager.GetAnyShopItem( resourceID );
				if( resourceItem != null )
				{
					string iconName = craftShortcutButton.CurrentItem.IconName;
					string iconTitle = craftShortcutButton.CurrentItem.Title;
					int leftAmount = 1;
					// One unit of the clicked item is taken. Only when leftAmount reaches 0 is one
					// cloned resource unit added, announced with a removal and a pickup popup, and
					// auto-equipped.
					player.TakePlayerItems( craftShortcutButton.CurrentItem.ID, ref tempItemsList, ref leftAmount );
					if( leftAmount == 0 )
					{
						resourceItem = resourceItem.Clone();
						resourceItem.Amount = 1;
						ShowPopupMessage( iconTitle + " -1", 1f, uiColors.ExpiredItemMessageColor, "Items", iconName, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT );
						ShowPopupMessage( PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY, resourceItem.Title, 1f, uiColors.ItemPickupMessageColor, "Items", resourceItem.IconName, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT );
						player.Inventory.AddItem( resourceItem );
						player.AutoEquipItem( resourceItem );
					}
				}
			}
			break;
		}
	}


	/// <summary>
	/// Serves two button sets. With a nearest placeholder, UserData is an IngredientData: one owned
	/// unit moves into the placeholder, or, if none is owned, an item info or missing-ingredients
	/// window opens. Without a placeholder, UserData is a boxed int item ID and one unit of that
	/// item is used.
	/// </summary>
	private void onCampfireFuelButtonClick( UICustomButton button )
	{
		// this may be a call for leftside shortcuts, which are used only in building mode
		if( ConstructionPlaceholderTrigger.NearestPlaceholder != null )
		{
			IngredientData ingredientData = (IngredientData)button.UserData;
			List<Item> items = player.Inventory.GetItemsByID( ingredientData.ItemID );
			if( items != null && items.Count > 0 )
			{
				// The clone gets Amount 1 and the source stack loses one, so the total count is
				// conserved.
				Item item = items[0].Clone();
				item.Amount = 1;
				ConstructionPlaceholderTrigger.NearestPlaceholder.Placeholder.AddItem( item );
				items[0].Amount--;
				updateCampfireFuelButtons();
			}
			else
			{
				if( ingredientData.Recipe != null )
				{
					Item item = shopManager.GetAnyShopItem( ingredientData.ItemID );
					if( item == null )
						item = artifactsDescriptions.GetItemByID( ingredientData.ItemID );

					bool bNotEnoughStars;
					bool bRequiredConstructionIsBuilt = player.HasPlayerBuiltRequiredConstruction( ingredientData.Recipe, false );
					// Nearness is only tested once the required construction is known to be built.
					bool bRequiredConstructionIsNearby = bRequiredConstructionIsBuilt && player.IsPlayerNearRequiredConstruction( ingredientData.Recipe );
					bool bEnoughStars = player.DoesPlayerHaveEnoughCollectiblesForPurchase( item, ingredientData.Recipe, out bNotEnoughStars );

					// Any failed check shows the missing-ingredients box with the recipe's full
					// requirements instead of the info window.
					if( bRequiredConstructionIsBuilt == false || bRequiredConstructionIsNearby == false || bEnoughStars == false )
					{
						UI.ShowNotEnoughIngredientsMessageBox( ingredientData.Recipe.RequiredIngredientsMap, ingredientData.ItemID, ingredientData.Recipe );
						return;
					}

					// ForceRecipe and CurrentItemRecipe are static and are set before
					// ShowItemInformationWindow. The no-recipe branch sets CurrentItemRecipe to
					// null so a previously set recipe is not shown.
					ItemInfoWindow.ForceRecipe = true;
					ItemInfoWindow.CurrentItemRecipe = ingredientData.Recipe;
					UI.ShowItemInformationWindow( item );
				}
				else
				{
					Item item = shopManager.GetAnyShopItem( ingredientData.ItemID );
					if( item == null )
						item = artifactsDescriptions.GetItemByID( ingredientData.ItemID );

					ItemInfoWindow.ForceRecipe = true;
					ItemInfoWindow.CurrentItemRecipe = null;
					UI.ShowItemInformationWindow( item );
				}
			}
		}
		else
		{
			int itemID = (int)button.UserData;
			List<Item> items = player.Inventory.GetItemsByID( itemID );
			if( items != null && items.Count > 0 )
			{
				Item movableItem = items[0];

				// If the first stack has a positive SlotID, the first stack with SlotID 0 is used
				// instead. If there is none, the first stack is used anyway.
				if( movableItem.SlotID > 0 )
				{
					for( int i = 1; i < items.Count; i++ )
					{
						Item item = items[i];
						if( item.SlotID == 0 )
						{
							movableItem = item;
							break;
						}
					}
				}

				player.UseItem( movableItem, 1 );
			}

			updateCampfireFuelButtons();
		}
	}


	/// <summary>
	/// Invokes each registered kick callback once, then clears the map and hides the button, so a
	/// registration fires at most once.
	/// </summary>
	private void onPushOffButtonClick( UICustomButton button )
	{
		foreach( Action callback in pushOffCallbacksMap.Values )
			callback();

		pushOffCallbacksMap.Clear();
		PushOffButton.Visible = false;
	}


	/// <summary>
	/// Add throws if the same mob is registered twice without a removal in between. Removing a mob
	/// that is not registered does nothing.
	/// </summary>
	public void OnMobKickStateChange( Transform mob, bool bKickIsPossible, Action kickCallback )
	{
		if( bKickIsPossible )
			pushOffCallbacksMap.Add( mob, kickCallback );
		else
			pushOffCallbacksMap.Remove( mob );
	}

	
	/// <summary>
	/// Returns the indicator already bound to the artifact, or claims the first hidden button,
	/// shows it and repositions the group; either way it is configured. When every indicator is
	/// visible and none is bound, it returns null and nothing is shown.
	/// </summary>
	private UIArtifactIndicatorButton indicateAnomaly( ArtifactItem artifact )
	{
		UIArtifactIndicatorButton artifactIndicator = null;
		if( artifactIndicatorsMap.TryGetValue( artifact, out artifactIndicator ) == false )
		{
			for( int i = 0; i < artifactIndicators.size; i++ )
			{
				UIArtifactIndicatorButton button = artifactIndicators.buffer[i];

				if( button.Visible == true )
					continue;

				artifactIndicator = button;
				artifactIndicator.Visible = true;
				ArtifactIndicatorsGroup.Reposition();

				artifactIndicatorsMap.Add( artifact, artifactIndicator );
				break;
			}
		}

		if( artifactIndicator != null )
			artifactIndicator.Configure( artifact );

		return artifactIndicator;
	}


	/// <summary>
	/// Reverses indicateAnomaly for a bound item: it stops the animation, hides the button,
	/// repositions the group and unbinds. Unknown items are ignored.
	/// </summary>
	private void stopAnomalyIndication( Item artifactItem )
	{
		UIArtifactIndicatorButton artifactIndicator = null;
		if( artifactIndicatorsMap.TryGetValue( artifactItem, out artifactIndicator ) == true )
		{
			artifactIndicator.StopAnimation();
			artifactIndicator.Visible = false;
			ArtifactIndicatorsGroup.Reposition();

			artifactIndicatorsMap.Remove( artifactItem );
		}
	}


	/// <summary>
	/// Throws the selected throwable at most once per HUDThrowablesCooldownPeriod. For example, a
	/// throw at Time.time 10 with a period of 2 rejects further throws until 12.
	/// </summary>
	public void ThrowThrowable()
	{
		if( Time.time < nextThrowTime )
			return;

		Item item = ThrowableButtons[0].CurrentItem;

		if( item == null )
			return;

		player.UseItem( item, 1 );

		PlayerWeapons weapons = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>();
		// If the weapon is already hidden, previouslySelectedWeaponIndex keeps its earlier value.
		// A second throw during the hide therefore keeps the weapon to restore.
		if( !WeaponBehavior.HideWeapon )
		{
			previouslySelectedWeaponIndex = weapons.currentWeapon;
			WeaponBehavior.HideWeapon = true;

			// must force fists for animation

			if( previouslySelectedWeaponIndex != 0 )
				weapons.StartCoroutine( weapons.SelectWeapon( 0 ) );
		}

		// The throwable, weapon and fire buttons stay disabled until onWeaponsUnblocked, which is
		// handed to BlockWeapons as its callback, re-enables them.
		ThrowableButtons[0].IsClickable = false;
		WeaponButtons[0].IsClickable = false;
		FireButton.IsClickable = false;

		FPSPlayer.Instance.BlockWeapons( 1f, delegate() 
		{
			onWeaponsUnblocked();
		});

		nextThrowTime = Time.time + settings.HUDThrowablesCooldownPeriod;
	}


	/// <summary>
	/// Undoes ThrowThrowable's changes: it shows the weapon, reselects the remembered index unless
	/// it is 0, and re-enables the three buttons.
	/// </summary>
	private void onWeaponsUnblocked()
	{
		WeaponBehavior.HideWeapon = false;

		if( previouslySelectedWeaponIndex != 0 )
		{
			PlayerWeapons weapons = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>();
			weapons.StartCoroutine( weapons.SelectWeapon( previouslySelectedWeaponIndex ) );
		}

		WeaponButtons[0].IsClickable = true;
		FireButton.IsClickable = true;
		ThrowableButtons[0].IsClickable = true;
	}


	private void onItemAddedToPlayerInventory( int itemID, int amount )
	{
		// Looks for a blueprint that uses the added item as a component and, on a match, registers
		// a blueprint message.
		BlueprintData blueprint = bluePrintsManager.FindOptimalBlueprintByComponent( itemID, amount );
		if( blueprint != null )
			RegisterBlueprintMessage( blueprint );
	}


	/// <summary>
	/// Refreshes every control that depends on the inventory, in order: throwables, weapon and fire
	/// ammo, belt, selector phases, then the campfire fuel buttons and construction shortcuts.
	/// </summary>
	private void onPlayerInventoryChanged()
	{
		bool bAllItemsAreEmpty = true;

		// check if some throwable items should be refreshed

		for( int i = 0; i < ThrowableButtons.Length; i++ )
		{
			UIThrowableButton button = ThrowableButtons[i];
			// A throwable button whose item has run out is emptied, so the selection below can
			// refill the main button.
			if( button.CurrentItem != null && button.CurrentItem.Amount <= 0 )
				button.CurrentItem = null;

			if( button.Visible )
				button.Refresh();

			if( button.CurrentItem != null )
				bAllItemsAreEmpty = false;
		}

		// When the main button is empty, the first sorted throwable is selected and its ID saved
		// in PlayerData; -1 is saved when there is none.
		if( bAllItemsAreEmpty || ThrowableButtons[0].CurrentItem == null )
		{
			getAvailableThrowableItems( ref tempThrowableItemsList );
			if( tempThrowableItemsList.size > 0 )
			{
				Item item1 = tempThrowableItemsList[0];
				ThrowableButtons[0].CurrentItem = item1;
				player.PlayerData.SelectedThrowableItemID = item1.ID;
			}
			else
			{
				player.PlayerData.SelectedThrowableItemID = -1;
			}
		}

		// check if some weapons should be refreshed
		
		for( int i = 0; i < WeaponButtons.Length; i++ )
		{
			UIWeaponButton button = WeaponButtons[i];
			if( button.Visible )
				button.UpdateAmmo();
		}

		FireButton.UpdateAmmo();

		// refresh other events which depend on inventory changes

		UpdateBelt();
		updateThrowablesSelectorPhase();
		updateWeaponSelectorPhase();

		// Fuel buttons are refreshed only near CAMPFIRE, FIREPLACE, STOVE or CONSTRUCTION.
		if( nearbyConstructionType == RecipeData.Types.CAMPFIRE || nearbyConstructionType == RecipeData.Types.FIREPLACE || nearbyConstructionType == RecipeData.Types.STOVE || nearbyConstructionType == RecipeData.Types.CONSTRUCTION )
			updateCampfireFuelButtons();

		if( nearbyConstructionType != RecipeData.Types.NONE )
			updateNearbyConstructionShortcuts( nearbyConstructionType, true );
	}


	/// <summary>
	/// Routes a slot change to the refresh it needs. Slot 12 updates the inventory button texture,
	/// slots 3, 6 and 7 the weapon buttons, and slots 20 to 26 the belt. Slots 1, 4 and 12 also
	/// update the artifact slots, so slot 12 triggers two refreshes.
	/// </summary>
	private void onPlayerInventorySlotsChanged( int slotID, Item oldSlotItem, Item newSlotItem )
	{
		if( slotID == 12 )
			updateInventoryButtonTexture();
		else
		if( slotID == 3 || slotID == 6 || slotID == 7 )
			onWeaponsChange();
		else
		if( slotID >= 20 && slotID < 27 )
			UpdateBelt();

		if( slotID == 1 || slotID == 4 || slotID == 12 )
			updateArtifactSlots();
	}


	void onActiveTaskCheckButtonCheck( UICheckButton button )
	{
		if( button.IsChecked && activeTask != null )
		{
			// Keyword controls get depth MainPanel.depth * 1000 + label depth + 1; for example,
			// panel 3 and label 5 give 3006.
			int depth = MainPanel.depth * 1000 + TaskDetailsDescriptionLabel.depth + 1;
			TaskDetailsDescriptionLabel.text = activeTask.GetEnhancedDescription( TaskDetailsDescriptionLabel, player.LoadedLocationID, ref offsetsList );
			UI.SynchronizeKeywordCollisions( TaskDetailsDescriptionLabel.cachedTransform.parent.gameObject, MobKeywordPrefab, depth, ref offsetsList, ref keywordControlsList );
		}

		AreTaskDetailsVisible = button.IsChecked;
		
		// The closure time is set only while checked and with a nonzero display duration;
		// otherwise it is reset to 0.
		if( button.IsChecked && settings.HUDTaskDetailsDisplayDuration != 0f )
			taskDetailsClosureTime = Time.time + settings.HUDTaskDetailsDisplayDuration;
		else
			taskDetailsClosureTime = 0f;
	}


	void onStoreButtonCheck( UICheckButton button )
	{
		if( button.IsChecked == true && bForbidWindowsOpening == false )
		{
			// Opens on FAVOURITES when any favourite recipe exists, otherwise on WEAPONS. Nothing
			// opens while bForbidWindowsOpening is set.
			ShopWindow.RequestedFilter = player.PlayerData.FavouriteRecipeIDs.Count > 0 ? ShopWindow.Filters.FAVOURITES : ShopWindow.Filters.WEAPONS;
			UIWindowsManager.OpenWindow<ShopWindow>( UIWindow.AnimationTypes.TOP );
		}
	}


	void onSettingsButtonCheck( UICheckButton button )
	{
		if( button.IsChecked == true && bForbidWindowsOpening == false )
			UIWindowsManager.OpenWindow<SettingsWindow>();
	}


	void onGlobalTasksButtonCheck( UICheckButton button )
	{
		if( button.IsChecked == true && bForbidWindowsOpening == false )
		{
			// Survival mode opens on GLOBAL_TASKS and other modes open on QUEST_TASKS.
			GlobalTasksWindow.RequestedFilter = globalPlayerData.IsSurvivalMode() ? GlobalTasksWindow.Filters.GLOBAL_TASKS : GlobalTasksWindow.Filters.QUEST_TASKS;
			UIWindowsManager.OpenWindow<GlobalTasksWindow>( UIWindow.AnimationTypes.TOP );
		}
	}


	void onPlayerInventoryWeaponIndexChanged()
	{
		onWeaponsChange();
	}


	void onQuestTaskCompletion( QuestTaskData questTask )
	{
		// Primary quests, and every quest in second-map mode, are queued for reporting. Other
		// quests are queued for completion and may show a completion message.
		if( questTask.IsPrimaryQuest || globalPlayerData.IsSecondMapMode() )
		{
			// when primary quest is completed...
			completedQuestTasksWhichNeedReporting.Add( questTask );
		}
		else
		{
			// when optional quest is completed...
			optionalQuestsWhichNeedCompletion.Add( questTask );

			// A message is shown only if the locale contains this key with non-empty text. Literal
			// \n sequences in that text become newlines, and a highlighted title is prefixed when
			// present.
			string messageKey = "QuestTasks/" + QuestTaskIdentifiers.S.GetValue( questTask.ID ) + "/CompletionMessage";
			if( locale.ContainsKey( messageKey ) && locale.Get( messageKey ).Length > 0 )
			{
				player.PlayerData.RegisterLogEntry( Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_DESCRIPTION, questTask.ID );
				player.PlayerData.RegisterLogEntry( Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_CONCLUSION, questTask.ID );

				string title = string.Empty;
				if( questTask.HilightedTitle.Length > 0 )
					title = questTask.HilightedTitle + "\n\n";
				showQuestMessage( title + locale.Get( messageKey ).Replace( "\\n", "\n" ), false );
			}
		}
		
		// In STORY2, completing the quest IDs named in settings schedules the house or sparks
		// report time at Time.time plus its timeout.
		if( globalPlayerData.CurrentGameMode == GameModes.STORY2 )
		{
			if( questTask.ID == settings.STORY2OptionalQuestsHouseRequiredQuest )
				player.PlayerData.STORY2HouseQuestsReportTime = Time.time + settings.STORY2OptionalQuestsHouseMessageTimeout;

			if( questTask.ID == settings.STORY2OptionalQuestsSparksRequiredQuest )
				player.PlayerData.STORY2SparksQuestsReportTime = Time.time + settings.STORY2OptionalQuestsSparksMessageTimeout;
		}
	}


	void onQuestTaskDeliveryStart( QuestTaskData questTask )
	{
		// Only primary quests, or any quest in second-map mode, are queued for delivery-start
		// reporting.
		if( questTask.IsPrimaryQuest || globalPlayerData.IsSecondMapMode() )
			questTasksWhichNeedDeliveryStartReporting.Add( questTask );
	}


	/// <summary>
	/// Pressing a belt button that holds an item schedules its info display after
	/// HUDBeltInfoShowDelay. Release resets the time to 0 but leaves pressedBeltButton set.
	/// </summary>
	private void onSlotButtonPress( UICustomButton button, bool bPressed )
	{
		if( bPressed )
		{
			UIBeltButton beltButton = (UIBeltButton)button;
			if( beltButton.CurrentItem != null )
			{
				pressedBeltButton = beltButton;
				beltItemInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
			}
		}
		else
		{
			beltItemInfoShowTime = 0f;
		}
	}


	/// <summary>
	/// The same press-to-schedule, release-to-reset pattern with HUDBeltInfoShowDelay drives the
	/// time indicator and each characteristic area below, each with its own timer field.
	/// </summary>
	private void onTimeIndicatorButtonPress( UICustomButton button, bool bPressed )
	{
		if( bPressed )
			timeIndicatorShowTime = Time.time + settings.HUDBeltInfoShowDelay;
		else
			timeIndicatorShowTime = 0f;
	}


	private void onHealthInteractiveAreaPress( bool bPressed )
	{
		if( bPressed )
			healthCharacteristicInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
		else
			healthCharacteristicInfoShowTime = 0f;
	}


	private void onSatiationInteractiveAreaPress( bool bPressed )
	{
		if( bPressed )
			satiationCharacteristicInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
		else
			satiationCharacteristicInfoShowTime = 0f;
	}


	private void onMoraleInteractiveAreaPress( bool bPressed )
	{
		if( bPressed )
			moraleCharacteristicInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
		else
			moraleCharacteristicInfoShowTime = 0f;
	}


	private void omStaminaInteractiveAreaPress( bool bPressed )
	{
		if( bPressed )
			staminaCharacteristicInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
		else
			staminaCharacteristicInfoShowTime = 0f;
	}


	private void onVirusInteractiveAreaPress( bool bPressed )
	{
		if( bPressed )
			virusCharacteristicInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
		else
			virusCharacteristicInfoShowTime = 0f;
	}


	/// <summary>
	/// A quick tap, released before the list appears and with the list not shown during this press,
	/// throws. Any other release closes the list. Press resets bWasThrowablesListShown, and
	/// hideThrowablesList sets it.
	/// </summary>
	private void onCurrentThrowablePress( UICustomButton button, bool bPressed )
	{
		if( bPressed )
		{
			bWasThrowablesListShown = false;
			throwablesListShowTime = Time.time + settings.HUDThrowablesListShowDelay;
		}
		else
		{
			throwablesListShowTime = 0f;

			if( !bThrowablesListIsBeingShown && !bWasThrowablesListShown )
				ThrowThrowable();
			else
				hideThrowablesList();
		}
	}


	/// <summary>
	/// A release with the list closed requests a reload for a non-melee current weapon; with the
	/// list open, it closes the list.
	/// </summary>
	private void onCurrentWeaponPress( UICustomButton button, bool bPressed )
	{
		if( bPressed )
		{
			weaponsListShowTime = Time.time + settings.HUDWeaponsListShowDelay;
		}
		else
		{
			weaponsListShowTime = 0f;

			if( !bWeaponsListIsBeingShown )
			{
				WeaponItem weapon = WeaponButtons[0].CurrentWeapon;
				if( weapon != null && !WeaponItem.IsMeleeWeapon( weapon.WeaponType ) )
					FPSPlayer.Instance.Reload = true;
			}
			else
			{
				hideWeaponsList();
			}
		}
	}


	/// <summary>
	/// Uses the throwables delay. A release only closes the list and has no tap action.
	/// </summary>
	private void onActiveTaskPress( UICustomButton button, bool bPressed )
	{
		if( bPressed )
		{
			bWasQuestsListShown = false;
			questsListShowTime = Time.time + settings.HUDThrowablesListShowDelay;
		}
		else
		{
			questsListShowTime = 0f;

			if( bQuestsListIsBeingShown || bWasQuestsListShown )
				hideQuestsList();
		}
	}


	void onWeaponSelectorButtonClick( UICustomButton button )
	{
		if( bWeaponsListIsBeingShown )
		{
			hideWeaponsList();
		}
		else
		{
			// The button is held pressed only when showWeaponsList filled at least one button.
			if( showWeaponsList() )
				button.IsForcedPressedState = true;
		}
	}


	/// <summary>
	/// Loads the equipped weapon into the main weapon button and mirrors its weapon, broken state
	/// and ammo onto FireButton. An open weapons list is rebuilt to match.
	/// </summary>
	private void onWeaponsChange()
	{
		UIWeaponButton button = WeaponButtons[0];

		button.CurrentWeapon = player.InventorySlots.GetWeapon( player.InventorySlots.GetWeaponIndex() );
		button.IsBroken = button.CurrentWeapon != null && button.CurrentWeapon.IsBroken;
		button.UpdateAmmo();

		FireButton.CurrentWeapon = button.CurrentWeapon;
		FireButton.IsBroken = button.IsBroken;
		FireButton.UpdateAmmo();

		updateWeaponSelectorPhase();

		if( bWeaponsListIsBeingShown )
			showWeaponsList();
	}


	/// <summary>
	/// Reselects the throwable saved in PlayerData, falling back to the first sorted available one;
	/// -1 is stored when neither exists.
	/// </summary>
	private void restoreSelectedThrowable()
	{
		List<Item> items = player.Inventory.GetItemsByID( player.PlayerData.SelectedThrowableItemID );
		Item item = null;
		if( items == null || items.Count == 0 )
		{
			getAvailableThrowableItems( ref tempThrowableItemsList );
			if( tempThrowableItemsList.size > 0 )
				item = tempThrowableItemsList[0];
		}
		else
		{
			item = items[0];
		}

		if( item != null )
		{
			ThrowableButtons[0].CurrentItem = item;
			player.PlayerData.SelectedThrowableItemID = item.ID;
		}
		else
		{
			player.PlayerData.SelectedThrowableItemID = -1;
		}
	}


	/// <summary>
	/// Refills the reused list with all THROWABLE inventory items except ignoredItem, sorted by
	/// ThrowableItemsComparator. The cast expects every THROWABLE-type item to be a ThrowableItem,
	/// and the list stays empty when the inventory returns null.
	/// </summary>
	private void getAvailableThrowableItems( ref BetterList<ThrowableItem> sortedThrowablesList, Item ignoredItem = null )
	{
		sortedThrowablesList.Clear();

		// extract all player throwables
		List<Item> items = player.Inventory.GetItemsByType( Item.Types.THROWABLE );
		if( items != null )
		{
			for( int i = 0; i < items.Count; i++ )
			{
				Item item = items[i];
				if( item == ignoredItem )
					continue;

				sortedThrowablesList.Add( (ThrowableItem)item );
			}

			sortedThrowablesList.Sort( ThrowableItemsComparator );
		}
	}


	/// <summary>
	/// Blocks gestures, then fills buttons 1 onward in sorted order, excluding the selected item,
	/// and hides buttons with no item. For example, 2 other throwables and 4 extra buttons show
	/// only buttons 1 and 2.
	/// </summary>
	private void showThrowablesList()
	{
		FPSGestures.AreGesturesBlocked = true;

		bWasThrowablesListShown = false;
		bThrowablesListIsBeingShown = true;

		Item selectedItem = ThrowableButtons[0].CurrentItem;
		getAvailableThrowableItems( ref tempThrowableItemsList, selectedItem );

		// setup other buttons data
		int j = 0;
		for( int i = 1; i < ThrowableButtons.Length; i++ )
		{
			UIThrowableButton button = ThrowableButtons[i];

			Item item = j < tempThrowableItemsList.size ? tempThrowableItemsList[j] : null;

			button.CurrentItem = item;
			button.Refresh();
			button.Visible = item != null;

			j++;
		}
	}


	private void hideThrowablesList()
	{
		FPSGestures.AreGesturesBlocked = false;

		// Records whether the list was open, which lets onCurrentThrowablePress skip the throw on
		// release.
		bWasThrowablesListShown = bThrowablesListIsBeingShown;
		bThrowablesListIsBeingShown = false;

		if( hilightedThrowableButton != null )
		{
			hilightedThrowableButton.IsForcedPressedState = false;
			hilightedThrowableButton = null;
		}

		for( int i = 1; i < ThrowableButtons.Length; i++ )
			ThrowableButtons[i].Visible = false;
	}


	/// <summary>
	/// Fills WeaponButtons from index 1. Slotted weapons other than the equipped one come first, in
	/// phase 1 with a bullet overlay; unequipped weapons from gatherUnequippedWeapons follow in
	/// phase 0. It returns false if no button was filled, otherwise it hides unused buttons and
	/// schedules auto-closure.
	/// </summary>
	private bool showWeaponsList()
	{
		bWeaponsListIsBeingShown = true;

		int itemsIndex = 0;
		int buttonIndex = 1;
		int unslottedWeaponIndex = 0;
		bool bFishingIsAllowed = FishingRod.IsFishingAllowed();
		// While no weapon is equipped, empty entries are never shown. With one equipped, the first
		// empty entry fills a button and later ones are skipped.
		bool bExtractFromUnslottedQueue = WeaponButtons[0].CurrentWeapon == null;
		bool bPhase2 = true;

		gatherUnequippedWeapons( ref tempWeaponsList );

		for( int i = 1; i < WeaponButtons.Length; i++ )
		{
			// The equipped index is skipped because button 0 already shows it.
			if( itemsIndex == player.InventorySlots.GetWeaponIndex() )
				itemsIndex++;

			WeaponItem weapon = player.InventorySlots.GetWeapon( itemsIndex );

			if( itemsIndex >= player.InventorySlots.WeaponsCount )
			{
				// switch to unslotted weapons phase
				bPhase2 = false;

				if( unslottedWeaponIndex < tempWeaponsList.size )
				{
					weapon = tempWeaponsList.buffer[unslottedWeaponIndex];
					unslottedWeaponIndex++;
				}
			}

			// In STORY with the inventory unavailable, a premium weapon decrements i, giving the
			// loop an extra pass; the weapon itself is still placed below.
			if( globalPlayerData.CurrentGameMode == GameModes.STORY && weapon != null && weapon.IsPremium && player.PlayerData.IsInventoryAvailable == false )
				i--;

			// Fishing rods are dropped when fishing is not allowed.
			if( bFishingIsAllowed == false && weapon != null && weapon.WeaponType == WeaponItem.Types.FISHING_ROD )
				weapon = null;

			if( weapon != null || bExtractFromUnslottedQueue == false )
			{
				UIWeaponButton button = WeaponButtons[buttonIndex];
				button.Phase = bPhase2 ? 1 : 0;
				button.CurrentWeapon = weapon;
				button.IsBroken = weapon != null && weapon.IsBroken;
				button.UpdateAmmo();
				button.Visible = true;
				button.OverlayText = bPhase2 ? '•'.ToString() : string.Empty;
				button.SecondaryOverlayText = weapon != null ? weapon.Title : string.Empty;

				UILabel label = button.GetLabel( 2 );
				label.color = weapon != null && weapon.IsPremium ? uiColors.PremiumItemColor : Color.white;

				if( weapon == null )
					bExtractFromUnslottedQueue = true;

				buttonIndex++;
			}
			else
			if( bPhase2 == true )
			{
				// A skipped slot in phase 2 decrements i, so the loop moves on to the next slot
				// without using up a pass.
				i--;
			}

			itemsIndex++;
		}

		// buttonIndex still at 1 means no button was filled.
		if( buttonIndex == 1 )
			return false;

		for( int i = buttonIndex; i < WeaponButtons.Length; i++ )
			WeaponButtons[i].Visible = false;

		weaponsListHideTime = Time.time + settings.HUDWeaponsListAutoClosureTime;

		return true;
	}


	/// <summary>
	/// Hides buttons 1 onward and releases the forced pressed state of the main button.
	/// </summary>
	private void hideWeaponsList()
	{
		bWeaponsListIsBeingShown = false;
		for( int i = 1; i < WeaponButtons.Length; i++ )
			WeaponButtons[i].Visible = false;

		WeaponButtons[0].IsForcedPressedState = false;
	}
}
