/// <summary>Tells about a skill (CurrentSkill, set by the opener): its name, rank, boost, cost and description.</summary>
public class SkillInfoWindow : UIWindow
{
	/// <summary>
	/// This must be set before the window opens, because Awake reads it at once to fill every
	/// label.
	/// </summary>
	public static Skill CurrentSkill;

	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel CostLabel;
	public UITexture DynamicTexture;
	public UICustomButton CloseButton;

	protected override void Awake()
	{
		base.Awake();
		Locale locale = Locale.Instance;
		string name = CurrentSkill.GetShortName();
		// For a STRENGTH rank 2 skill with a 5 percent boost, this shows the localized
		// Skills/STRENGTH_2 text, then the rank through UI.ConvertToRoman, then (+5%).
		TitleLabel.text = locale.Get("Skills/" + name) + " " + UI.ConvertToRoman(CurrentSkill.Rank) + " (+" + CurrentSkill.BoostPercent + "%)";
		// The localized text stores line breaks as a backslash followed by n, and they are turned
		// into real line breaks here.
		DescriptionLabel.text = locale.Get("Skills/" + name + "/Description").Replace("\\n", "\n");
		CostLabel.text = CurrentSkill.SkillPointsCost.ToString();
		UI.LoadDynamicTexture(DynamicTexture, "/Skills/" + CurrentSkill.IconName);
		CloseButton.onClickAction = onCloseButtonClick;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// This frees the icon texture that Awake loaded.
		UITexturesManager.Unload(DynamicTexture);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
