using System;

/// <summary>Tells of the completion of an adventure; OnClosed (a one-shot callback set by the opener) runs once it has closed.</summary>
public class AdventureCompletionWindow : UIWindow
{
	public static Action OnClosed;

	public UILabel HeaderLabel;
	public UICustomButton ActionButton;

	protected override void Awake()
	{
		base.Awake();
		HeaderLabel.text = Locale.Instance.Get("UI/AdventureCompletion/Header");
		ActionButton.Text = Locale.Instance.Get("UI/Global/Ok");
		ActionButton.onClickAction = onActionButtonClick;
	}

	private void onActionButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	public override void Close(AnimationTypes animationType)
	{
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		base.Close(animationType);
	}
}
