/*
 * Shows an end-of-day summary window with the day number, eight per-day player statistics, a
 * skill-point reward when the day's bonus data has one, and a tip of the day that can be cycled.
 * Awake sizes the full-screen highlight sprite and its collider to the UI root, wires the button
 * handlers and fills the static labels. Start then builds the statistic rows and the reward
 * display. The action and close buttons both close the window, and on close the static OnClosed
 * callback is handed once to the windows manager so it runs when the close animations end.
 */
using System;
using UnityEngine;

public class SurvivalWindow : UIWindow
{
	/// <summary>
	/// Assigned by callers before the window closes; Close consumes it and clears it, so each
	/// assignment fires at most once.
	/// </summary>
	public static Action OnClosed = null;

	public UICustomButton CloseButton;
	public UICustomButton ActionButton;
	public UICustomButton SpendSkillPointsButton;
	public UICustomButton NextTipButton;

	public UISprite Hilight;
	public UILabel HeaderLabel;
	public UILabel FirstHeaderLabel;
	public UILabel SecondHeaderLabel;
	public UILabel StatisticsHeaderLabel;
	public UILabel RewardLabel;
	public UILabel TipHeaderLabel;
	public UILabel TipLabel;

	public UIControlsGroup StatisticsGroup;
	public UITexture RewardDynamicTexture;
	public GameObject StatisticPrefab;

	private BoxCollider2D BoxCollision;
	/// <summary>
	/// Stays -1 until Awake stores the index of the random tip shown; the next-tip button advances
	/// from that value.
	/// </summary>
	private int tipIndex = -1;

	protected override void Awake()
	{
		base.Awake();

		// The highlight spans the whole active UI area, and the collider is then resized to the
		// same width and height.
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		ActionButton.onClickAction = onActionButtonClick;
		CloseButton.onClickAction = onCloseButtonClick;
		SpendSkillPointsButton.onClickAction = onSpendSkillPointsButtonClick;
		NextTipButton.onClickAction = onNextTipButtonClick;

		HeaderLabel.text = Locale.Instance.Get("UI/HUD/TheDay").Replace("{x}", GameClient.player.PlayerData.Day.ToString());
		FirstHeaderLabel.text = Locale.Instance.Get("UI/SurvivalWindow/FirstHeader");
		SecondHeaderLabel.text = Locale.Instance.Get("UI/SurvivalWindow/SecondHeader");
		StatisticsHeaderLabel.text = Locale.Instance.Get("UI/SurvivalWindow/StatisticsHeader");
		TipHeaderLabel.text = Locale.Instance.Get("UI/TipOfTheDay");
		// The out parameter records which tip was picked, so onNextTipButtonClick can continue
		// from it.
		TipLabel.text = UI.GetRandomTipOfTheDay(Useful.GetCurrentMapType(), out tipIndex);
	}

	private void Start()
	{
		ActionButton.Text = Locale.Instance.Get("UI/SurvivalWindow/Rest");
		// The skill-point button is shown only in story mode. Otherwise the action button moves to
		// x = 0 to take the freed space.
		SpendSkillPointsButton.Visible = GlobalPlayerData.S.IsStoryMode();

		if(SpendSkillPointsButton.Visible)
        {
			SpendSkillPointsButton.Text = Locale.Instance.Get("UI/SurvivalWindow/SpendSkillsPoints");
		}
        else
        {
			UI.RepositionX(ActionButton, 0f);
		}

		// Each pass adds one row, and the switch on i picks its counter, so the bound of 8 must
		// match cases 0 to 7.
		for(int i = 0; i < 8; i++)
        {
			var statistic = UI.AddUIObject<UICharacteristic>(StatisticsGroup.CachedGameObject, StatisticPrefab);

			string statisticName = string.Empty;
			string value = string.Empty;

			switch(i)
            {
			    case 0:
					statisticName = "CraftedItems";
					value = GameClient.player.PlayerStatistics.CraftedItemsPerDay.ToString();
					break;
				case 1:
					statisticName = "KilledMobs";
					value = GameClient.player.PlayerStatistics.KilledMobsPerDay.ToString();
					break;
				case 2:
					statisticName = "BuiltConstructions";
					value = GameClient.player.PlayerStatistics.ConstructionsBuiltPerDay.ToString();
					break;
				case 3:
					statisticName = "ChoppedTrees";
					value = GameClient.player.PlayerStatistics.DestroyedInteractiveTreesPerDay.ToString();
					break;
				case 4:
					statisticName = "CollectedSkillPoints";
					value = GameClient.player.PlayerStatistics.CollectedSkillPointsPerDay.ToString();
					break;
				case 5:
					statisticName = "CrushedStones";
					value = GameClient.player.PlayerStatistics.DestroyedInteractiveStonesPerDay.ToString();
					break;
				case 6:
					statisticName = "TravelledDistance";
					// Distance is divided by 1000 and shown with one decimal, so 1500 becomes
					// "1.5".
					value = (GameClient.player.PlayerStatistics.TravelledDistancePerDay / 1000.0f).ToString("0.0");
					break;
				case 7:
					statisticName = "DestroyedBushes";
					value = GameClient.player.PlayerStatistics.DestroyedInteractiveBushesPerDay.ToString();
					break;
			}

			// Localization keys are built from statisticName, for example
			// "UI/SurvivalWindow/Statistics/KilledMobs/Prefix". OldValueLabel carries the matching
			// Postfix text.
			statistic.NameLabel.text = Locale.Instance.Get("UI/SurvivalWindow/Statistics/" + statisticName + "/Prefix");
			statistic.ValueLabel.text = value;
			statistic.OldValueLabel.text = Locale.Instance.Get("UI/SurvivalWindow/Statistics/" + statisticName + "/Postfix");
		}

		// The bonus is looked up by the current day number and may be null.
		var dayBonus = DayBonusesData.S[GameClient.player.PlayerData.Day];

		// The reward shows only when the day grants a positive number of skill points; otherwise
		// the texture and label are hidden.
		if(dayBonus != null && dayBonus.GetSkillPoints() > 0)
        {
			var reward = UI.CreateSpecialItem(SpecialItem.Types.SKILL_POINTS, dayBonus.GetSkillPoints());
			UI.LoadDynamicTexture(RewardDynamicTexture, "/Items/" + reward.IconName);
			RewardLabel.text = "" + reward.Amount;
		}
        else
        {
			RewardDynamicTexture.Visible = false;
			RewardLabel.Visible = false;
		}

		// Called once after all eight rows exist, so they are laid out together.
		StatisticsGroup.Reposition(true);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Releases the texture loaded in Start; this runs even when the reward was hidden and
		// nothing was loaded.
		UITexturesManager.Unload(RewardDynamicTexture);
	}

	/// <summary>
	/// Repeats the Awake sizing so the highlight and collider keep covering the screen after a
	/// resize.
	/// </summary>
	protected override void onScreenResize()
	{
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		base.onScreenResize();
	}

	private void onActionButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onSpendSkillPointsButtonClick(UICustomButton button)
	{
		UIWindowsManager.OpenWindow<StoryModeSkillsWindow>(AnimationTypes.FADE_AND_SCALE);
	}

	private void onNextTipButtonClick(UICustomButton button)
	{
		// The index is incremented and then passed by ref, so GetTipOfTheDay can change it before
		// it is stored for the next click.
		tipIndex++;
		TipLabel.text = UI.GetTipOfTheDay(Useful.GetCurrentMapType(), ref tipIndex);
	}

	/// <summary>
	/// OnClosed moves to UIWindowsManager.OnAnimationsEnd and the static field is cleared before
	/// the base close starts.
	/// </summary>
	public override void Close(AnimationTypes animationType)
	{
		if(OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}

		base.Close(animationType);
	}
}
