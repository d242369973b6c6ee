using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A weapon (CurrentWeaponItem, set by the opener) with its own modifiers and the player's, a row
/// per kind: a row's action installs its modifier on the weapon or removes it, and dragging a row
/// installs it.
/// </summary>
public class WeaponInfoWindow : UIWindow
{
	public enum DNDMode
	{
		PLACE_ITEM
	}

	/// <summary>How far (in interface units) a drag goes before it acts.</summary>
	private const float DragThreshold = 40f;

	public static WeaponItem CurrentWeaponItem;

	public UILabel TitleLabel;
	public UITexture DynamicTexture;
	public UIListView ModifiersListView;
	public UICustomButton CloseButton;

	/// <summary>The first modifier of the checked row.</summary>
	public WeaponModifierItem CheckedButtonData;

	private UIList<UIInventoryButton, WeaponInfoModifiersListConfigurator> modifiersList;
	private UIInventoryButton draggedButton;
	private Vector2 dragDistance;

	protected override void Awake()
	{
		base.Awake();
		TitleLabel.text = CurrentWeaponItem.Title;
		UI.LoadDynamicTexture(DynamicTexture, "/Items/" + CurrentWeaponItem.IconName);
		CloseButton.onClickAction = onCloseButtonClick;
		modifiersList = new UIList<UIInventoryButton, WeaponInfoModifiersListConfigurator>(ModifiersListView);
		UICamera.RegisterGlobalEventCallback(onGlobalEvent);
		fillModifiersList();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UICamera.RemoveGlobalEventCallback(onGlobalEvent);
		UITexturesManager.Unload(DynamicTexture);
	}

	/// <summary>Installs the row's modifier on the weapon, or removes it when the weapon has it.</summary>
	public void OnItemActionButtonClick(UIInventoryButton button)
	{
		WeaponModifierItem modifier = button.ModificatorsStack.buffer[0];
		WeaponModifierItem installedModifier = CurrentWeaponItem.GetModifier(modifier.ModifierType);
		if (installedModifier != null && installedModifier.ID == modifier.ID)
		{
			GameClient.player.RemovedModifier(CurrentWeaponItem, modifier.ModifierType);
		}
		else
		{
			GameClient.player.InstallModifier(CurrentWeaponItem, modifier);
		}
		fillModifiersList();
	}

	/// <summary>A drag of a row: once it goes far enough, the row's modifier is installed (once per press).</summary>
	public void ProcessDragging(UIInventoryButton source, WeaponItem weapon, BetterList<WeaponModifierItem> modificatorsStack, Vector2 delta, DNDMode mode)
	{
		if (draggedButton != source)
		{
			draggedButton = source;
			dragDistance = Vector2.zero;
		}
		if (dragDistance.magnitude >= DragThreshold)
		{
			return;
		}
		dragDistance += delta;
		if (dragDistance.magnitude >= DragThreshold && modificatorsStack.size > 0)
		{
			GameClient.player.InstallModifier(CurrentWeaponItem, modificatorsStack.buffer[0]);
			fillModifiersList();
		}
	}

	private void fillModifiersList()
	{
		modifiersList.IsLocked = true;
		modifiersList.Clear();
		// The weapon's own modifiers come first, so that their rows offer removal.
		foreach (WeaponModifierItem.Types type in System.Enum.GetValues(typeof(WeaponModifierItem.Types)))
		{
			addModifier(CurrentWeaponItem.GetModifier(type));
		}
		List<Item> modifiers = GameClient.player.Inventory.GetItemsByType(Item.Types.WEAPON_MODIFIER);
		if (modifiers != null)
		{
			foreach (Item item in modifiers)
			{
				addModifier((WeaponModifierItem)item);
			}
		}
		modifiersList.IsLocked = false;
		for (int i = 0; i < modifiersList.ControlsList.size; i++)
		{
			modifiersList.ControlsList.buffer[i].onCheckAction = onModifierCheck;
		}
	}

	/// <summary>Adds the modifier to the row of its kind (a row per item ID).</summary>
	private void addModifier(WeaponModifierItem modifier)
	{
		if (modifier == null)
		{
			return;
		}
		WeaponInfoModifiersListConfigurator configurator = modifiersList.GetItemByID(modifier.ID);
		if (configurator == null)
		{
			configurator = new WeaponInfoModifiersListConfigurator();
			configurator.UniqueID = modifier.ID;
			configurator.Owner = this;
			modifiersList.Add(configurator);
		}
		configurator.ModificatorsStack.Add(modifier);
	}

	private void onModifierCheck(UICheckButton button)
	{
		if (button.IsChecked)
		{
			CheckedButtonData = ((UIInventoryButton)button).ModificatorsStack.buffer[0];
			modifiersList.UpdateItems(false);
		}
	}

	private void onGlobalEvent(UICamera.UIEventType eventType, GameObject go, object data)
	{
		if (eventType == UICamera.UIEventType.ON_PRESS)
		{
			draggedButton = null;
		}
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
