/*
 * Builds its text once in Awake from the static Placeholder, so the opener must set it first;
 * OnDestroy clears both statics.
 */
using System.Collections.Generic;

/// <summary>
/// Tells about a construction placeholder (Placeholder and its trigger, set by the opener): what
/// is built there and either the time left or the ingredients still missing.
/// </summary>
public class ConstructionWindow : UIWindow
{
	public static ConstructionPlaceholder Placeholder;
	public static ConstructionPlaceholderTrigger PlaceholderTrigger;

	public UILabel TitleLabel;
	public UILabel StatusLabel;
	public UICustomButton CloseButton;

	protected override void Awake()
	{
		base.Awake();
		Locale locale = Locale.Instance;
		RecipeData recipe = Placeholder.Recipe;
		Item item = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
		// An unknown result item leaves the title empty.
		TitleLabel.text = item != null ? item.Title : string.Empty;
		if (Placeholder.IsConstructionInProgress())
		{
			// While building is in progress, only the time left is shown.
			StatusLabel.text = locale.Get("UI/Craft/TimeLeft") + " " + DayController.RSecondsToString(Placeholder.TTL);
		}
		else
		{
			string missing = string.Empty;
			foreach (KeyValuePair<int, int> ingredient in recipe.RequiredIngredientsMap)
			{
				// Required minus gathered: an item needing 5 with 3 gathered is listed as x2, and
				// fully supplied ingredients are left out.
				int missingAmount = ingredient.Value - Placeholder.GetTotalAmount(ingredient.Key);
				Item ingredientItem = ShopsManager.S.GetAnyShopItem(ingredient.Key);
				if (missingAmount > 0 && ingredientItem != null)
					missing += "\n" + ingredientItem.Title + " x" + missingAmount;
			}
			StatusLabel.text = locale.Get("UI/Construction/RequiredIngredients") + missing;
		}
		CloseButton.onClickAction = onCloseButtonClick;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Cleared so a closed window keeps no reference to the placeholder.
		Placeholder = null;
		PlaceholderTrigger = null;
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
