using System;

/// <summary>
/// The story intro of the current map, shown before the player's first steps; OnClosed (one-shot,
/// set by the opener) runs once it has closed. Instance is the open intro, if any.
/// </summary>
public class StoryIntroWindow : UIWindow
{
	public static StoryIntroWindow Instance;
	public static Action OnClosed;

	public UILabel TextLabel;
	public UICustomButton ActionButton;

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
		TextLabel.text = Locale.Instance.Get("UI/StoryIntro/" + Useful.GetCurrentMapType()).Replace("\\n", "\n");
		ActionButton.Text = Locale.Instance.Get("UI/StoryIntro/Begin");
		ActionButton.onClickAction = onActionButtonClick;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (Instance == this)
		{
			Instance = null;
		}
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
