using System;

/// <summary>Shows a book (CurrentItem, set by the opener) to read; OnClosed (one-shot) runs once it has closed.</summary>
public class BookWindow : UIWindow
{
	public static Item CurrentItem;
	public static Action OnClosed;

	public UILabel TitleLabel;
	public UILabel TextLabel;
	public UICustomButton CloseButton;

	protected override void Awake()
	{
		base.Awake();
		TitleLabel.text = CurrentItem.Title;
		TextLabel.text = Locale.Instance.Get("Books/" + ItemIdentifiers.S.GetValue(CurrentItem.ID)).Replace("\\n", "\n");
		CloseButton.onClickAction = onCloseButtonClick;
	}

	private void onCloseButtonClick(UICustomButton button)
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
