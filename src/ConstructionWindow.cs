using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tells about a construction placeholder (Placeholder and its trigger, set by the opener): what
/// is built there and either the time left or a row for each ingredient still missing.
/// </summary>
public class ConstructionWindow : UIWindow
{
	public static ConstructionPlaceholder Placeholder;
	public static ConstructionPlaceholderTrigger PlaceholderTrigger;

	public UILabel TitleLabel;
	public UILabel StatusLabel;
	public UIControlsGroup IngredientsGroup;
	public GameObject IngredientPrefab;
	public UICustomButton CloseButton;

	protected override void Awake()
	{
		base.Awake();
		Locale locale = Locale.Instance;
		RecipeData recipe = Placeholder.Recipe;
		Item item = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
		TitleLabel.text = item != null ? item.Title : string.Empty;
		if (Placeholder.IsConstructionInProgress())
		{
			StatusLabel.text = locale.Get("UI/Craft/TimeLeft") + " " + DayController.RSecondsToString(Placeholder.TTL);
		}
		else
		{
			foreach (KeyValuePair<int, int> ingredient in recipe.RequiredIngredientsMap)
			{
				int placed = Placeholder.GetTotalAmount(ingredient.Key);
				Item ingredientItem = ShopsManager.S.GetAnyShopItem(ingredient.Key);
				if (placed >= ingredient.Value || ingredientItem == null)
					continue;
				UIIngredientInfo row = UI.AddUIObject<UIIngredientInfo>(IngredientsGroup.CachedGameObject, IngredientPrefab);
				UI.LoadDynamicTexture(row.DynamicTexture, "/Items/" + ingredientItem.IconName);
				row.PrefixLabel.text = placed + "/" + ingredient.Value;
				row.PostfixLabel.text = ingredientItem.Title;
			}
			IngredientsGroup.Reposition(true);
			StatusLabel.text = locale.Get("UI/Construction/RequiredIngredients");
		}
		CloseButton.onClickAction = onCloseButtonClick;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Placeholder = null;
		PlaceholderTrigger = null;
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
