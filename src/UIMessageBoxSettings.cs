/// <summary>
/// Carries the options that UIMessageBox.Show keeps statically for the message box to read in
/// Awake, Start and its button handlers.
/// </summary>
public class UIMessageBoxSettings
{
	/// <summary>
	/// Defaults to YES_NO, the first enum member, so a right button shows unless OK is set.
	/// </summary>
	public UIMessageBox.Modes Mode;
	public UIMessageBox.BackgroundTypes BackgroundType;
	public UIMessageBox.ShadowTypes ShadowType;
	public bool AllowClosureViaScreenTap;
	public bool ShowCheckBox;
	public System.Action OnLeftButtonClick;
	public System.Action OnRightButtonClick;
	public string Message = string.Empty;
	public string LeftButtonText = string.Empty;
	public string RightButtonText = string.Empty;
	public string CheckBoxText = string.Empty;
	public float AutoClosurePeriod = -1.0f;
	public bool CloseWindowOnLeftButtonClick = true;
	public bool CloseWindowOnRightButtonClick = true;

	public UIMessageBoxSettings()
	{
	}

	public UIMessageBoxSettings(string message, string leftButtonText, string rightButtonText = "")
	{
		Message = message;
		LeftButtonText = leftButtonText;
		RightButtonText = rightButtonText;
	}
}
