public class UIGameMenuStatesListConfigurator : UIListItemConfigurator<UIMenuStateButton>
{
	public bool IsAllowed;
	public UIGameMenu.States State;
	public int LinkedID = -1;
	public string Title = string.Empty;

	private enum StateButtonPhases
	{
		DEFAULT = 0,
		FORBIDDEN
	}

	////////////////////////////////////////////////////////////////////////

	public override void UpdateData(UIMenuStateButton control, bool bForced)
	{
		base.UpdateData(control, bForced);

		bool bIsChecked = UIGameMenu.Instance.CurrentState == State &&
						  UIGameMenu.Instance.CurrentStateID == LinkedID;

		if (control.IsChecked != bIsChecked)
		{
			var action = control.onCheckAction;
			control.onCheckAction = null;
#if !UNITY_FLASH
			control.IsDisabled = false;	// It's required to workaround shader's bug
#endif
			control.IsChecked = bIsChecked;
			control.onCheckAction = action;
		}

		if (bIsChecked && UIGameMenu.Instance.CheckedStateButton != control)
		{
			UIGameMenu.Instance.CheckedStateButton = control;
		}

		control.Phase = IsAllowed ? (int)StateButtonPhases.DEFAULT : (int)StateButtonPhases.FORBIDDEN;
		control.Text = Title;
		control.State = State;
		control.LinkedID = LinkedID;
	}
}
