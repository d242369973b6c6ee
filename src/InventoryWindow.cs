using UnityEngine;

/// <summary>
/// The player's inventory: a button per stack of items of one kind (and, with a warehouse open,
/// the warehouse's stacks beside them). A button's action equips or unequips its item; dragging a
/// button equips its item, moves it to or from the warehouse, or takes it out of its slot; the
/// equipment slots show what is equipped, and a drag out of a slot takes it off. Its laboratory
/// button opens the laboratory in its place.
/// </summary>
public class InventoryWindow : UIWindow
{
	public enum DNDMode
	{
		PLACE_ITEM,
		SELL_ITEM,
		UNEQUIP_OR_REPLACE_ITEM
	}

	/// <summary>How far (in interface units) a drag goes before it acts.</summary>
	private const float DragThreshold = 40f;

	/// <summary>The warehouse shown beside the inventory, set by the opener for one opening.</summary>
	public static ItemsStorage CurrentWarehouse;

	/// <summary>Whether the checked button holds a stack of several items.</summary>
	public static bool IsStackSelected;

	public UILabel HeaderLabel;
	public UILabel WeightLabel;
	public UIControlsGroup ItemsGroup;
	public UIControlsGroup WarehouseGroup;
	public GameObject ItemButtonPrefab;
	public UICustomButton CloseButton;
	/// <summary>The equipment slots of the layout, each showing the item in its SlotID; a drag out of one takes the item off.</summary>
	public UISlotButton[] SlotButtons = new UISlotButton[0];
	/// <summary>The amount of an item that goes between the inventory and the warehouse, rising and fading.</summary>
	public GameObject AnimatedItemPrefab;
	public UICustomButton LaboratoryButton;

	private readonly BetterList<UIInventoryButton> buttonsList = new BetterList<UIInventoryButton>();
	private UIControl draggedControl;
	private AnimatedInventoryItem animatedItem;
	private Vector2 dragDistance;

	#region Methods
	protected override void Awake()
	{
		base.Awake();
		HeaderLabel.text = Locale.Instance.Get("UI/Inventory/Header");
		CloseButton.onClickAction = onCloseButtonClick;
		LaboratoryButton.Text = Locale.Instance.Get("UI/Laboratory/Header");
		LaboratoryButton.onClickAction = onLaboratoryButtonClick;
		UICamera.RegisterGlobalEventCallback(onGlobalEvent);
		GameClient.player.Inventory.onChange += refresh;
		refresh();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UICamera.RemoveGlobalEventCallback(onGlobalEvent);
		GameClient.player.Inventory.onChange -= refresh;
		CurrentWarehouse = null;
		IsStackSelected = false;
	}

	public override void Close(AnimationTypes animationType)
	{
		if (HUD.Instance != null)
		{
			HUD.Instance.InventoryButton.IsChecked = false;
		}
		base.Close(animationType);
	}

	/// <summary>Redraws the button that shows the item.</summary>
	public void RefreshItem(Item item)
	{
		for (int i = 0; i < buttonsList.size; i++)
		{
			UIInventoryButton button = buttonsList.buffer[i];
			if (button.ItemsStack.Contains(item))
			{
				button.ForcedUpdate = true;
				button.ItemsStack = button.ItemsStack;
			}
		}
	}

	/// <summary>A drag of a button's item: once it goes far enough, it acts as the mode says (once per press).</summary>
	public void ProcessDragging(UIControl source, Item item, BetterList<Item> itemsStack, Vector2 delta, DNDMode mode)
	{
		if (draggedControl != source)
		{
			draggedControl = source;
			dragDistance = Vector2.zero;
		}
		if (dragDistance.magnitude >= DragThreshold)
		{
			return;
		}
		dragDistance += delta;
		if (dragDistance.magnitude < DragThreshold)
		{
			return;
		}
		if (item == null && itemsStack != null && itemsStack.size > 0)
		{
			item = itemsStack.buffer[0];
		}
		if (item == null)
		{
			return;
		}
		Player player = GameClient.player;
		switch (mode)
		{
			case DNDMode.PLACE_ITEM:
				player.AutoEquipItem(item);
				break;
			case DNDMode.SELL_ITEM:
				if (CurrentWarehouse == null)
					break;
				int carried = player.Inventory.GetTotalAmount(item.ID);
				if (((UIInventoryButton)source).IsWarehouseItem)
				{
					player.WithdrawItemFromWarehouse(CurrentWarehouse, item, item.Amount);
				}
				else
				{
					ItemsStorage.AdditionStatus status;
					player.MoveItemToWarehouse(CurrentWarehouse, item, out status, item.Amount);
				}
				playExchangeAnimation(item, player.Inventory.GetTotalAmount(item.ID) - carried);
				break;
			case DNDMode.UNEQUIP_OR_REPLACE_ITEM:
				((UISlotButton)source).CurrentItem = null;
				break;
		}
		refresh();
	}

	/// <summary>Shows how much of the item came into the inventory (or went out of it).</summary>
	private void playExchangeAnimation(Item item, int change)
	{
		if (change == 0)
			return;
		if (animatedItem == null)
			animatedItem = UI.AddUIObject<AnimatedInventoryItem>(CachedGameObject, AnimatedItemPrefab);
		animatedItem.StartAnimation((change > 0 ? "+" : string.Empty) + change, item.Title);
	}

	private void refresh()
	{
		for (int i = 0; i < buttonsList.size; i++)
		{
			buttonsList.buffer[i].Visible = false;
			Destroy(buttonsList.buffer[i].CachedGameObject);
		}
		buttonsList.Clear();
		addStacks(GameClient.player.Inventory, ItemsGroup, false);
		if (CurrentWarehouse != null)
		{
			addStacks(CurrentWarehouse, WarehouseGroup, true);
		}
		for (int i = 0; i < SlotButtons.Length; i++)
		{
			SlotButtons[i].Initialize(GameClient.player.InventorySlots.GetItemForSlot(SlotButtons[i].SlotID));
		}
		WeightLabel.text = (GameClient.player.Inventory.CurrentWeight / 1000f).ToString("0.0") + " / " + GameClient.player.PlayerData.StrengthValue.ToString("0") + " " + Locale.Instance.Get("UI/Characteristics/Kg");
	}

	/// <summary>A button for each kind of item in the storage, holding all the items of that kind.</summary>
	private void addStacks(ItemsStorage storage, UIControlsGroup group, bool bWarehouseItems)
	{
		for (int i = 0; i < storage.ItemsCount; i++)
		{
			Item item = storage[i];
			UIInventoryButton button = null;
			for (int j = 0; j < buttonsList.size && button == null; j++)
			{
				UIInventoryButton other = buttonsList.buffer[j];
				if (other.IsWarehouseItem == bWarehouseItems && other.ItemsStack.buffer[0].ID == item.ID)
					button = other;
			}
			if (button != null)
			{
				button.ItemsStack.Add(item);
				continue;
			}
			button = UI.AddUIObject<UIInventoryButton>(group.CachedGameObject, ItemButtonPrefab);
			button.IsWarehouseItem = bWarehouseItems;
			button.WarehouseMode = CurrentWarehouse != null;
			button.ActionButtonClickCallback = onItemActionButtonClick;
			button.onCheckAction = onItemCheck;
			BetterList<Item> stack = new BetterList<Item>();
			stack.Add(item);
			button.ItemsStack = stack;
			buttonsList.Add(button);
		}
		for (int i = 0; i < buttonsList.size; i++)
		{
			UIInventoryButton button = buttonsList.buffer[i];
			button.ForcedUpdate = true;
			button.ItemsStack = button.ItemsStack;
		}
		group.Reposition(true);
	}

	private void onItemCheck(UICheckButton button)
	{
		IsStackSelected = button.IsChecked && ((UIInventoryButton)button).ItemsStack.size > 1;
	}

	/// <summary>Equips the stack's item, or takes it out of its slot when it is equipped.</summary>
	private void onItemActionButtonClick(UIInventoryButton button)
	{
		Item item = button.ItemsStack.buffer[0];
		int slotID;
		if (GameClient.player.InventorySlots.IsItemEquipped(item, out slotID))
		{
			GameClient.player.InventorySlots.RemoveItem(item);
		}
		else
		{
			GameClient.player.AutoEquipItem(item);
		}
		refresh();
	}

	private void onGlobalEvent(UICamera.UIEventType eventType, GameObject go, object data)
	{
		if (eventType == UICamera.UIEventType.ON_PRESS)
		{
			draggedControl = null;
		}
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.TOP);
	}

	/// <summary>The laboratory takes the inventory's place.</summary>
	private void onLaboratoryButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.TOP);
		UIWindowsManager.OpenWindow<LaboratoryWindow>(AnimationTypes.FADE_AND_SCALE, null, false);
	}
	#endregion
}
