using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tells about an item (CurrentItem, set by the opener): its icon, title, information and
/// characteristics, and what its recipe (CurrentItemRecipe) needs when a recipe is given or
/// ForceRecipe is set: a row for each ingredient and for the construction it is made at. A weapon
/// of the player's own opens its modifiers (WeaponInfoWindow). OnClosed (one-shot) runs once it
/// has closed; the other settings last for one opening.
/// </summary>
public class ItemInfoWindow : UIWindow
{
	public static Item CurrentItem;
	public static RecipeData CurrentItemRecipe;
	public static bool ForceRecipe;
	public static bool IsRecipeUnavailable;
	public static bool PickedArtifactMode;
	public static Action OnClosed;

	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel RequirementsLabel;
	public UILabel NoticeLabel;
	public UITexture DynamicTexture;
	public UIControlsGroup CharacteristicsGroup;
	public GameObject CharacteristicPrefab;
	public UIControlsGroup RequirementsGroup;
	public GameObject RequirementPrefab;
	public UICustomButton CloseButton;
	public UICustomButton ModifiersButton;

	private BetterList<ItemCharacteristic> characteristicsList = new BetterList<ItemCharacteristic>();

	protected override void Awake()
	{
		base.Awake();
		Locale locale = Locale.Instance;
		TitleLabel.text = CurrentItem.Title;
		DescriptionLabel.text = CurrentItem.Information;
		RequirementsLabel.text = ForceRecipe || CurrentItemRecipe != null ? CurrentItem.RequiredCharacteristics : string.Empty;
		NoticeLabel.text = PickedArtifactMode ? locale.Get("UI/ItemInfo/ArtifactEquipped") : IsRecipeUnavailable ? locale.Get("UI/ItemInfo/RecipeUnavailable") : string.Empty;
		UI.LoadDynamicTexture(DynamicTexture, "/Items/" + CurrentItem.IconName);
		CurrentItem.GetCharacteristics(ref characteristicsList);
		for (int i = 0; i < characteristicsList.size; i++)
		{
			UICharacteristic row = UI.AddUIObject<UICharacteristic>(CharacteristicsGroup.CachedGameObject, CharacteristicPrefab);
			row.NameLabel.text = characteristicsList.buffer[i].Title;
			row.ValueLabel.text = characteristicsList.buffer[i].Value;
			row.OldValueLabel.text = characteristicsList.buffer[i].OldValue;
		}
		CharacteristicsGroup.Reposition(true);
		if (CurrentItemRecipe != null)
			addRequirements(CurrentItemRecipe);
		CloseButton.onClickAction = onCloseButtonClick;
		// A weapon of the player's own shows its modifiers in the weapon info window.
		List<Item> owned = GameClient.player.Inventory.GetItemsByID(CurrentItem.ID);
		ModifiersButton.Visible = CurrentItem.Type == Item.Types.WEAPON && owned != null && owned.Contains(CurrentItem);
		ModifiersButton.Text = locale.Get("UI/ItemInfo/Modifiers");
		ModifiersButton.onClickAction = onModifiersButtonClick;
	}

	/// <summary>
	/// A row for each ingredient (owned/needed; one with a recipe of its own offers that recipe), and
	/// one for the construction the recipe is made at while the player is not at it (not built yet:
	/// the shop's construction yard is offered).
	/// </summary>
	private void addRequirements(RecipeData recipe)
	{
		Player player = GameClient.player;
		Locale locale = Locale.Instance;
		foreach (KeyValuePair<int, int> ingredient in recipe.RequiredIngredientsMap)
		{
			Item item = ShopsManager.S.GetAnyShopItem(ingredient.Key) ?? ArtifactsDescriptions.S.GetItemByID(ingredient.Key);
			if (item == null)
				continue;
			RecipeData itemRecipe = RecipesManager.S.FindRecipe(ingredient.Key);
			bool bCraftable = itemRecipe != null && player.CanPlayerAccessRecipe(itemRecipe);
			int amount = player.Inventory.GetTotalAmount(ingredient.Key);
			UIRequiredIngredientInfo row = addRequirement(bCraftable ? UIRequiredIngredientInfo.EntryTypes.RECIPE_INGREDIENT : UIRequiredIngredientInfo.EntryTypes.SIMPLE_INGREDIENT, bCraftable ? itemRecipe.ID : item.ID, item.Title);
			UI.LoadDynamicTexture(row.DynamicTexture, "/Items/" + item.IconName);
			row.PrefixLabel.text = amount + "/" + ingredient.Value;
			row.PrefixLabel.color = amount < ingredient.Value ? UIColors.Instance.InsufficientCollectiblesColor : Color.white;
			row.ActionButton.Text = locale.Get("UI/ItemInfo/Recipe");
			row.ActionButton.Visible = bCraftable;
		}
		if (recipe.Type != RecipeData.Types.DEFAULT && recipe.Type != RecipeData.Types.NONE && recipe.Type != RecipeData.Types.CONSTRUCTION && !player.IsPlayerNearRequiredConstruction(recipe))
		{
			bool bBuilt = player.HasPlayerBuiltRequiredConstruction(recipe, false);
			string construction = locale.Get("UI/Constructions/" + recipe.Type);
			UIRequiredIngredientInfo row = addRequirement(bBuilt ? UIRequiredIngredientInfo.EntryTypes.REQUIRED_CONSTRUCTION_TRIGGER : UIRequiredIngredientInfo.EntryTypes.REQUIRED_CONSTRUCTION, (int)recipe.Type, construction);
			row.AdditionalLabel.text = string.Format(locale.Get("UI/Shop/RequiredConstructionMessage"), construction);
			row.ActionButton.Text = locale.Get("UI/Construction/Build");
			row.ActionButton.Visible = !bBuilt && ShopWindow.Instance != null;
		}
		RequirementsGroup.Reposition(true);
	}

	private UIRequiredIngredientInfo addRequirement(UIRequiredIngredientInfo.EntryTypes entryType, int dataID, string title)
	{
		UIRequiredIngredientInfo row = UI.AddUIObject<UIRequiredIngredientInfo>(RequirementsGroup.CachedGameObject, RequirementPrefab);
		row.EntryType = entryType;
		row.DataID = dataID;
		row.PostfixLabel.text = title;
		row.ActionButton.onClickAction = button => onRequirementActionClick(row);
		return row;
	}

	/// <summary>An ingredient's recipe opens over this window; a construction not built yet switches the shop to its construction yard.</summary>
	private void onRequirementActionClick(UIRequiredIngredientInfo row)
	{
		if (row.EntryType == UIRequiredIngredientInfo.EntryTypes.RECIPE_INGREDIENT)
		{
			RecipeData recipe = RecipesManager.S[row.DataID];
			ForceRecipe = true;
			CurrentItemRecipe = recipe;
			UI.ShowItemInformationWindow(ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID));
		}
		else if (ShopWindow.Instance != null)
		{
			Close(AnimationTypes.FADE_AND_SCALE);
			ShopWindow.Instance.SwitchToMode(ShopWindow.Filters.CONSTRUCTION_YARD);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);
		CurrentItemRecipe = null;
		ForceRecipe = false;
		IsRecipeUnavailable = false;
		PickedArtifactMode = false;
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onModifiersButtonClick(UICustomButton button)
	{
		WeaponInfoWindow.CurrentWeaponItem = (WeaponItem)CurrentItem;
		UIWindowsManager.OpenWindow<WeaponInfoWindow>(AnimationTypes.FADE_AND_SCALE);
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
