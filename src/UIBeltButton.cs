using System;

/// <summary>
/// A belt slot on the HUD: the item in the slot, its amount, a durability bar and a cooldown
/// overlay (sprite 1). Pressing it while disabled (cooling down) calls onDisabledPressAction.
/// </summary>
public class UIBeltButton : UICustomButton
{
	public UICustomProgressBar ProgressBar;
	public Item CurrentItem;
	public Action<UICustomButton, bool> onDisabledPressAction;

	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			base.Visible = value;
			if (!value)
			{
				ProgressBar.Visible = false;
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		DynamicIconSubFolder = "Items";
	}

	public override void onPress(bool bPressed)
	{
		if (IsDisabled && IsClickable && Visible)
		{
			if (onDisabledPressAction != null)
			{
				onDisabledPressAction(this, bPressed);
			}
			return;
		}
		base.onPress(bPressed);
	}
}
