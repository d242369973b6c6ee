/*
 * Handles the HUD's selector lists, status icon taps, debuff buttons and touch input, and declares
 * the nested types the rest of the HUD uses. onGlobalUIEvent is the hub. A press release applies
 * the throwable, weapon or quest button under the touch and then closes open lists. A drag
 * highlights the list button under the cursor via getUnderlyingButton. Presses on empty space
 * place the floating joystick, and taps on the world raycast for an interactive object. Debuff
 * buttons come from a fixed pool: debuffTypesMap tracks which pool button shows each debuff type,
 * and queuedDebuffsList holds debuffs waiting for a free button.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class HUD : CachedMonoBehaviour
{
	public class UITargetData
	{
		public IUITarget Target = null;
		public float VanishingTime = 0f;
	}

	/// <summary>
	/// Fills QuestButtons from the current quest list and gives every shown button the widest
	/// background any of them reports, so all shown backgrounds share one width. With no quests it
	/// returns before touching gestures or flags.
	/// </summary>
	private void showQuestsList()
	{
		getQuests(ref tempQuestList, activeTask);

		if(tempQuestList.size == 0)
			return;

		// Gestures stay blocked until hideQuestsList clears the flag.
		FPSGestures.AreGesturesBlocked = true;
		
		bWasQuestsListShown = false;
		bQuestsListIsBeingShown = true;
		
		// calculate background width
		int backgroundWidth = 0;

		for(int i = 0; i < QuestButtons.Length; ++i)
		{
			UIQuestButton button = QuestButtons[i];
			// Buttons past the last quest get null and are hidden, so the visible buttons always
			// form a prefix of QuestButtons.
			QuestTaskData task = i < tempQuestList.size ? tempQuestList[i] : null;

			if(task != null)
			{
				button.CurrentQuest = task;
				
				int localBackgroundWidth = button.BackgroundWidth;
				
				if(localBackgroundWidth > backgroundWidth)
					backgroundWidth = localBackgroundWidth;
			}
			
			button.Visible = task != null;
		}
		
		// Because visible buttons are a prefix, this loop can stop at the first hidden one.
		// Example: backgrounds of 120, 200 and 160 all become 200.
		for(int i = 0; i < QuestButtons.Length; ++i)
		{
			UIQuestButton button = QuestButtons[i];
			
			if(button.Visible == false)
				break;
			
			button.BackgroundWidth = backgroundWidth;
		}
	}
	
	/// <summary>
	/// Closes the quests list and unblocks gestures. Any button left highlighted by a drag loses
	/// its forced pressed look before all buttons are hidden.
	/// </summary>
	private void hideQuestsList()
	{
		FPSGestures.AreGesturesBlocked = false;

		// This records whether the list was open right before this hide; showQuestsList resets it
		// to false.
		bWasQuestsListShown = bQuestsListIsBeingShown;
		bQuestsListIsBeingShown = false;

		if(hilightedQuestButton != null)
		{
			hilightedQuestButton.IsForcedPressedState = false;

			hilightedQuestButton = null;
		}
		
		for(int i = 0; i < QuestButtons.Length; ++i)
		{
			QuestButtons[i].Visible = false;
		}
	}

	/// <summary>
	/// Collects unequipped weapons into weaponsList, one per item ID, keeping the copy with the
	/// highest durability, then sorts them with WeaponItemsComparator. The list and tempWeaponsMap
	/// are both cleared first, so a null weapon inventory yields an empty list.
	/// </summary>
	private void gatherUnequippedWeapons(ref BetterList<WeaponItem> weaponsList)
	{
		tempWeaponsMap.Clear();
		weaponsList.Clear();

		List<Item> weapons = player.Inventory.GetItemsByType(Item.Types.WEAPON);

		if(weapons != null)
		{
			for(int i = 0; i < weapons.Count; ++i)
			{
				Item item = weapons[i];

				if(player.InventorySlots.IsItemEquipped(item.ID))
					continue;

				// The cast relies on every item returned for Item.Types.WEAPON being a WeaponItem.
				var weapon = (WeaponItem)item;
				WeaponItem existingSameWeapon = null;

				// Weapons with the same ID collapse into one entry. For durabilities 30 then 70
				// the entry ends as the 70 one, a later 50 does not replace it, and on a tie the
				// first one stays.
				if(tempWeaponsMap.TryGetValue(item.ID, out existingSameWeapon))
				{
					if(existingSameWeapon.Durability < weapon.Durability)
						tempWeaponsMap[item.ID] = weapon;
				}
				else
				{
					tempWeaponsMap.Add(item.ID, weapon);
				}
			}

			foreach(var pair in tempWeaponsMap)
			{
				weaponsList.Add(pair.Value);
			}

			weaponsList.Sort(WeaponItemsComparator);
		}
	}

	/// <summary>
	/// Shows the arrow only when there is something else to pick. With an empty current button any
	/// throwable counts; with a filled one more than one is needed. Example: a filled button and 1
	/// throwable give DEFAULT, while 2 throwables give WITH_ARROW.
	/// </summary>
	private void updateThrowablesSelectorPhase()
	{
		UIThrowableButton currentThrowableButton = ThrowableButtons[0];
		List<Item> throwables = player.Inventory.GetItemsByType(Item.Types.THROWABLE);
		bool bIsAllowedPhase = (currentThrowableButton.CurrentItem == null && throwables != null && throwables.Count > 0) || (currentThrowableButton.CurrentItem != null && throwables != null && throwables.Count > 1);

		currentThrowableButton.Phase = bIsAllowedPhase ? (int)ThrowableSelectorPhases.WITH_ARROW : (int)ThrowableSelectorPhases.DEFAULT;
	}
	
	/// <summary>
	/// Decides whether the weapon selector shows its arrow by looking for any weapon the list could
	/// offer. A non-empty current button succeeds on the first iteration. Otherwise equipped slots
	/// are walked by weaponIndex, skipping the current weapon's index. Once weaponIndex reaches
	/// WeaponsCount, candidates come from tempWeaponsList, one per remaining button. Fishing rods
	/// are ignored when fishing is not allowed.
	/// </summary>
	private void updateWeaponSelectorPhase()
	{
		UIWeaponButton currentWeaponButton = WeaponButtons[0];

		bool bIsAllowedPhase = false;
		int weaponIndex = 0, unequippedWeaponsIndex = 0;
		bool fishingIsAllowed = FishingRod.IsFishingAllowed();
		bool currentWeaponIsEmpty = currentWeaponButton.CurrentWeapon == null;
		bool bEquippedItemsWillShowFirst = true;

		// Refreshes tempWeaponsList, which supplies the candidates once the equipped slots are
		// used up.
		gatherUnequippedWeapons(ref tempWeaponsList);
		
		for(int i = 1; i < WeaponButtons.Length; ++i)
		{
			// skip current weapon
			if(weaponIndex == player.InventorySlots.GetWeaponIndex())
				++weaponIndex;
			
			WeaponItem weapon = player.InventorySlots.GetWeapon(weaponIndex);

			// Example: with WeaponsCount 3 and current index 0, indexes 1 and 2 are checked
			// without using up buttons, and index 3 starts drawing from tempWeaponsList.
			if(weaponIndex >= player.InventorySlots.WeaponsCount)
			{
				bEquippedItemsWillShowFirst = false;

				if(unequippedWeaponsIndex < tempWeaponsList.size)
				{
					weapon = tempWeaponsList.buffer[unequippedWeaponsIndex];
					++unequippedWeaponsIndex;
				}
			}

			// skip premium weapons if inventory is not available
			if(globalPlayerData.CurrentGameMode == GameModes.STORY && weapon != null && weapon.IsPremium && player.PlayerData.IsInventoryAvailable == false)
			{
				--i;
			}

			// skip fishing rods if fishing is not allowed for the current game mode
			if(!fishingIsAllowed && weapon != null && weapon.WeaponType == WeaponItem.Types.FISHING_ROD)
				weapon = null;

			if(weapon != null || !currentWeaponIsEmpty)
			{
				bIsAllowedPhase = true;

				break;
			}

			// While equipped slots are still being scanned, the button counter is held back. The
			// number of buttons therefore limits only how many unequipped weapons are examined.
			if(bEquippedItemsWillShowFirst)
				--i;
			++weaponIndex;
		}
		
		// A found weapon maps to DEFAULT, and finding none maps to WITHOUT_ARROW.
		currentWeaponButton.Phase = bIsAllowedPhase ? (int)WeaponSelectorPhases.DEFAULT : (int)WeaponSelectorPhases.WITHOUT_ARROW;
	}
	
	/// <summary>
	/// Asks the player to use the best healing item for the missing amount; at full health nothing
	/// is used. Example: MaxHealth 100 and HP 65 request 35.
	/// </summary>
	private void onHealthIconClick()
	{
		float undoHP = player.PlayerData.MaxHealth - player.PlayerData.HP;

		if(undoHP > 0f)
		{
			player.UseOptimalItem(Player.OptimalItemTypes.HEALTH_RECOVERY, undoHP);
		}
	}
	
	/// <summary>
	/// Satiation is measured against a fixed 100. For example, 40 requests 60, and 100 or more
	/// requests nothing.
	/// </summary>
	private void onSatiationIconClick()
	{
		float undoValue = 100f - player.PlayerData.Satiation;

		if(undoValue > 0f)
		{
			player.UseOptimalItem(Player.OptimalItemTypes.SATIATION_RECOVERY, undoValue);
		}
	}
	
	/// <summary>
	/// Same scheme as satiation: morale 75 requests 25.
	/// </summary>
	private void onMoraleIconClick()
	{
		float undoValue = 100f - player.PlayerData.Morale;

		if(undoValue > 0f)
		{
			player.UseOptimalItem(Player.OptimalItemTypes.MORALE_RECOVERY, undoValue);
		}
	}
	
	/// <summary>
	/// Acts only while the radiation state is above zero, and passes the current radiation level as
	/// the amount to recover.
	/// </summary>
	private void onVirusIconClick()
	{
		if(Debuffs.RadiationDamage.curRadationState > 0)
			player.UseOptimalItem(Player.OptimalItemTypes.VIRUS_RECOVERY, player.PlayerData.RadiationLevel);
	}

	/// <summary>
	/// Shows a visible, supported debuff as a button. Debuffs with the same type code share one
	/// button whose Count rises. A new type takes the first hidden button in the pool. When every
	/// pool button is visible, the debuff waits in queuedDebuffsList.
	/// </summary>
	private void onAppliedPlayerDebuff(Debuffs.BaseDebuff debuff)
	{
		if(debuff.IsHidden)
			return;
			
		if(UIDebuffButton.IsDebuffSupported(debuff) == false)
			return;

		UIDebuffButton foundDebuffButton = null;

		if(debuffTypesMap.TryGetValue(debuff.GetTypeCode(), out foundDebuffButton))
		{
			++foundDebuffButton.Count;
		}
		else
		{
			UIDebuffButton newDebuffButton = null;
			for(int i = 0; i < debuffButtonsList.size; ++i)
			{
				var button = debuffButtonsList.buffer[i];

				if(button.Visible == false)
				{
					newDebuffButton = button;

					break;
				}
			}

			if(newDebuffButton != null)
			{
				newDebuffButton.Debuff = debuff;
				newDebuffButton.Count = 1;
				newDebuffButton.Visible = true;

				// Registering the type makes later debuffs of the same type increment this button
				// instead of taking another one.
				debuffTypesMap.Add(debuff.GetTypeCode(), newDebuffButton);

				DebuffsGroup.Reposition(true);
			}
			else
			{
				queuedDebuffsList.Add(debuff);
			}
		}
	}

	/// <summary>
	/// Removal first goes through the button registered for the debuff's type. Only when the type
	/// has no button is the debuff looked up in the queue by reference and removed.
	/// </summary>
	private void onRemovedPlayerDebuff(Debuffs.BaseDebuff debuff)
	{
		if(debuff.IsHidden)
			return;

		if(UIDebuffButton.IsDebuffSupported(debuff) == false)
			return;

		int debuffTypeCode = debuff.GetTypeCode();

		if(removeRegisteredDebuff(debuffTypeCode, true) == false)
		{
			for(int i = 0; i < queuedDebuffsList.size; ++i)
			{
				if(queuedDebuffsList[i] == debuff)
				{
					queuedDebuffsList.RemoveAt(i);

					break;
				}
			}
		}
	}

	/// <summary>
	/// Decrements the type's Count and frees the button at zero, removing the map entry so the type
	/// can later take any button. Returns false when the type has no button. With
	/// bUpdateDebuffsList set, a queued debuff is offered the pool again, even when the Count is
	/// still above zero.
	/// </summary>
	private bool removeRegisteredDebuff(int debuffTypeCode, bool bUpdateDebuffsList)
	{
		UIDebuffButton foundDebuffButton = null;

		if(debuffTypesMap.TryGetValue(debuffTypeCode, out foundDebuffButton))
		{
			--foundDebuffButton.Count;

			if(foundDebuffButton.Count == 0)
			{
				foundDebuffButton.Debuff = null;
				foundDebuffButton.Visible = false;

				debuffTypesMap.Remove(debuffTypeCode);
			}

			DebuffsGroup.Reposition(true);

			if(bUpdateDebuffsList)
				onDebuffControlBecameAvailable();

			return true;
		}

		return false;
	}

	/// <summary>
	/// Passes the oldest queued debuff back through onAppliedPlayerDebuff. It is removed from the
	/// queue first, so if no button is free it is re-added at the end.
	/// </summary>
	private void onDebuffControlBecameAvailable()
	{
		if(queuedDebuffsList.size > 0)
		{
			Debuffs.BaseDebuff debuff = queuedDebuffsList[0];

			queuedDebuffsList.RemoveAt(0);

			onAppliedPlayerDebuff(debuff);
		}
	}

	/// <summary>
	/// Takes a screen position, converts it to UI coordinates and tests it against
	/// JoystickMovementArea with no padding.
	/// </summary>
	public bool IsPointInJoystickMovementArea(Vector2 pos)
	{
		pos = UI.ConvertPositionToUIPosition(pos);

		return UI.IsPointInRect(pos, JoystickMovementArea, Vector2.zero);
	}
	
	/// <summary>
	/// Starts the time indicator animation only when it is idle, so a change arriving mid-animation
	/// doesn't restart it.
	/// </summary>
	private void OnTimeOfTheDayChanged(TimeOfTheDay timeOfTheDay)
	{
		if(timeIndicatorInterpolator.IsActive == false)
			timeIndicatorInterpolator.Start();
	}

	/// <summary>
	/// The width and X deltas are relative, so every call shrinks the background and shifts the
	/// debuffs group again.
	/// </summary>
	private void onRadiationControllerActivated()
	{
		VirusIcon.Visible = true;
		VirusGradeIcon.Visible = true;
		PlayerVirusLabel.Visible = true;

		CharacteristicsBackground.width -= PrimaryMapCharacteristicsBackgroundWidthDelta; // shorten characteristics background
		Useful.RepositionX(DebuffsGroup.CachedTransform, DebuffsGroup.CachedTransform.localPosition.x - PrimaryMapDebuffsGroupXDelta, true);
	}
	
	/// <summary>
	/// Stretches the blackout texture over the whole active UI size, then recalculates UI areas and
	/// refreshes colliders for the new dimensions.
	/// </summary>
	private void onScreenResize()
	{
		BlackoutTexture.width = UIRoot.Root.activeWidth;
		BlackoutTexture.height = UIRoot.Root.activeHeight;

		recalculateUIAreas();
		
		UI.ForceUpdateBoxColliders(CachedGameObject);
	}
	
	/// <summary>
	/// Receives every UI event. Several independent blocks follow, so one event can trigger more
	/// than one of them. For example, a click on empty space can both request an item pickup and
	/// raycast for an interactive object.
	/// </summary>
	private void onGlobalUIEvent(UICamera.UIEventType eventType, GameObject go, object data)
	{
		// Any click outside ActiveTaskCheckButton unchecks it.
		if(eventType == UICamera.UIEventType.ON_CLICK && go != ActiveTaskCheckButton.CachedGameObject && (bool)ActiveTaskCheckButton.IsChecked == true)
		{
			ActiveTaskCheckButton.IsChecked = false;
		}
		
		if(eventType == UICamera.UIEventType.ON_CLICK && go == null)
		{
			if(CanPickItem)
			{
				FPSPlayer.Instance.PickItem = true;			
			}
		}
		// If the event was "press"
		else if(eventType == UICamera.UIEventType.ON_PRESS && (bool)data == false)
		{
			// A press event whose data is false is the release. The button under the current touch
			// is resolved in priority order: throwable, then weapon, then quest. Quest buttons are
			// considered only in second map mode.
			if(UICamera.currentTouch != null && UICamera.currentTouch.current != null)
			{
				UIThrowableButton throwableButton = UICamera.currentTouch.current.GetComponent<UIThrowableButton>();
				UIWeaponButton weaponButton = throwableButton == null ? UICamera.currentTouch.current.GetComponent<UIWeaponButton>() : null;
				UIQuestButton questButton = globalPlayerData.IsSecondMapMode() && throwableButton == null && weaponButton == null ? UICamera.currentTouch.current.GetComponent<UIQuestButton>() : null;

				if(throwableButton != null)
				{
					// Releasing on another throwable button moves its item into the current button
					// at index 0 and empties the source. The player's selection becomes that
					// item's ID, or -1 when the source was empty.
					UIThrowableButton currentThrowableButton = ThrowableButtons[0];

					if(currentThrowableButton != throwableButton)
					{
						currentThrowableButton.CurrentItem = throwableButton.CurrentItem;
						throwableButton.CurrentItem = null;

						player.PlayerData.SelectedThrowableItemID = currentThrowableButton.CurrentItem != null ? currentThrowableButton.CurrentItem.ID : -1; // set thrown item ID
					}
				}
				else if(questButton != null)
				{
					selectQuest(questButton.CurrentQuest);
				}
				else if(weaponButton != null && weaponButton != FireButton && weaponButton != WeaponButtons[0])
				{
					// The fire button and the current weapon button are excluded above. An
					// unequipped weapon first replaces whatever sits in the slot for its equipment
					// type, and is selected only after that.
					WeaponItem weapon = weaponButton.CurrentWeapon;
					
					if(weapon != null && player.InventorySlots.IsItemEquipped(weapon.ID) == false) // add unequipped (new) weapon to the appropriate slot
					{
						int slotID = player.InventorySlots.GetSlotID(weapon.EquipmentType);
						Item slotItem = player.InventorySlots.GetItemForSlot(slotID);
						
						if(slotItem != null)
							player.InventorySlots.RemoveItem(slotItem); // remove item from equipment slot
						
						player.InventorySlots.InsertItem(weapon, slotID, true); // insert new item to the right slot
					}

					player.InventorySlots.SetWeapon(weapon);

					if(weapon != null)
					{
						string popupMessage = string.Empty;
						// A weapon-specific localized message is used when its key exists.
						// Otherwise the generic equipped message is formatted with the weapon
						// title. Either one is shown for 2 seconds.
						string weaponMessageKey = "UI/HUD/CustomWeaponMessages/" + ItemIdentifiers.S.GetValue(weapon.ID);
						
						if(locale.ContainsKey(weaponMessageKey))
							popupMessage = locale.Get(weaponMessageKey);
						else
							popupMessage = string.Format(locale.Get("UI/HUD/EquippedWeaponMessage"), weapon.Title);
						
						ShowPopupMessage(popupMessage, 2f, uiColors.PlaceholderPopupMessageColor, string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);
					}
				}
			}
				
			// After any release all open lists close, except that the weapons list stays open when
			// the release lands on the current weapon button.
			if(bThrowablesListIsBeingShown)
				hideThrowablesList();

			if(bWeaponsListIsBeingShown && go != WeaponButtons[0].CachedGameObject)
				hideWeaponsList();
				
			if(bQuestsListIsBeingShown)
				hideQuestsList();
		}
		else if(eventType == UICamera.UIEventType.ON_DRAG)
		{
			// During a drag the button under the cursor gets a forced pressed look. The previous
			// highlight is cleared first, so at most one button per list is highlighted.
			if(bThrowablesListIsBeingShown)
			{
				Vector2 pos = getCursorPos();
				UIThrowableButton button = this.getUnderlyingButton<UIThrowableButton>(pos, 1, ref ThrowableButtons); // skip first button - throwable - because it's current one
				
				if(hilightedThrowableButton != null)
				{
					hilightedThrowableButton.IsForcedPressedState = false;
					
					hilightedThrowableButton = null;
				}

				if(button != null)
				{
					button.IsForcedPressedState = true;
					hilightedThrowableButton = button;
				}
			}
			else if(bQuestsListIsBeingShown)
			{
				Vector2 pos = getCursorPos();
				UIQuestButton button = this.getUnderlyingButton<UIQuestButton>(pos, 0, ref QuestButtons);
				
				if(hilightedQuestButton != null)
				{
					hilightedQuestButton.IsForcedPressedState = false;

					hilightedQuestButton = null;
				}
				
				if(button != null)
				{
					button.IsForcedPressedState = true;
					hilightedQuestButton = button;
				}
			}
		}
		
		// The floating joystick reacts to presses on empty space or on the craft controller
		// object. It appears only for a new press inside JoystickMovementArea and hides only when
		// the same touch ID is released, so other fingers don't disturb it.
		if( (eventType == UICamera.UIEventType.ON_PRESS && (go == null || CraftController.Instance != null && go == CraftController.Instance.CachedGameObject ) ))
		{
			bool isPress = (bool)data;
			Vector2 pos = getCursorPos();
			
			if(isPress && !bWasPressed && UI.IsPointInRect(pos, JoystickMovementArea, Vector2.zero))
			{
				// Correct joystick position according to current widescreen offset
				int wideScreenOffset = UIRoot.Root.activeWidth - 1024;
				// Combined with the offset getCursorPos already subtracted, x moves by half the
				// active width in total. For activeWidth 1280, getCursorPos took off 128 and this
				// adds 768, a net 640.
				pos.x += (UIRoot.Root.activeWidth + wideScreenOffset) / 2.0f;
				pos.y += UIRoot.Root.activeHeight / 2.0f;
				
				// Move the joystick to the press position
				UI.RepositionXY(JoystickBackground, pos.x, pos.y, true);
				
				// Remember the state of joystick and set it as pressed
				bWasPressed = isPress;
				
				// Remember the current touch ID for further checks
				joystickTouchID = UICamera.currentTouchID;
				
				// Show both base and dot
				JoystickBackground.Visible = true;
				Joystick.Visible = true;
			}
			else if(!isPress && joystickTouchID == UICamera.currentTouchID)
			{
				// Set the state of joystick as released
				bWasPressed = false;
				
				// Reset touch ID
				joystickTouchID = -1;
				
				// Hide both base and dot, making the joystick invisible
				JoystickBackground.Visible = false;
				Joystick.Visible = false;
			}
		}
		
		// A double tap on empty space inside ThrowablesActiveArea presses the current throwable
		// button, but only when the ThrowViaDoubleTap setting is on.
		if(eventType == UICamera.UIEventType.ON_DOUBLE_CLICK && go == null && globalPlayerData.Settings.ThrowViaDoubleTap)
		{
			Vector2 pos = getCursorPos();
			
			if(UI.IsPointInRect(pos, ThrowablesActiveArea, Vector2.zero))
			{
				onCurrentThrowablePress(ThrowableButtons[0], false);
			}
		}

		// A tap on the world activates the interactive object under it when the player is close enough.
		if(eventType == UICamera.UIEventType.ON_CLICK && go == null)
			processInteractiveObjectClick(getInteractiveObjectUnderCursor(Input.mousePosition));
	}
	
	/// <summary>
	/// Casts a ray up to 100 units from the main camera through the cursor. Returns the interactive
	/// component on the hit object, or else on its direct parent. Returns null when nothing is hit
	/// or neither carries one.
	/// </summary>
	private IInteractiveObject getInteractiveObjectUnderCursor(Vector3 cursorPos)
	{
		RaycastHit raycastHit;
		Ray ray = FPSPlayer.Instance.mainCamera.ScreenPointToRay(cursorPos);
		
		if(Physics.Raycast(ray, out raycastHit, 100.0f) && raycastHit.collider.gameObject != null)
		{
			GameObject collider = raycastHit.collider.gameObject;
			IInteractiveObject interactiveObject = (IInteractiveObject)collider.GetComponent(interactiveObjectType);
			
			if(interactiveObject == null && collider != null && collider.transform.parent != null)
			{
				interactiveObject = (IInteractiveObject)collider.transform.parent.GetComponent(interactiveObjectType);
			}
			
			return interactiveObject;
		}
		
		return null;
	}
	
	private void processInteractiveObjectClick(IInteractiveObject interactiveObject)
	{
		if(interactiveObject == null)
			return;
		
		Transform heapTransform = interactiveObject.GetTransform();
		Vector3 heapPosition = heapTransform.position;
		
		// When the object is within half the player collider's height vertically, its height is
		// replaced by the player's, so only horizontal distance counts.
		if(Mathf.Abs(FPSPlayer.Instance.CachedTransform.position.y - heapPosition.y) <= FPSPlayer.Instance.Collision.bounds.size.y * 0.5f)
			heapPosition.y = FPSPlayer.Instance.CachedTransform.position.y;
		
		// Squared distances are compared to avoid a square root. Example: a max distance of 3
		// gives 9; an object offset 2 and 2 horizontally gives 8 and is activated.
		float distFromPlayer = (heapPosition - FPSPlayer.Instance.CachedTransform.position).sqrMagnitude;
		
		if(distFromPlayer <= settings.InteractiveObjectMaxDistance * settings.InteractiveObjectMaxDistance)
		{
			interactiveObject.Activate();
		}
	}
	
	/// <summary>
	/// Hit-tests cursorPos against buttonsArray from firstButtonIndex on and returns the first
	/// button that contains it, or null. Local positions are summed from the first tested button's
	/// parent up to the HUD transform. Every tested button must share that parent and lie below the
	/// HUD, and all of them are tested with the first button's collider size.
	/// </summary>
	private T getUnderlyingButton<T>(Vector2 cursorPos, int firstButtonIndex, ref T[] buttonsArray) where T : UICustomButton
	{
		Transform transform = buttonsArray[firstButtonIndex].CachedTransform.parent;
		Vector2 size = buttonsArray[firstButtonIndex].BoxCollision.size / 2.0f; // divide by two because local position's center is in the center of widget but cursor position's origin - on the top-left corner
		Vector2 parentPos = Vector2.zero;
		
		for(; transform != CachedTransform; transform = transform.parent)
		{
			parentPos.x += transform.localPosition.x;
			parentPos.y += transform.localPosition.y;
		}
		// correct according to current widescreen offset
		parentPos.x -= (UIRoot.Root.activeWidth - 1024) / 2;
		
		for(int i = firstButtonIndex; i < buttonsArray.Length; ++i)
		{
			T button = buttonsArray[i];
			Vector2 buttonPos = parentPos;
			
			buttonPos.x += button.CachedTransform.localPosition.x;
			buttonPos.y += button.CachedTransform.localPosition.y;
			
			// The bounds test is inclusive on every edge.
			if(cursorPos.x >= buttonPos.x - size.x && cursorPos.x <= buttonPos.x + size.x && cursorPos.y >= buttonPos.y - size.y && cursorPos.y <= buttonPos.y + size.y)
			{
				return button;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Shifts the cursor by half the width beyond the 1024 reference layout, using integer
	/// division. For example, activeWidth 1280 subtracts 128 and 960 adds 32.
	/// </summary>
	private Vector2 getCursorPos()
	{
		Vector2 pos = UI.GetCursorPosition();
		pos.x -= (UIRoot.Root.activeWidth - 1024) / 2;
		
		return pos;
	}

	private enum HealthIconStates // must me synced with HealthIcon sprite
	{
		DEFAULT,
		VIRUS
	}

	private enum RangedMobIndicatorStates // must me synced with RangedMobIndicator sprite
	{
		DEFAULT,
		VISIBLE
	}
	
	private enum NightArrowPhases
	{
		CONSTRUCTION,
		PLACEHOLDER
	}
	
	private enum SlotButtonPhases
	{
		DEFAULT,
		EMPTY
	}
	
	private enum WeaponButtonPhases
	{
		DEFAULT,
		EQUIPPED
	}
	
	private enum WeaponProgressBarStates
	{
		DEFAULT,
		BROKEN
	}
	
	/// <summary>
	/// Members are cast to int and assigned to a button's Phase, so their order is the phase index.
	/// </summary>
	private enum ThrowableSelectorPhases
	{
		DEFAULT,
		WITH_ARROW
	}
	
	private enum WeaponSelectorPhases
	{
		DEFAULT,
		WITHOUT_ARROW
	}
	
	private enum QuestSelectorPhases
	{
		DEFAULT,
		WITH_ARROW
	}

	private enum VirusGradeStates
	{
		DEFAULT,
		CONTAMINATION
	}
	
	public enum ThreeDimensionalButtonTypes
	{
		DEFAULT,
		CRAFT,
		TOP_MOST,
		PICKUP
	}
	
	public enum CrosshairTypes
	{
		DEFAULT,
		OUT_OF_RANGE,
		AUTO_AIM
	}

	public struct ProgressData
	{
		public float ProgressFactor;
		public string ProgressString;
	}
	
	public delegate ProgressData ProgressDataRequestDelegate();
	public delegate float TimeRequestDelegate();
	
	private enum CampfireFuelButtonStates
	{
		DEFAULT,
		INGREDIENTS_ADDED,
		NO_INGREDIENTS,
		INGREDIENTS_CAN_BE_ADDED
	}
	
	public struct MessageData
	{
		public object MessageSource;
		public float MessageDuration;
		public bool bAlreadyLocalized;
		
		/// <summary>
		/// Duration and the localization flag default to 0 and false, so a caller can pass just the
		/// source.
		/// </summary>
		public MessageData(object MessageSource, float MessageDuration = 0.0f, bool bAlreadyLocalized = false)
		{
			this.MessageSource = MessageSource;
			this.MessageDuration = MessageDuration;
			this.bAlreadyLocalized = bAlreadyLocalized;
		}
	}
	
	/// <summary>
	/// Each constructor sets exactly one of the four references and nulls the rest, so the non-null
	/// field tells what kind of object the message is about.
	/// </summary>
	internal struct NightMessageObject
	{
		public BlueprintData blueprint;
		public Item item;
		public QuestTaskData quest;
		public QuestTaskDescriptor secondaryQuestDescriptor;
		
		public NightMessageObject(BlueprintData blueprint)
		{
			this.blueprint = blueprint;
			this.item = null;
			this.quest = null;
			this.secondaryQuestDescriptor = null;
		}
		
		public NightMessageObject(Item item)
		{
			this.blueprint = null;
			this.item = item;
			this.quest = null;
			this.secondaryQuestDescriptor = null;
		}
		
		public NightMessageObject(QuestTaskData quest)
		{
			this.blueprint = null;
			this.item = null;
			this.quest = quest;
			this.secondaryQuestDescriptor = null;
		}
		
		public NightMessageObject(QuestTaskDescriptor secondaryQuestDescriptor)
		{
			this.blueprint = null;
			this.item = null;
			this.quest = null;
			this.secondaryQuestDescriptor = secondaryQuestDescriptor;
		}
	}
	
	private enum NightMessageModes
	{
		NONE,
		CAMPFIRE,
		OUTBURST
	}
	
	private enum NightMessageStates
	{
		NONE,
		VISIBLE,
		HIDDEN
	}
	
	// indicates from where to where to animate a popup message
	public enum PopupMessageAnimationTypes
	{
		FROM_CENTER_TO_TOP,
		FROM_CENTER_TO_INVENTORY,
		FROM_CENTER_TO_CHARACTERISTICS,
		FROM_CENTER_TO_MENU,
		FROM_CENTER_TO_WEAPON_SELECTOR,
		FROM_CENTER_TO_PLACEHOLDER_MENU,
		LEARNED_RECIPE
	}
	
	// displayed popup message data
	internal struct PopupMessageData
	{
		public PopupMessageAnimationTypes AnimationType;
		public UIPopupLabel PopupLabel;
		public CustomInterpolator factorInterpolator;
		public float ActivationTime;
		
		/// <summary>
		/// Starts the interpolator immediately and stamps Time.time, so the animation begins when
		/// the value is built. The placeholder-menu animation uses the construction curve, and
		/// every other type uses the common popup curve.
		/// </summary>
		public PopupMessageData(PopupMessageAnimationTypes animationType, UIPopupLabel popupLabel, float animationDuration)
		{
			AnimationType = animationType;
			PopupLabel = popupLabel;
			factorInterpolator = new CustomInterpolator(animationType == PopupMessageAnimationTypes.FROM_CENTER_TO_PLACEHOLDER_MENU ? UIAnimationCurves.Instance.HUDConstructionPopupMessageCurve : UIAnimationCurves.Instance.HUDPopupMessageCurve);
			factorInterpolator.Duration = animationDuration;
			factorInterpolator.Start();
			ActivationTime = Time.time;
		}
	}
	
	// displayed 3D label data
	internal struct Delayed3DLabel
	{
		public Vector3 hostPosition;
		public float hostHeight;
		public string text;
		public Color color;
		public float activationTime;
		public bool bTopMost;
		public Delayed3DLabel(Vector3 hostPosition, float hostHeight, string text, Color color, float activationTime, bool bTopMost)
		{
			this.hostPosition = hostPosition;
			this.hostHeight = hostHeight;
			this.text = text;
			this.color = color;
			this.activationTime = activationTime;
			this.bTopMost = bTopMost;
		}
	}
	
	// delayed popup messages data
	internal struct DelayedPopupMessageData
	{
		public PopupMessageAnimationTypes animationType;
		public string message;
		public string iconFolder;
		public string iconName;
		public string backgroundSpriteName;
		public string overlaySpriteName;
		public UIPopupLabel.IconAlignTypes AlignType;
		public float TTL;
		public Color color;
		public float activationTime;
		public DelayedPopupMessageData(PopupMessageAnimationTypes AnimationType, string message, string iconFolder, string iconName, string backgroundSpriteName, string overlaySpriteName, UIPopupLabel.IconAlignTypes alignType, float TTL, Color color, float activationTime)
		{
			this.animationType = AnimationType;
			this.message = message;
			this.iconFolder = iconFolder;
			this.iconName = iconName;
			this.backgroundSpriteName = backgroundSpriteName;
			this.overlaySpriteName = overlaySpriteName;
			this.AlignType = alignType;
			this.TTL = TTL;
			this.color = color;
			this.activationTime = activationTime;
		}
	}
	
	// ranged mob compass indicator data
	internal struct RangedMobData
	{
		public Transform Mob;
		public UISprite Indicator;
		public CustomInterpolator Interpolator;
		
		/// <summary>
		/// Builds the fade interpolator from the shared fade curve and the duration in
		/// GameSettings, and starts it at construction.
		/// </summary>
		public RangedMobData(UISprite indicator, Transform mob)
		{
			Indicator = indicator;
			Mob = mob;
			Interpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDRangedMobIndicatorFadeCurve, true);
			Interpolator.Duration = GameSettings.S.HUDRangedMobIndicatorFadeDuration;
			Interpolator.Start();
		}
	}
	
	// quest message data describes a message that can be shown as a pop-up above HUD or in the info box above HUD
	internal struct QuestMessageData
	{
		// message itself
		public string Message;
		
		// true if the message must be shown in the info box
		public bool bUseInfoBox;
		
		public QuestMessageData(string message, bool bUseInfoBox)
		{
			Message = message;
			this.bUseInfoBox = bUseInfoBox;
		}
	}
	
	internal struct NearestConstructionData
	{
		/// <summary>
		/// Holds a squared distance, not a distance.
		/// </summary>
		public float SquareDistance;
		public RecipeData.Types Type;
		
		public NearestConstructionData(float squareDistance, RecipeData.Types type)
		{
			this.SquareDistance = squareDistance;
			this.Type = type;
		}
	}
	
	internal struct IngredientData
	{
		public int ItemID;
		public RecipeData Recipe;

		public IngredientData(int itemID, RecipeData recipe)
		{
			this.ItemID = itemID;
			this.Recipe = recipe;
		}
	}
}
