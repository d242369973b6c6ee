using System;

/// <summary>A reward of a completed task in the rewards list: the item's icon and amount; a click on it calls ButtonClickCallback.</summary>
public class RewardsListConfigurator : UIListItemConfigurator<UICustomButton>
{
	public Item CurrentItem;
	public Action<UICustomButton> ButtonClickCallback;

	public override void UpdateData(UICustomButton control, bool bForced)
	{
		base.UpdateData(control, bForced);
		control.DynamicIconSubFolder = "Items";
		control.DynamicIcon = CurrentItem.IconName;
		control.Text = CurrentItem.Amount > 1 ? "x" + CurrentItem.Amount : string.Empty;
		control.UserData = CurrentItem;
		control.onClickAction = ButtonClickCallback;
	}
}
