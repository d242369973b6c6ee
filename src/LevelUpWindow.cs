/*
 * Builds the level-up window in Awake: it sets the localized header and button texts, then adds
 * one reward button per item in the static ItemRewards, which must be set before Awake runs.
 * Clicking a reward shows that item's information, and OnDestroy clears ItemRewards so a later
 * window starts without stale rewards.
 */
using System.Collections.Generic;

/// <summary>Tells of the player's new level and shows the items it rewards (ItemRewards, set by the opener).</summary>
public class LevelUpWindow : UIWindow
{
	public static List<Item> ItemRewards;

	public UILabel HeaderLabel;
	public UIControlsGroup RewardsGroup;
	public UnityEngine.GameObject RewardPrefab;
	public UICustomButton CloseButton;

	protected override void Awake()
	{
		base.Awake();
		HeaderLabel.text = Locale.Instance.Get("UI/LevelUp/Header");
		CloseButton.Text = Locale.Instance.Get("UI/Global/Ok");
		CloseButton.onClickAction = onCloseButtonClick;
		if (ItemRewards != null)
		{
			foreach (Item item in ItemRewards)
			{
				UICustomButton reward = UI.AddUIObject<UICustomButton>(RewardsGroup.CachedGameObject, RewardPrefab);
				reward.DynamicIconSubFolder = "Items";
				reward.DynamicIcon = item.IconName;
				// An amount of 3 shows "Title x3"; an amount of 1 or less shows only the title.
				reward.Text = item.Amount > 1 ? item.Title + " x" + item.Amount : item.Title;
				// onRewardClick casts UserData back to Item, so it must hold the item.
				reward.UserData = item;
				reward.onClickAction = onRewardClick;
			}
		}
		RewardsGroup.Reposition(true);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		ItemRewards = null;
	}

	private void onRewardClick(UICustomButton button)
	{
		UI.ShowItemInformationWindow((Item)button.UserData);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
