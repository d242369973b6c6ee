/// <summary>A throwable selector button on the HUD: the item's icon and how many the player carries.</summary>
public class UIThrowableButton : UICustomButton
{
	private Item currentItem;

	public Item CurrentItem
	{
		get
		{
			return currentItem;
		}
		set
		{
			currentItem = value;
			Refresh();
		}
	}

	protected override void Awake()
	{
		base.Awake();
		DynamicIconSubFolder = "Items";
	}

	public void Refresh()
	{
		DynamicIcon = currentItem != null ? currentItem.IconName : null;
		Text = currentItem != null ? "x" + GameClient.player.Inventory.GetTotalAmount(currentItem.ID) : string.Empty;
	}
}
