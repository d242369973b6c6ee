/*
 * A skill tile showing the skill's icon, boost percentage, skill-point cost and rank in Roman
 * numerals. Setting CurrentSkill fills these in and dims the tile when the player cannot afford
 * the skill. Clicking the tile opens a skill info window. The purchase button goes to the
 * purgatory if one exists, and otherwise to an open story mode skills window. The static helpers
 * add tiles for learnable skills and re-run the affordability check on the tiles already shown.
 */
using UnityEngine;

public class UIPurgatorySkillItem : UIControl
{
	public UISprite Background;
	public UITexture DynamicTexture;
	public UILabel BoostLabel;
	public UILabel CostLabel;
	public UILabel RankLabel;
	public Transform AnimationStartPoint;
	public UICustomButton PurchaseButton;

	private Skill skill;

	private enum PurchaseStates
	{
		DEFAULT,
		NOT_ENOUGH_SKILL_POINTS
	}


	public override bool Visible
	{
		get
		{
			return bVisible;
		}

		set
		{
			if (bVisible != value)
			{
				bVisible				= value;
				Background.Visible		= bVisible;
				DynamicTexture.Visible	= bVisible;
				BoostLabel.Visible		= bVisible;
				CostLabel.Visible		= bVisible;
				RankLabel.Visible		= bVisible;
				PurchaseButton.Visible	= bVisible;
				BoxCollision.enabled	= bVisible;

				onVisibilityChange();
			}
		}
	}

	public Skill CurrentSkill
	{
		get
		{
			return skill;
		}

		set
		{
			// The setter has no equality check. RefreshShown relies on this by assigning each
			// tile's own skill back to it.
			skill				= value;

			if (skill.IconName.Length > 0)
			{
				UI.LoadDynamicTexture(DynamicTexture, "/Skills/" + skill.IconName);
			}
			else
			{
				UITexturesManager.Unload(DynamicTexture);
			}

			// A BoostPercent of 15, for example, is displayed as "+15%".
			BoostLabel.text		= "+" + skill.BoostPercent + "%";
			CostLabel.text		= skill.SkillPointsCost.ToString();
			RankLabel.text		= UI.ConvertToRoman(skill.Rank);

			bool canBuy				= skill.SkillPointsCost <= GlobalPlayerData.S.SkillPoints;
			int statePhase			= canBuy ? (int)PurchaseStates.DEFAULT : (int)PurchaseStates.NOT_ENOUGH_SKILL_POINTS;

			Background.Phase		= statePhase;
			PurchaseButton.Phase	= statePhase;
			PurchaseButton.IsDisabled = !canBuy;

			DynamicTexture.color	= canBuy ? Color.white : Color.grey;

			Color color				= CostLabel.color;
			color.a					= canBuy ? 1 : 0.5f;
			CostLabel.color			= color;

			color					= BoostLabel.color;
			color.a					= canBuy ? 1 : 0.5f;
			BoostLabel.color		= color;

			color					= RankLabel.color;
			color.a					= canBuy ? 1 : 0.5f;
			RankLabel.color			= color;

			// The label's effect color is dimmed too, so its outline or shadow fades along with
			// the text.
			color					= BoostLabel.effectColor;
			color.a					= canBuy ? 1 : 0.5f;
			BoostLabel.effectColor	= color;
		}
	}


	public override void onClick()
	{
		// The info window reads this static before it opens.
		SkillInfoWindow.CurrentSkill	= skill;

		UIWindowsManager.OpenWindow<SkillInfoWindow>();
	}


	protected override void Awake()
	{
		base.Awake();

		PurchaseButton.Text		= Locale.Instance.Get("UI/PurchaseSkill");
		PurchaseButton.onClickAction	= (button) =>
		{
			// The purchase goes to the purgatory when one exists, and otherwise to an open
			// StoryModeSkillsWindow. If neither exists, the click does nothing.
			if (UIPurgatory.Instance != null)
			{
				UIPurgatory.Instance.PurchaseSkill(this, skill);
			}
			else 
			{
				StoryModeSkillsWindow window = UIWindowsManager.GetOpenedWindow<StoryModeSkillsWindow>();

				if (window != null)
				{
					window.PurchaseSkill(this, skill);
				}
			}
		};
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		UITexturesManager.Unload(DynamicTexture);
	}

	/// <summary>
	/// Adds to the group a tile for each skill the player can learn now and that has none yet (the
	/// purgatory and the story mode's skills window list them so): a rank shows once the rank
	/// before it is learned.
	/// </summary>
	public static void AddTilesOfSkillsToLearn(UIControlsGroup group, GameObject prefab, BetterList<UIPurgatorySkillItem> tiles)
	{
		foreach (Skill skill in PlayerSkills.S.SkillsList)
		{
			// Skills that are already learned, locked for the player, or already given a tile are
			// skipped, so calling this again adds only the tiles that are missing.
			if (GlobalPlayerData.S.IsSkillLearned(skill.ID) || skill.IsLocked(GameClient.player) || hasTile(tiles, skill))
				continue;
			UIPurgatorySkillItem tile = UI.AddUIObject<UIPurgatorySkillItem>(group.CachedGameObject, prefab);
			tile.CurrentSkill = skill;
			tiles.Add(tile);
		}
		// The group is repositioned once, after all the new tiles have been added.
		group.Reposition(true);
	}

	private static bool hasTile(BetterList<UIPurgatorySkillItem> tiles, Skill skill)
	{
		for (int i = 0; i < tiles.size; i++)
		{
			// Tiles are matched by the Skill reference they hold, checking each entry in turn.
			if (tiles.buffer[i].CurrentSkill == skill)
				return true;
		}
		return false;
	}

	/// <summary>The shown tiles weigh again what the skill points left afford (a tile weighs it only when its skill is set).</summary>
	public static void RefreshShown(BetterList<UIPurgatorySkillItem> tiles)
	{
		for (int i = 0; i < tiles.size; i++)
		{
			if (tiles.buffer[i].Visible)
				tiles.buffer[i].CurrentSkill = tiles.buffer[i].CurrentSkill;
		}
	}
}
