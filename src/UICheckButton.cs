using System;
using UnityEngine;

/// <summary>
/// A button that a click checks or unchecks. Check buttons of one group (Group other than 0, same
/// parent) act as radio buttons: checking one unchecks the others, and a checked one stays checked
/// when clicked. Every change of the checked state calls onCheckAction.
/// </summary>
public class UICheckButton : UICustomButton
{
	public int Group;
	public Action<UICheckButton> onCheckAction;

	private bool bChecked;

	public bool IsChecked
	{
		get
		{
			return bChecked;
		}
		set
		{
			if (bChecked == value)
			{
				return;
			}
			bChecked = value;
			refreshSprites();
			if (bChecked && Group != 0 && CachedTransform.parent != null)
			{
				foreach (UICheckButton other in CachedTransform.parent.GetComponentsInChildren<UICheckButton>())
				{
					if (other != this && other.Group == Group && other.CachedTransform.parent == CachedTransform.parent)
						other.IsChecked = false;
				}
			}
			if (onCheckAction != null)
			{
				onCheckAction(this);
			}
		}
	}

	public override void onClick()
	{
		if (!acceptsInput())
		{
			return;
		}
		if (!bChecked || Group == 0)
		{
			IsChecked = !bChecked;
		}
		base.onClick();
	}

	protected override int getSpriteState()
	{
		return bChecked && !IsDisabled ? CheckedState : base.getSpriteState();
	}
}
