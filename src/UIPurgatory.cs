using UnityEngine;

/// <summary>
/// The purgatory screen (its own scene) where the player spends skill points on the day's offers
/// and on skills before going on; its tiles hand their purchases to it.
/// </summary>
public class UIPurgatory : CachedMonoBehaviour
{
	public static UIPurgatory Instance;

	public UILabel SkillPointsLabel;
	public UICustomButton ContinueButton;

	private void Awake()
	{
		Instance = this;
		ContinueButton.onClickAction = onContinueButtonClick;
	}

	private void Start()
	{
		ContinueButton.Text = Locale.Instance.Get("UI/Purgatory/Continue");
		refreshSkillPoints();
	}

	/// <summary>Goes on with the game on the map the player left.</summary>
	private void onContinueButtonClick(UICustomButton button)
	{
		GameClient.player.PlayerData.IsInPurgatory = false;
		Application.LoadLevel(GameClient.player.CurrentMap);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>Buys a day offer for skill points: its item (or the recipe's resulting item) in its amount.</summary>
	public void PurchaseItem(UIPurgatoryShopItem shopItem, DayShopData data)
	{
		GlobalPlayerData globalPlayerData = GlobalPlayerData.S;
		if (data.CostInSkillPoints > globalPlayerData.SkillPoints)
		{
			UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Purgatory/NotEnoughSkillPoints"));
			return;
		}
		int itemID = data.Type == DayShopData.EntityTypes.RECIPE ? RecipesManager.S[data.EntityID].ResultingItemID : data.EntityID;
		Item item = ShopsManager.S.GetAnyShopItem(itemID) ?? ArtifactsDescriptions.S.GetItemByID(itemID);
		if (data.Type == DayShopData.EntityTypes.SET || item == null)
		{
			Debug.LogError("Day offer " + data.EntityID + " of type " + data.Type + " can not be purchased here!");
			return;
		}
		globalPlayerData.SkillPoints -= data.CostInSkillPoints;
		globalPlayerData.TotalSkillPointsSpent += data.CostInSkillPoints;
		item = item.Clone();
		item.Amount = data.Amount;
		GameClient.player.Inventory.AddItem(item, true);
		globalPlayerData.SaveData();
		shopItem.Data = data;
		refreshSkillPoints();
	}

	/// <summary>Learns the skill for its skill points.</summary>
	public void PurchaseSkill(UIPurgatorySkillItem skillItem, Skill skill)
	{
		if (skill.SkillPointsCost > GlobalPlayerData.S.SkillPoints)
		{
			UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Purgatory/NotEnoughSkillPoints"));
			return;
		}
		if (GameClient.player.LearnSkill(skill))
		{
			GlobalPlayerData.S.SaveData();
			skillItem.CurrentSkill = skill;
			refreshSkillPoints();
		}
	}

	private void refreshSkillPoints()
	{
		SkillPointsLabel.text = GlobalPlayerData.S.SkillPoints.ToString();
	}
}
