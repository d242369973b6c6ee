/*
 * A purgatory shop tile for one entry priced in skill points. Setting Data resolves the entry to
 * an item: for items directly, for recipes through the recipe's resulting item, with sets using
 * their own icon. It then loads the icon and greys the tile when the player's skill points fall
 * short. Clicking the tile shows set or item information, and the purchase button forwards the
 * tile and its data to UIPurgatory.Instance.
 */
using UnityEngine;

public class UIPurgatoryShopItem : UIControl
{
	public UISprite Background;
	public UITexture DynamicTexture;
	public UILabel AmountLabel;
	public UILabel CostLabel;
	public Transform AnimationStartPoint;
	public UICustomButton PurchaseButton;

	private DayShopData data;
	private Item currentItem;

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
				AmountLabel.Visible		= bVisible;
				CostLabel.Visible		= bVisible;
				PurchaseButton.Visible	= bVisible;
				BoxCollision.enabled	= bVisible;

				onVisibilityChange();
			}
		}
	}

	public DayShopData Data
	{
		get
		{
			return data;
		}

		set
		{
			// The setter has no equality check, so assigning the same data again re-evaluates
			// affordability.
			data					= value;

			switch (data.Type)
			{
				case DayShopData.EntityTypes.ITEM:
					// The item is looked up among shop items first, then among artifacts. It stays
					// null if neither has it.
					currentItem		= ShopsManager.S.GetAnyShopItem(data.EntityID);

					if (currentItem == null)
					{
						currentItem	= ArtifactsDescriptions.S.GetItemByID(data.EntityID);
					}

					break;
				case DayShopData.EntityTypes.RECIPE:
					RecipeData recipe = RecipesManager.S[data.EntityID];

					currentItem			= ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);

					if (currentItem == null)
					{
						currentItem	= ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);
					}

					break;
			}


			string iconName = string.Empty;

			// Sets take their icon from the data. If any other type found no item, or the item has
			// an empty icon name, the texture is unloaded.
			if (data.Type == DayShopData.EntityTypes.SET)
			{
				iconName = data.SetIconName;
			} 
			else if (currentItem != null)
			{
				iconName = currentItem.IconName;
			}

			if (iconName.Length > 0)
			{
				UI.LoadDynamicTexture(DynamicTexture, "/Items/" + iconName);
			}
			else
			{
				UITexturesManager.Unload(DynamicTexture);
			}


			// The amount is shown only above 1, for example "x3". A single piece shows nothing.
			AmountLabel.text		= data.Amount > 1 ? "x" + data.Amount : string.Empty;
			CostLabel.text			= data.CostInSkillPoints.ToString();

			// The entry is affordable when the cost does not exceed the points. For example, a
			// cost of 5 with 5 points can be bought, and the same cost with 4 points cannot.
			bool canBuy				= data.CostInSkillPoints <= GlobalPlayerData.S.SkillPoints;
			int statePhase			= canBuy ? (int)PurchaseStates.DEFAULT : (int)PurchaseStates.NOT_ENOUGH_SKILL_POINTS;

			Background.Phase		= statePhase;
			PurchaseButton.Phase	= statePhase;
			PurchaseButton.IsDisabled = !canBuy;

			DynamicTexture.color	= canBuy ? Color.white : Color.grey;

			Color color				= AmountLabel.color;
			// When the entry is unaffordable, both labels keep their color at half alpha and the
			// icon turns grey.
			color.a					= canBuy ? 1 : 0.5f;
			AmountLabel.color		= color;

			color					= CostLabel.color;
			color.a					= canBuy ? 1 : 0.5f;
			CostLabel.color			= color;
		}
	}


	public override void onClick()
	{
		if (data.Type == DayShopData.EntityTypes.SET)
		{
			SetInfoWindow.Show(data);
		}
		else if (currentItem != null)
		{
			UI.ShowItemInformationWindow(currentItem);
		}
	}


	protected override void Awake()
	{
		base.Awake();

		PurchaseButton.Text		= Locale.Instance.Get("UI/Services/Buy");
		// The lambda reads the data field at click time, so it always sends the latest assigned
		// data.
		PurchaseButton.onClickAction	= (button) =>
		{
			UIPurgatory.Instance.PurchaseItem(this, data);
		};
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		UITexturesManager.Unload(DynamicTexture);
	}
}
