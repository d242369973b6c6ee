/*
 * An equipment or belt slot button that mirrors an item into the player's slot storage and draws
 * its icon, tint, cooldown and stack count. Assigning CurrentItem removes the old item from
 * InventorySlots and inserts the new one at SlotID, while Initialize and Refresh only redraw. A
 * disabled slot ignores item changes and shows a lock icon. Dragging hands the item to the open
 * inventory window.
 */
using UnityEngine;

public class UISlotButton : UICheckButton
{
	#region Variables
	public UISprite CooldownIcon;
	public Item.EquipmentTypes EquipmentType;
	public int SlotID;
	public bool ShowAmount;
	
	private Item currentItem;
	private string emptySlotIconName = string.Empty;
	#endregion
	
	#region Properties
	/// <summary>
	/// The cooldown icon is toggled together with the base control; the getter is inherited.
	/// </summary>
	public override bool Visible
	{
		set
		{
			CooldownIcon.Visible = value;
			
			base.Visible = value;
		}
	}
	
	public Item CurrentItem
	{
		get
		{
			return currentItem;
		}
		set
		{
			// Disabled slots keep their item and drop the change without notice.
			if (IsDisabled)
				return;
			
			if (currentItem != value)
			{
				if (currentItem != null)
					GameClient.player.InventorySlots.RemoveItem(currentItem);
				
				currentItem = value;
				
				// An emptied backpack slot falls back to the player's default backpack when one is
				// in the inventory, so that backpack is inserted instead of leaving the slot
				// empty.
				if (EquipmentType == Item.EquipmentTypes.BACKPACK && currentItem == null)
				{
					var items = GameClient.player.Inventory.GetItemsByID(GameClient.player.PlayerData.DefaultBackpackID);

					if (items != null && items.Count > 0)
						currentItem = items[0];
				}
				
				if (currentItem != null)
					GameClient.player.InventorySlots.InsertItem(currentItem, SlotID, true);
				
				onItemChange();
			}
		}
	}
	
	public string Description
	{
		get
		{
			string description = string.Empty;

			// Types without a case, such as PLASMA_COLLECTOR, return an empty string. Boots use a
			// different label on maps other than the zombie apocalypse.
			switch (EquipmentType)
			{
				case Item.EquipmentTypes.ANOMALY_DETECTOR:
					description = Locale.Instance.Get("UI/Slots/AnomalyDetector");
				break;
				
				case Item.EquipmentTypes.ARTIFACT:
					description = Locale.Instance.Get("UI/Slots/Artifact");
				break;
				
				case Item.EquipmentTypes.BACKPACK:
					description = Locale.Instance.Get("UI/Slots/Backpack");
				break;
				
				case Item.EquipmentTypes.BELT_ITEM:
					description = Locale.Instance.Get("UI/Slots/BeltItem");
				break;
				
				case Item.EquipmentTypes.BOOTS:
					description = Locale.Instance.Get(Useful.GetCurrentMapType() == MapTypes.ZOMBIE_APOCALYPSE ? "UI/Slots/BootsItem" : "UI/Slots/JeansItem");
				break;
				
				case Item.EquipmentTypes.FARMING_TOOLS:
					description = Locale.Instance.Get("UI/Slots/FarmingTools");
				break;
				
				case Item.EquipmentTypes.HEAVY_WEAPON:
					description = Locale.Instance.Get("UI/Slots/HeavyWeapon");
				break;
				
				case Item.EquipmentTypes.HELMET:
					description = Locale.Instance.Get("UI/Slots/Helmet");
				break;
				
				case Item.EquipmentTypes.KNIFE:
					description = Locale.Instance.Get("UI/Slots/Knife");
				break;
				
				case Item.EquipmentTypes.LIGHT_WEAPON:
					description = Locale.Instance.Get("UI/Slots/LightWeapon");
				break;
				
				case Item.EquipmentTypes.OTHER:
					description = Locale.Instance.Get("UI/Slots/Other");
				break;
				
				case Item.EquipmentTypes.VEST:
					description = Locale.Instance.Get("UI/Slots/Vest");
				break;
			}
			
			return description;
		}
	}
	
	public string EmptySlotIconName
	{
		get
		{
			return emptySlotIconName;
		}
		set
		{
			emptySlotIconName = value;
		}
	}
	
	public override bool IsDisabled
	{
		get
		{
			return base.IsDisabled;
		}
		set
		{
			// Acts only on a change: disabling shows the lock icon and enabling restores the
			// empty-slot icon, not the item's. The tint is reset to white either way.
			if (IsDisabled != value)
			{
				base.IsDisabled = value;
				
				DynamicIcon = value ? "icon_lock" : emptySlotIconName;
				UITexture texture = GetTexture(0);
				texture.color = Color.white;
			}
		}
	}
	#endregion
	
	#region Methods
	protected override void Awake()
	{
		base.Awake();
		
		DynamicIconSubFolder = "Items";
	}
	
	/// <summary>
	/// Sets the item and redraws without touching InventorySlots or the backpack fallback.
	/// </summary>
	public void Initialize(Item item)
	{
		if (!IsDisabled)
		{
			currentItem = item;
			onItemChange();
		}
	}
	
	public void Refresh()
	{
		if (!IsDisabled)
			onItemChange();
	}
	
	public override void onDrag(GameObject draggedObject, Vector2 delta)
	{
		// Empty slots, OTHER and PLASMA_COLLECTOR items and the default backpack can't be dragged
		// out.
		if (CurrentItem == null || currentItem.EquipmentType == Item.EquipmentTypes.OTHER || currentItem.EquipmentType == Item.EquipmentTypes.PLASMA_COLLECTOR)
			return;
		
		if (CurrentItem.EquipmentType == Item.EquipmentTypes.BACKPACK)
		{
			BackpackItem backpack = (BackpackItem)CurrentItem;
			
			if (backpack.IsDefault || backpack.ID == GameClient.player.PlayerData.DefaultBackpackID)
				return;
		}
		
		UIWindowsManager.GetOpenedWindow<InventoryWindow>().ProcessDragging(this, CurrentItem, null, delta, InventoryWindow.DNDMode.UNEQUIP_OR_REPLACE_ITEM);
	}
	
	private void onItemChange()
	{
		// Broken items are tinted with the broken colour.
		DynamicIcon = currentItem != null ? currentItem.IconName : emptySlotIconName;
		
		UITexture texture = GetTexture(0);
		texture.color = currentItem != null && currentItem.IsBroken ? UIColors.Instance.BrokenItemColor : Color.white;
		
		// Only remedies query a cooldown, and the fill is remaining time over the remedy's
		// cooldown. An end of 130, now 120 and cooldown 20 give 0.5. A negative end time leaves
		// the fill at 0.
		float cooldown = -1;
		float t = 0;
		
		if (currentItem != null && currentItem.Type == Item.Types.REMEDY)
			cooldown = GameClient.player.PlayerData.GetItemCooldownEndTime(currentItem.ID);
		
		if (cooldown >= 0)
		{
			RemedyItem remedy = (RemedyItem)currentItem;
			
			t = (cooldown - (float)Time.time) / remedy.CooldownTime;
		}
		
		CooldownIcon.fillAmount = t;
		
		// With ShowAmount on, the label shows the total held across the inventory, not the slot's
		// own stack.
		Text = ShowAmount && currentItem != null ? "x" + GameClient.player.Inventory.GetTotalAmount(currentItem.ID) : string.Empty;
	}
	#endregion
}
