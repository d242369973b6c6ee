using System;
using UnityEngine;

/// <summary>
/// The skills a story mode player can still learn, a tile each, and the skill points left; a
/// tile's purchase learns its skill. OnClosed (one-shot) runs once the window has closed.
/// </summary>
public class StoryModeSkillsWindow : UIWindow
{
	public static Action OnClosed;

	public UILabel HeaderLabel;
	public UILabel SkillPointsLabel;
	public UIControlsGroup SkillsGroup;
	public GameObject SkillPrefab;
	public UICustomButton CloseButton;

	private readonly BetterList<UIPurgatorySkillItem> skillItemsList = new BetterList<UIPurgatorySkillItem>();

	protected override void Awake()
	{
		base.Awake();
		HeaderLabel.text = Locale.Instance.Get("UI/StoryModeSkills/Header");
		CloseButton.onClickAction = onCloseButtonClick;
		UIPurgatorySkillItem.AddTilesOfSkillsToLearn(SkillsGroup, SkillPrefab, skillItemsList);
		refreshSkillPoints();
	}

	/// <summary>Learns the tile's skill for its points; the tiles then show what the points left afford.</summary>
	public void PurchaseSkill(UIPurgatorySkillItem skillItem, Skill skill)
	{
		if (!GameClient.player.LearnSkill(skill))
		{
			return;
		}
		GlobalPlayerData.S.SaveData();
		skillItem.Visible = false;
		UIPurgatorySkillItem.AddTilesOfSkillsToLearn(SkillsGroup, SkillPrefab, skillItemsList);
		UIPurgatorySkillItem.RefreshShown(skillItemsList);
		refreshSkillPoints();
	}

	private void refreshSkillPoints()
	{
		SkillPointsLabel.text = Locale.Instance.Get("UI/StoryModeSkills/SkillPoints") + " " + GlobalPlayerData.S.SkillPoints;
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
