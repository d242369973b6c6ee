/// <summary>
/// Binds one weapon-modifier stack to an inventory button, checked when its first entry equals the
/// owner window's checked data.
/// </summary>
public class WeaponInfoModifiersListConfigurator : UIListItemConfigurator<UIInventoryButton>
{
	public WeaponInfoWindow Owner;
	public BetterList<WeaponModifierItem> ModificatorsStack = new BetterList<WeaponModifierItem>();

	////////////////////////////////////////////////////////////////////////

	public override void UpdateData(UIInventoryButton control, bool bForced)
	{
		base.UpdateData(control, bForced);

		// Index 0 is read, so the stack must hold an entry.
		var bIsChecked = ModificatorsStack != null && ModificatorsStack[0] == Owner.CheckedButtonData;
		if (control.IsChecked != bIsChecked)
		{
			// The callback is detached while IsChecked changes, so syncing state does not fire it.
			var action = control.onCheckAction;
			control.onCheckAction = null;
			control.IsChecked = bIsChecked;
			control.onCheckAction = action;
		}

		if (bForced)
			control.ForcedUpdate = true;
		control.ActionButtonClickCallback = Owner.OnItemActionButtonClick;
		control.ModificatorsStack = ModificatorsStack;
		control.UserData = ModificatorsStack;
	}
}
