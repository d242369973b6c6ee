using UnityEngine;

/// <summary>
/// The purgatory screen (its own scene, the player's base) where the player spends skill points on
/// the day's offers and on skills before going on; its tiles hand their purchases to it, and its
/// store button opens the base's shop.
/// </summary>
public class UIPurgatory : CachedMonoBehaviour
{
	public static UIPurgatory Instance;

	public UILabel SkillPointsLabel;
	public UICustomButton ContinueButton;
	public UICustomButton StoreButton;
	public UIControlsGroup SkillsGroup;
	public GameObject SkillPrefab;
	public UIControlsGroup ShopItemsGroup;
	public GameObject ShopItemPrefab;

	private readonly BetterList<UIPurgatorySkillItem> skillItemsList = new BetterList<UIPurgatorySkillItem>();
	private readonly BetterList<UIPurgatoryShopItem> shopItemsList = new BetterList<UIPurgatoryShopItem>();

	private void Awake()
	{
		Instance = this;
		ContinueButton.onClickAction = onContinueButtonClick;
		StoreButton.onClickAction = onStoreButtonClick;
		// A tile for each skill still to learn, as the story mode's skills window lists them, and
		// one for each offer of the player's day.
		UIPurgatorySkillItem.AddTilesOfSkillsToLearn(SkillsGroup, SkillPrefab, skillItemsList);
		DayData day = DayBonusesData.S[GameClient.player.PlayerData.Day];
		if (day != null)
		{
			foreach (DayShopData offer in day.ShopOffers)
			{
				UIPurgatoryShopItem shopItem = UI.AddUIObject<UIPurgatoryShopItem>(ShopItemsGroup.CachedGameObject, ShopItemPrefab);
				shopItem.Data = offer;
				shopItemsList.Add(shopItem);
			}
		}
		ShopItemsGroup.Reposition(true);
	}

	private void Start()
	{
		ContinueButton.Text = Locale.Instance.Get("UI/Purgatory/Continue");
		StoreButton.Text = Locale.Instance.Get("UI/Shop/Header");
		refreshSkillPoints();
	}

	/// <summary>Goes on with the game on the map the player left.</summary>
	private void onContinueButtonClick(UICustomButton button)
	{
		GameClient.player.PlayerData.IsInPurgatory = false;
		Application.LoadLevel(GameClient.player.CurrentMap);
	}

	/// <summary>Opens the shop as the HUD's store button does; the base's controller makes it sell for money.</summary>
	private void onStoreButtonClick(UICustomButton button)
	{
		ShopWindow.RequestedFilter = ShopWindow.Filters.WEAPONS;
		UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP);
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
		refreshTiles();
	}

	/// <summary>Learns the skill for its skill points; its tile goes.</summary>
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
			skillItem.Visible = false;
			UIPurgatorySkillItem.AddTilesOfSkillsToLearn(SkillsGroup, SkillPrefab, skillItemsList);
			refreshTiles();
		}
	}

	/// <summary>The tiles show again what the skill points left afford (they weigh it only when assigned).</summary>
	private void refreshTiles()
	{
		UIPurgatorySkillItem.RefreshShown(skillItemsList);
		for (int i = 0; i < shopItemsList.size; i++)
		{
			shopItemsList.buffer[i].Data = shopItemsList.buffer[i].Data;
		}
		refreshSkillPoints();
	}

	private void refreshSkillPoints()
	{
		SkillPointsLabel.text = GlobalPlayerData.S.SkillPoints.ToString();
	}
}
