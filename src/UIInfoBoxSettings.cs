/// <summary>
/// Holds the options that UIInfoBox.Show stores statically and the info box reads in Awake and
/// Start, plus the callbacks its buttons run.
/// </summary>
public class UIInfoBoxSettings
{
	public UIMessageBox.Modes Mode = UIMessageBox.Modes.OK;
	public UIInfoBox.BackgroundTypes BackgroundType;
	public Helper.MessageTypes MessageType;
	public string Message = string.Empty;
	public System.Action OnButtonClick;
	public System.Action OnRightButtonClick;
	public string ButtonText = string.Empty;
	public string RightButtonText = string.Empty;
	public string CustomIconPostfix = string.Empty;
	/// <summary>
	/// A negative period (the default) turns auto-closing off; zero or more schedules closing that
	/// many real-time seconds after Start.
	/// </summary>
	public float AutoClosurePeriod = -1.0f;
	public bool CloseWindowOnActionButtonClick = true;
	public bool CloseWindowOnRightActionButtonClick = true;

	public UIInfoBoxSettings()
	{
	}

	public UIInfoBoxSettings(Helper.MessageTypes messageType, string message, string buttonText, float autoClosurePeriod)
	{
		MessageType		= messageType;
		Message			= message;
		ButtonText		= buttonText;
		AutoClosurePeriod = autoClosurePeriod;
	}
}
