/// <summary>
/// Shows an optional contract (Contract, set by the opener with its Mode): offered to the player
/// (CONFIRMATION: accepting makes it the followed quest) or reported done (COMPLETION).
/// </summary>
public class ContractWindow : UIWindow
{
	public enum Modes
	{
		CONFIRMATION,
		COMPLETION
	}

	public static QuestTaskData Contract;
	public static Modes Mode;

	public UILabel HeaderLabel;
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UICustomButton TaskButton;
	public UICustomButton ActionButton;

	protected override void Awake()
	{
		base.Awake();
		Locale locale = Locale.Instance;
		HeaderLabel.text = locale.Get(Mode == Modes.CONFIRMATION ? "UI/Contract/NewContract" : "UI/Contract/Completed");
		TitleLabel.text = Contract.Title;
		DescriptionLabel.text = Contract.Description;
		UI.ConfigureTaskButton(TaskButton, Contract, false);
		ActionButton.Text = locale.Get(Mode == Modes.CONFIRMATION ? "UI/Contract/Accept" : "UI/Global/Ok");
		ActionButton.onClickAction = onActionButtonClick;
	}

	private void onActionButtonClick(UICustomButton button)
	{
		if (Mode == Modes.CONFIRMATION && HUD.Instance != null)
		{
			QuestTaskData contract = Contract;
			UIWindowsManager.OnAnimationsEnd = () => HUD.Instance.OnTakeOptionalQuest(contract);
		}
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
