/*
 * Shows one button for each artifact in the player's inventory and warehouse and runs the
 * laboratory's paid operations on them. refresh is the single rebuild step: it first returns
 * artifacts whose activation time has passed to the inventory, then destroys every button, builds
 * new ones and recomputes the labels and the transmute price. Each action handler checks the price
 * through canAfford, calls the matching Player method and then calls refresh, so the window always
 * redraws from the storages. buttonsList and checkedButtons are shared state. refresh clears both
 * together, so checkedButtons never holds a destroyed button.
 */
using System.Collections.Generic;
using UnityEngine;
using Shared;

/// <summary>
/// The laboratory: the player's artifacts, a button each, and those being activated in the player's
/// warehouse. An inactive artifact's action activates it, one being activated is sped up, and two
/// checked artifacts are transmuted into one, each for its price. The collected plasm is exchanged
/// here for money or experience.
/// </summary>
public class LaboratoryWindow : UIWindow
{
	public UILabel HeaderLabel;
	public UILabel MoneyLabel;
	public UIControlsGroup ArtifactsGroup;
	public GameObject ArtifactButtonPrefab;
	public UICustomButton TransmuteButton;
	public UICustomButton ExchangeForMoneyButton;
	public UICustomButton ExchangeForExperienceButton;
	public UICustomButton CloseButton;

	/// <summary>
	/// Every artifact button now shown. refresh rebuilds this list, and RefreshItem searches it by
	/// item reference.
	/// </summary>
	private readonly BetterList<UIInventoryButton> buttonsList = new BetterList<UIInventoryButton>();
	/// <summary>The checked artifacts to transmute, oldest first.</summary>
	private readonly BetterList<UIInventoryButton> checkedButtons = new BetterList<UIInventoryButton>();

	protected override void Awake()
	{
		base.Awake();
		HeaderLabel.text = Locale.Instance.Get("UI/Laboratory/Header");
		CloseButton.onClickAction = onCloseButtonClick;
		TransmuteButton.onClickAction = onTransmuteButtonClick;
		ExchangeForMoneyButton.UserData = Player.PlasmExchangeTypes.SOFT_CURRENCY;
		ExchangeForMoneyButton.onClickAction = onExchangeButtonClick;
		ExchangeForExperienceButton.UserData = Player.PlasmExchangeTypes.EXPERIENCE;
		ExchangeForExperienceButton.onClickAction = onExchangeButtonClick;
		// Filled once here so the window opens showing the current storages.
		refresh();
	}

	/// <summary>Redraws the button that shows the item.</summary>
	public void RefreshItem(Item item)
	{
		for (int i = 0; i < buttonsList.size; i++)
		{
			UIInventoryButton button = buttonsList.buffer[i];
			if (button.CurrentItem == item)
			{
				// The same item is set again with ForcedUpdate on, and then configure rewrites the
				// action text and price for its present state.
				button.ForcedUpdate = true;
				button.CurrentItem = item;
				configure(button);
			}
		}
	}

	private void refresh()
	{
		Player player = GameClient.player;
		Locale locale = Locale.Instance;
		// An activation whose time has come ends as a speed-up does: the artifact comes back active.
		List<Item> activated = player.Warehouse.GetItemsByType(Item.Types.ARTIFACT);
		if (activated != null)
		{
			// A copy is walked because this is the warehouse's own list: AddItem with bModifyItem
			// takes the units from the artifact, and in ItemsStorage an amount reaching 0 removes
			// the item from that very list.
			foreach (Item item in activated.ToArray())
			{
				ArtifactItem artifact = (ArtifactItem)item;
				if (artifact.State == ArtifactItem.States.BEING_ACTIVATED && ServerTime.S.DateTime >= artifact.ActivationTime)
				{
					artifact.State = ArtifactItem.States.ACTIVE;
					player.Inventory.AddItem(artifact, true);
				}
			}
		}

		for (int i = 0; i < buttonsList.size; i++)
		{
			// Old buttons are hidden and destroyed. checkedButtons is cleared just below because
			// its entries are among them.
			buttonsList.buffer[i].Visible = false;
			Destroy(buttonsList.buffer[i].CachedGameObject);
		}
		buttonsList.Clear();
		checkedButtons.Clear();
		// Inventory artifacts are added before warehouse ones, so they come first in the group.
		addButtons(player.Inventory);
		addButtons(player.Warehouse);
		ArtifactsGroup.Reposition(true);

		MoneyLabel.text = string.Format(locale.Get("UI/Laboratory/Money"), player.Account.Gold, player.Account.Crystals);
		ExchangeForMoneyButton.Text = string.Format(locale.Get("UI/Laboratory/ExchangeForMoney"), player.PlayerData.PlasmaToSoftCurrencyExchangeValue);
		ExchangeForExperienceButton.Text = string.Format(locale.Get("UI/Laboratory/ExchangeForExperience"), player.PlayerData.PlasmaToExperienceExchangeValue);
		refreshTransmuteButton();
	}

	private void addButtons(ItemsStorage storage)
	{
		List<Item> artifacts = storage.GetItemsByType(Item.Types.ARTIFACT);
		if (artifacts == null)
		{
			return;
		}
		foreach (Item artifact in artifacts)
		{
			UIInventoryButton button = UI.AddUIObject<UIInventoryButton>(ArtifactsGroup.CachedGameObject, ArtifactButtonPrefab);
			button.DisableDragAndDrop = true;
			button.CurrentItem = artifact;
			button.ActionButtonClickCallback = onArtifactActionButtonClick;
			button.onCheckAction = onArtifactCheck;
			// Only the artifacts at hand are transmuted.
			button.IsClickable = storage == GameClient.player.Inventory;
			configure(button);
			buttonsList.Add(button);
		}
	}

	/// <summary>The artifact's action as its state allows, with its price: activation, or a speed-up.</summary>
	private void configure(UIInventoryButton button)
	{
		ArtifactItem artifact = (ArtifactItem)button.CurrentItem;
		Item.CurrencyTypes currencyType;
		// Active artifacts get no action button; they can only be checked for transmutation.
		button.ActionButton.Visible = artifact.State != ArtifactItem.States.ACTIVE;
		if (artifact.State == ArtifactItem.States.INACTIVE)
		{
			long price = GameClient.player.GetOperationPrice(ServiceOperations.ACTIVATE_ARTIFACT, artifact, out currencyType);
			button.ActionButton.Text = string.Format(Locale.Instance.Get("UI/Laboratory/Activate"), price);
		}
		else if (artifact.State == ArtifactItem.States.BEING_ACTIVATED)
		{
			long price = GameClient.player.GetOperationPrice(ServiceOperations.SPEEDUP_ARTIFACT_ACTIVATION, artifact, out currencyType);
			// Rounded up, so an activation with 90 seconds left shows 2 minutes and one with 10
			// seconds shows 1.
			int minutesLeft = Mathf.CeilToInt((float)(artifact.ActivationTime - ServerTime.S.DateTime).TotalMinutes);
			button.ActionButton.Text = string.Format(Locale.Instance.Get("UI/Laboratory/Speedup"), price, minutesLeft);
		}
	}

	private void refreshTransmuteButton()
	{
		// Transmutation needs two checked artifacts; with fewer, the button shows a hint instead
		// of a price.
		TransmuteButton.IsDisabled = checkedButtons.size < 2;
		if (TransmuteButton.IsDisabled)
		{
			TransmuteButton.Text = Locale.Instance.Get("UI/Laboratory/TransmuteHint");
			return;
		}
		Item.CurrencyTypes currencyType;
		// The first two entries are the whole list, since onArtifactCheck keeps at most two.
		long price = GameClient.player.GetOperationPrice(ServiceOperations.TRANSMUTE_ARTIFACT, checkedButtons[0].CurrentItem, checkedButtons[1].CurrentItem, out currencyType);
		TransmuteButton.Text = string.Format(Locale.Instance.Get("UI/Laboratory/Transmute"), price);
	}

	/// <summary>Whether the player can pay for the operation; when not, a message says so, as the shop's does.</summary>
	private bool canAfford(ServiceOperations operation, Item item, Item additionalItem)
	{
		Item.CurrencyTypes currencyType;
		long price = GameClient.player.GetOperationPrice(operation, item, additionalItem, out currencyType);
		if (GameClient.player.PlayerData.CanAffordPrice(currencyType, price))
		{
			return true;
		}
		UI.ShowSimpleMessageBox(Locale.Instance.Get(currencyType == Item.CurrencyTypes.Ingame ? "UI/Shop/NotEnoughMoney" : "UI/Shop/NotEnoughCrystals"));
		return false;
	}

	private void onArtifactActionButtonClick(UIInventoryButton button)
	{
		ArtifactItem artifact = (ArtifactItem)button.CurrentItem;
		// The else branch is the speed-up for a BEING_ACTIVATED artifact, since active ones have
		// no action button.
		if (artifact.State == ArtifactItem.States.INACTIVE)
		{
			if (!canAfford(ServiceOperations.ACTIVATE_ARTIFACT, artifact, null))
			{
				return;
			}
			// The artifact leaves its slot for the warehouse, as transmuted ones do.
			GameClient.player.InventorySlots.RemoveItem(artifact);
			GameClient.player.ActivateArtifact(artifact);
		}
		else
		{
			if (!canAfford(ServiceOperations.SPEEDUP_ARTIFACT_ACTIVATION, artifact, null))
			{
				return;
			}
			GameClient.player.SpeedupArtifactActivation(artifact);
		}
		// Rebuilt after either operation because the artifact may have moved between the inventory
		// and the warehouse.
		refresh();
	}

	/// <summary>Two artifacts at most stay checked: a third unchecks the oldest.</summary>
	private void onArtifactCheck(UICheckButton button)
	{
		UIInventoryButton artifactButton = (UIInventoryButton)button;
		// Removed first so that re-checking a button moves it to the newest place and unchecking
		// drops it. Example: checking A, B, then C leaves B and C, and A is unchecked.
		checkedButtons.Remove(artifactButton);
		if (button.IsChecked)
		{
			checkedButtons.Add(artifactButton);
			if (checkedButtons.size > 2)
			{
				UIInventoryButton oldest = checkedButtons[0];
				checkedButtons.RemoveAt(0);
				// The handler is detached while the oldest is unchecked, so that change is not
				// passed back through onCheckAction into this list, from which it is already
				// removed.
				oldest.onCheckAction = null;
				oldest.IsChecked = false;
				oldest.onCheckAction = onArtifactCheck;
			}
		}
		refreshTransmuteButton();
	}

	private void onTransmuteButtonClick(UICustomButton button)
	{
		// Reached only with two checked buttons, because the button is disabled otherwise.
		ArtifactItem first = (ArtifactItem)checkedButtons[0].CurrentItem;
		ArtifactItem second = (ArtifactItem)checkedButtons[1].CurrentItem;
		if (!canAfford(ServiceOperations.TRANSMUTE_ARTIFACT, first, second))
		{
			return;
		}
		GameClient.player.TransmuteArtifact(first, second);
		refresh();
	}

	private void onExchangeButtonClick(UICustomButton button)
	{
		// UserData was set in Awake to the exchange type, which is how this single handler serves
		// both buttons.
		GameClient.player.ExchangePlasm((Player.PlasmExchangeTypes)button.UserData);
		refresh();
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
