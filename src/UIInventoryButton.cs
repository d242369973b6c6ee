/*
 * Shows one inventory cell in one of three modes: a stack of identical items (ItemsStack), a
 * single item (CurrentItem) or a stack of weapon modifiers (ModificatorsStack). Each setter fills
 * the icon, amount, title, weight, action text and new-item overlay from its data. The info button
 * and drag handling then act on whichever mode is set. The action button delegates to
 * ActionButtonClickCallback, and dragging is passed on to the inventory or weapon-info window that
 * is open.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class UIInventoryButton : UICheckButton
{
  public UILabel AmountLabel;
  public UILabel InfoLabel;
  public UILabel TitleLabel;
  public UILabel WeightLabel;
  public UISprite Overlay;
  public UILabel OverlayLabel;
  public UICustomButton ActionButton;
  public UICustomButton InfoButton;
  private BetterList<WeaponModifierItem> modificatorsStack;
  public bool DisableDragAndDrop = false;
  public bool WarehouseMode = false;
  public bool IsWarehouseItem = false;
  public bool ServicesMode = false;
  /// <summary>
  /// Invoked with this button when the action button is clicked; nothing happens if it is unset.
  /// </summary>
  public Action<UIInventoryButton> ActionButtonClickCallback;
  /// <summary>
  /// Remembered so that Visible can restore the action button only for item types that have an
  /// action.
  /// </summary>
  private bool bShowActionButton = true;
  private BetterList<Item> itemsStack;
  private Item currentItem;

  public override bool Visible
  {
    get
    {
      return base.Visible;
    }
    set
    {
      if (base.Visible == value)
        return;
      base.Visible = value;
      this.AmountLabel.Visible = value;
      this.InfoLabel.Visible = value;
      this.TitleLabel.Visible = value;
      this.WeightLabel.Visible = value;
      this.ActionButton.Visible = value && this.bShowActionButton;
      if (this.InfoButton != null)
        this.InfoButton.Visible = value;
      // The new-item overlay is tied to currentItem alone, not to the stack fields.
      bool bIsNew = this.currentItem != null && GameClient.player.PlayerData.IsItemNew(this.currentItem.ID);
      this.Overlay.Visible = value && this.currentItem != null && bIsNew;
      this.OverlayLabel.Visible = value && this.currentItem != null && bIsNew;
      this.onVisibilityChange();
    }
  }

  /// <summary>
  /// Lets a setter re-apply the same reference, for example after the item changed in place; each
  /// setter clears it once used.
  /// </summary>
  public bool ForcedUpdate { get; set; }

  public BetterList<Item> ItemsStack
  {
    get
    {
      return this.itemsStack;
    }
    set
    {
      if (this.itemsStack == value && !this.ForcedUpdate)
        return;
      this.itemsStack = value;
      this.ForcedUpdate = false;
      // The stack must hold at least one item; the first one supplies the icon, title, info, type
      // and action text for the whole cell.
      Item firstItem = this.itemsStack.buffer[0];
      UITexture texture = this.GetTexture(0);
      this.DynamicIcon = firstItem.IconName;
      int totalAmount = 0;
      // A single item keeps its own amount and turns red when broken. A larger stack sums the
      // amounts: two items of 3 and 2 show "x5".
      if (this.itemsStack.size <= 1)
      {
        totalAmount = firstItem.Amount;
        texture.color = firstItem.IsBroken ? Color.red : Color.white;
      }
      else
      {
        for (int index = 0; index < this.itemsStack.size; ++index)
        {
          Item stackItem = this.itemsStack.buffer[index];
          totalAmount += stackItem.Amount;
        }
        texture.color = Color.white;
      }
      this.AmountLabel.text = totalAmount > 1 ? "x" + totalAmount : string.Empty;
      this.InfoLabel.text = firstItem.Information;
      if (firstItem.Type == Item.Types.VIP)
      {
        List<Item> itemsById = GameClient.player.Inventory.GetItemsByID(firstItem.ID);
        // For VIP items the weight label shows time left instead, taken from the first inventory
        // item with the same ID when there is one.
        this.WeightLabel.text = ((VIPItem) (itemsById == null || itemsById.Count <= 0 ? firstItem : itemsById[0])).TimeBeforeExpiration;
      }
      else
        this.WeightLabel.text = firstItem.Type != Item.Types.SPECIAL && firstItem.Weight > 0 ? ((float) firstItem.Weight / 1000f * (float) totalAmount).ToString("0.00") + " " + Locale.Instance.Get("UI/Characteristics/Kg") : string.Empty;
      if (firstItem.Title.Length > 0)
        this.TitleLabel.text = firstItem.Title;
      else if (firstItem.ID >= 0)
        this.TitleLabel.text = Locale.Instance.Get("ID/" + ItemIdentifiers.S.GetValue(firstItem.ID));
      else
        this.TitleLabel.text = string.Empty;
      this.TitleLabel.color = firstItem.IsPremium ? UIColors.Instance.PremiumItemColor : Color.white;
      // Flashlights and OTHER equipment get no action button.
      this.bShowActionButton = firstItem.EquipmentType != Item.EquipmentTypes.FLASHLIGHT && firstItem.EquipmentType != Item.EquipmentTypes.OTHER;
      this.ActionButton.Visible = this.bShowActionButton;
      if (this.ActionButton.Visible)
      {
        int slotIndex = 0;
        bool bIsEquipped = false;
        // The stack counts as equipped if any one of its items is in a slot, so the button offers
        // removal for the whole stack.
        for (int index = 0; index < this.itemsStack.size; ++index)
        {
          Item stackItem = this.itemsStack.buffer[index];
          if (GameClient.player.InventorySlots.IsItemEquipped(stackItem, out slotIndex))
          {
            bIsEquipped = true;
            break;
          }
        }
        if (firstItem.EquipmentType == Item.EquipmentTypes.BELT_ITEM)
          this.ActionButton.Text = Locale.Instance.Get(bIsEquipped ? "UI/Inventory/RemoveItemFromBelt" : "UI/Inventory/AddItemToBelt");
        else if (firstItem.Type == Item.Types.ARTIFACT)
          this.ActionButton.Text = Locale.Instance.Get(bIsEquipped ? "UI/Inventory/RemoveArtifact" : "UI/Inventory/InstallArtifact");
        else
          this.ActionButton.Text = Locale.Instance.Get(bIsEquipped ? "UI/Inventory/RemoveEquipmentFromSlot" : "UI/Inventory/InstallEquipmentIntoSlot");
      }
      bool bIsNew = GameClient.player.PlayerData.IsItemNew(firstItem.ID);
      this.Overlay.Visible = bIsNew;
      this.OverlayLabel.Visible = bIsNew;
    }
  }

  public Item CurrentItem
  {
    get
    {
      return this.currentItem;
    }
    set
    {
      if (this.currentItem == value && !this.ForcedUpdate)
        return;
      this.currentItem = value;
      this.ForcedUpdate = false;
      UITexture texture = this.GetTexture(0);
      this.DynamicIcon = this.currentItem.IconName;
      texture.color = this.CurrentItem.IsBroken ? Color.red : Color.white;
      this.AmountLabel.text = this.currentItem.Amount > 1 ? "x" + this.currentItem.Amount.ToString() : string.Empty;
      this.InfoLabel.text = this.currentItem.Information;
      if (this.currentItem.Type == Item.Types.VIP)
      {
        List<Item> itemsById = GameClient.player.Inventory.GetItemsByID(this.currentItem.ID);
        this.WeightLabel.text = ((VIPItem) (itemsById == null || itemsById.Count <= 0 ? this.currentItem : itemsById[0])).TimeBeforeExpiration;
      }
      else
        this.WeightLabel.text = this.currentItem.Type != Item.Types.SPECIAL && this.currentItem.Weight > 0 ? ((float) this.currentItem.Weight / 1000f).ToString("0.00") + " " + Locale.Instance.Get("UI/Characteristics/Kg") : string.Empty;
      if (this.currentItem.Title.Length > 0)
        this.TitleLabel.text = this.currentItem.Title;
      else if (this.currentItem.ID >= 0)
        this.TitleLabel.text = Locale.Instance.Get("ID/" + ItemIdentifiers.S.GetValue(this.currentItem.ID));
      else
        this.TitleLabel.text = string.Empty;
      this.TitleLabel.color = this.currentItem.IsPremium ? UIColors.Instance.PremiumItemColor : Color.white;
      this.bShowActionButton = this.currentItem.EquipmentType != Item.EquipmentTypes.FLASHLIGHT && this.currentItem.EquipmentType != Item.EquipmentTypes.OTHER;
      this.ActionButton.Visible = this.bShowActionButton;
      if (this.ActionButton.Visible)
      {
        int slotIndex = 0;
        bool bIsEquipped = GameClient.player.InventorySlots.IsItemEquipped(this.currentItem, out slotIndex);
        if (this.currentItem.EquipmentType == Item.EquipmentTypes.BELT_ITEM)
          this.ActionButton.Text = Locale.Instance.Get(bIsEquipped ? "UI/Inventory/RemoveItemFromBelt" : "UI/Inventory/AddItemToBelt");
        else if (this.currentItem.Type == Item.Types.ARTIFACT)
          this.ActionButton.Text = Locale.Instance.Get(bIsEquipped ? "UI/Inventory/RemoveArtifact" : "UI/Inventory/InstallArtifact");
        else
          this.ActionButton.Text = Locale.Instance.Get(bIsEquipped ? "UI/Inventory/RemoveEquipmentFromSlot" : "UI/Inventory/InstallEquipmentIntoSlot");
      }
      bool bIsNew = GameClient.player.PlayerData.IsItemNew(this.currentItem.ID);
      this.Overlay.Visible = bIsNew;
      this.OverlayLabel.Visible = bIsNew;
    }
  }

  public BetterList<WeaponModifierItem> ModificatorsStack
  {
    get
    {
      return this.modificatorsStack;
    }
    set
    {
      if (this.modificatorsStack == value && !this.ForcedUpdate)
        return;
      this.modificatorsStack = value;
      this.ForcedUpdate = false;
      WeaponModifierItem stack = this.modificatorsStack.buffer[0];
      UITexture texture = this.GetTexture(0);
      this.DynamicIcon = stack.IconName;
      int amount = 0;
      if (this.modificatorsStack.size <= 1)
      {
        amount = stack.Amount;
        texture.color = stack.IsBroken ? Color.red : Color.white;
      }
      else
      {
        // For modifiers, a stack of several shows how many entries there are, not the sum of their
        // Amount fields.
        amount = this.modificatorsStack.size;
        texture.color = Color.white;
      }
      this.AmountLabel.text = amount > 1 ? "x" + amount : string.Empty;
      this.InfoLabel.text = stack.Information;
      this.WeightLabel.text = string.Empty;
      if (stack.Title.Length > 0)
        this.TitleLabel.text = stack.Title;
      else if (stack.ID >= 0)
        this.TitleLabel.text = Locale.Instance.Get("ID/" + ItemIdentifiers.S.GetValue(stack.ID));
      else
        this.TitleLabel.text = string.Empty;
      this.TitleLabel.color = stack.IsPremium ? UIColors.Instance.PremiumItemColor : Color.white;
      this.bShowActionButton = true;
      this.ActionButton.Visible = this.bShowActionButton;
      // The button offers removal only when the open weapon already has a modifier of this type
      // with the same ID; any other modifier of that type leads to installation.
      WeaponModifierItem modifier = WeaponInfoWindow.CurrentWeaponItem.GetModifier(this.modificatorsStack[0].ModifierType);
      bool bIsInstalled = modifier != null && modifier.ID == this.modificatorsStack[0].ID;
      this.ActionButton.Text = Locale.Instance.Get(bIsInstalled ? "UI/WeaponInfo/RemoveModifier" : "UI/WeaponInfo/InstallModifier");
      bool bIsNew = GameClient.player.PlayerData.IsItemNew(this.modificatorsStack[0].ID);
      this.Overlay.Visible = bIsNew;
      this.OverlayLabel.Visible = bIsNew;
    }
  }

  protected override void Awake()
  {
    base.Awake();
    this.ActionButton.Text = string.Empty;
    this.ActionButton.onClickAction = new Action<UICustomButton>(this.onActionButtonClick);
    if (this.InfoButton != null)
      this.InfoButton.onClickAction = new Action<UICustomButton>(this.onInfoButtonClick);
    if (this.InfoButton != null)
      this.InfoButton.Text = Locale.Instance.Get("UI/Inventory/Info");
    this.OverlayLabel.text = Locale.Instance.Get("UI/Inventory/NewItem");
    this.DynamicIconSubFolder = "Items";
  }

  /// <summary>
  /// Clearing the references lets a later assignment of the same objects pass the equality guards,
  /// and makes onDrag treat the cell as empty.
  /// </summary>
  public void Reset()
  {
    this.currentItem = (Item) null;
    this.itemsStack = (BetterList<Item>) null;
    this.modificatorsStack = (BetterList<WeaponModifierItem>) null;
  }

  private void onActionButtonClick(UICustomButton button)
  {
    if (this.ActionButtonClickCallback == null)
      return;
    this.ActionButtonClickCallback(this);
  }

  private void onInfoButtonClick(UICustomButton button)
  {
    // In stack mode the first stack item is described in place of currentItem.
    Item currentItem = this.currentItem;
    if (this.itemsStack != null)
      currentItem = this.itemsStack.buffer[0];
    if (currentItem == null)
      return;
    InventoryWindow inventoryWindow = UIWindowsManager.GetOpenedWindow<InventoryWindow>();
    // The laboratory window is looked up only when no inventory window is open, so exactly one of
    // them, or neither, is refreshed afterwards.
    LaboratoryWindow laboratoryWindow = inventoryWindow == null ? UIWindowsManager.GetOpenedWindow<LaboratoryWindow>() : (LaboratoryWindow) null;
    Action onViewed = (Action) (() =>
    {
      GameClient.player.PlayerData.MarkItemAsViewed(currentItem.ID);
      if (inventoryWindow != null)
        inventoryWindow.RefreshItem(currentItem);
      else if (laboratoryWindow != null)
        laboratoryWindow.RefreshItem(currentItem);
    });
    bool isNew = GameClient.player.PlayerData.IsItemNew(currentItem.ID);
    if (currentItem.Type == Item.Types.BOOK)
    {
      BookWindow.CurrentItem = currentItem;
      // The viewed callback is attached only for new items, so closing the window clears the "new"
      // mark and redraws the cell.
      if (isNew)
        BookWindow.OnClosed = onViewed;
      UIWindowsManager.OpenWindow<BookWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE, (AudioClip) null, false);
      return;
    }
    ItemInfoWindow.CurrentItem = currentItem;
    if (isNew)
      ItemInfoWindow.OnClosed = onViewed;
    UIWindowsManager.OpenWindow<ItemInfoWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE, (AudioClip) null, false);
  }

  public override void onDrag(GameObject draggedObject, Vector2 delta)
  {
    // Nothing is dragged when dragging is off or the active stack is missing or empty. Modifier
    // stacks take priority over item stacks.
    if (this.DisableDragAndDrop || this.modificatorsStack == null && (this.ItemsStack == null || this.ItemsStack.size == 0) || this.modificatorsStack != null && this.modificatorsStack.size == 0)
      return;
    if (this.modificatorsStack != null)
      UIWindowsManager.GetOpenedWindow<WeaponInfoWindow>().ProcessDragging(this, (WeaponItem) null, this.modificatorsStack, delta, WeaponInfoWindow.DNDMode.PLACE_ITEM);
    else
      UIWindowsManager.GetOpenedWindow<InventoryWindow>().ProcessDragging(this, this.CurrentItem, this.itemsStack, delta, this.WarehouseMode ? InventoryWindow.DNDMode.SELL_ITEM : InventoryWindow.DNDMode.PLACE_ITEM);
  }
}
