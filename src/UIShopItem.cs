/*
 * Displays one entry of a shop or crafting list. The entry is a regular item with an optional
 * recipe, a blueprint, or an in-app purchase pack, and each is filled in by assigning CurrentItem,
 * CurrentBlueprint or CurrentIAPContainer. Each of these setters clears the state of the other
 * two, so the last one assigned decides what the row shows. Each setter redraws only when its
 * value changes or ForcedUpdate is set. The setters read the public context fields such as Recipe
 * and IAPProductData, so those must be assigned first. The Visible override reapplies visibility
 * from the cached flags, and clicks go to Owner.PurchaseItem or to an info window.
 */
using System;
using UnityEngine;

public class UIShopItem : UIControl
{
	#region Nested types
	/// <summary>
	/// Cast to int and used as Background.Phase; UNAVAILABLE overrides the others whenever the row
	/// can't be used.
	/// </summary>
	public enum BackgroundPhases
	{
		DEFAULT,
		SPECIAL,
		UNAVAILABLE,
		BLUEPRINT
	}
	#endregion
	
	#region Constants
	/// <summary>
	/// Phase 2 is used when the item is owned, when no BaseModeController instance exists, or for a
	/// blueprint that can be assembled. Phase 3 marks an action that can't be done, and phase 4 is
	/// for in-app packs. In every other case the phase is the buy currency cast to int.
	/// </summary>
	private const int BankModeActionButtonPhase = 2;
	private const int ImpossibleCraftActionButtonPhase = 3;
	private const int IAPActionButtonPhase = 4;
	/// <summary>
	/// Collectible icon depths: the larger one is used while the row's item or blueprint is
	/// unavailable.
	/// </summary>
	private const int DefaultCollectibleDepth = 4;
	private const int UnavailableStateCollectibleDepth = 6;
	#endregion	
	
	#region Variables
	public Transform AnimationStartPoint;
	public UIControlsGroup CollectiblesGroup;
	public UICustomProgressBar CraftProgressBar;
	public UISprite Background;
	public UISprite Overlay;
	public UILabel OverlayLabel;
	public UISprite UnavailableStateOverlay;
	public UITexture DynamicTexture;
	public UILabel AmountLabel;
	public UILabel InfoLabel;
	public UILabel TitleLabel;
	public UILabel SubTitleLabel;
	public UILabel RequiredLevelLabel;
	public UILabel WeightLabel;
	public UILabel CraftTimeLabel;
	public UICustomButton ActionButton;
	public UICheckButton FavouritesButton;
	public GameObject CollectiblePrefab;
	
	/// <summary>
	/// Passed through unchanged to Owner.PurchaseItem when the action button is clicked.
	/// </summary>
	[NonSerialized] [HideInInspector]
	public ShopData Shop;
	/// <summary>
	/// Recipe for the current item, or null for a plain shop item. Assign it before CurrentItem,
	/// whose setter reads it and redraws when it differs from the recipe used last time.
	/// </summary>
	[NonSerialized] [HideInInspector]
	public RecipeData Recipe;
	/// <summary>
	/// Store product for an in-app pack. The CurrentIAPContainer setter reads it to decide
	/// ownership and price text, so assign it first.
	/// </summary>
	[NonSerialized] [HideInInspector]
	public Soomla.Store.VirtualGood IAPProductData;
	/// <summary>
	/// When true, the next property assignment redraws even if the value is unchanged; each setter
	/// resets it to false.
	/// </summary>
	[NonSerialized] [HideInInspector]
	public bool ForcedUpdate;
	
	/// <summary>
	/// Receives purchase requests from the action button; it must be set before the button is
	/// clicked.
	/// </summary>
	[HideInInspector]
	public IShopOwner Owner;
	
	private Item currentItem;
	/// <summary>
	/// Recipe in effect at the last CurrentItem redraw, compared against Recipe to detect a recipe
	/// change for the same item.
	/// </summary>
	private RecipeData currentRecipe;
	private BlueprintData currentBlueprint;
	private IAPContainer currentIAPContainer;
	/// <summary>
	/// Entries from the player's crafted-items map for this recipe. Non-null means crafting is
	/// underway, which swaps the action button for the progress bar and time label.
	/// </summary>
	private BetterList<CraftedItemData> craftedItemsList;
	/// <summary>
	/// How many pooled collectibles should show; the Visible setter shows only indexes below this
	/// count.
	/// </summary>
	private int visibleCollectibles;
	/// <summary>
	/// Cached results of the last redraw, reused by the Visible setter and the click handlers.
	/// </summary>
	private bool bItemIsUnavailable;
	private bool bVirtualBook;
	private bool bRecipeIsUnavailable;
	/// <summary>
	/// Pool of three collectible widgets created in Awake; a row never shows more requirement icons
	/// than this.
	/// </summary>
	private BetterList<UICollectible> collectiblesList = new BetterList<UICollectible>();
	#endregion
	
	#region Properties
	public override bool Visible
	{
		get
		{
			return bVisible;
		}
		set
		{
			// Returning early on an unchanged value skips redoing every child toggle. When hiding,
			// each condition is ANDed with false, so all children hide.
			if (bVisible == value)
				return;
				
			bVisible = value;
			
			Background.Visible = bVisible;
			UnavailableStateOverlay.Visible = bVisible && bItemIsUnavailable;
			DynamicTexture.Visible = bVisible;
			
			// The new-item overlay reads live player data rather than a cached flag, so it
			// reflects a recipe marked viewed since the last redraw.
			bool bNewItem = Recipe != null && GameClient.player.PlayerData.IsRecipeNew(Recipe.ID);
			
			Overlay.Visible =  bVisible && bNewItem;
			OverlayLabel.Visible = bVisible && bNewItem;
			AmountLabel.Visible = bVisible;
			InfoLabel.Visible = bVisible && currentIAPContainer == null;
			TitleLabel.Visible = bVisible;
			SubTitleLabel.Visible = bVisible && !bVirtualBook;
			// The required-level label stays hidden in every state.
			RequiredLevelLabel.Visible = false;
			WeightLabel.Visible = bVisible;
			ActionButton.Visible = bVisible && craftedItemsList == null;
			FavouritesButton.Visible = bVisible && !bRecipeIsUnavailable && (Recipe == null || !Recipe.IsBonusRecipe) && currentIAPContainer == null && currentBlueprint == null;
			CraftProgressBar.Visible = bVisible && craftedItemsList != null;
			CraftTimeLabel.Visible = bVisible && craftedItemsList != null;
			
			// The collider follows visibility so a hidden row doesn't receive clicks.
			BoxCollider2D collider = BoxCollision;
			collider.enabled = bVisible;
			
			for (int i=0; i<collectiblesList.size; i++)
				collectiblesList.buffer[i].Visible = bVisible ? i < visibleCollectibles : false;
			
			onVisibilityChange();
		}
	}
	
	public Item CurrentItem
	{
		get
		{
			return currentItem;
		}
		set
		{
			// Redraws when the item or the Recipe field changed since the last draw, or when
			// forced. Clearing the blueprint, pack and crafting state keeps only one content kind
			// active.
			if (currentItem != value || currentRecipe != Recipe || ForcedUpdate)
			{
				currentItem = value;
				currentRecipe = Recipe;
				currentBlueprint = null;
				currentIAPContainer = null;
				craftedItemsList = null;
				ForcedUpdate = false;				
				
				// A null item or an empty icon name unloads the texture instead of loading a path.
				if (currentItem != null && currentItem.IconName.Length > 0)
					UI.LoadDynamicTexture(DynamicTexture, "/Items/" + currentItem.IconName);
				else
					UITexturesManager.Unload(DynamicTexture);
				
				int currentCollectibleIndex = 0;
				visibleCollectibles = 0;
				UILabel actionButtonLabel = ActionButton.GetLabel(0);
				
				if (currentItem != null)
				{
					// The recipe's output amount takes precedence. For example, a recipe making 5
					// shows "x5", while an amount of 1 leaves the label empty.
					int amount = currentRecipe != null ? currentRecipe.Amount : currentItem.Amount;
					AmountLabel.text = amount > 1 ? "x" + amount : string.Empty;
					
					InfoLabel.text = CurrentItem.Information;
					
					bVirtualBook = false;
					
					if (currentItem.Type == Item.Types.BOOK)
					{
						BookItem book = (BookItem)currentItem;
						
						// Virtual books hide the amount, subtitle and weight, and later get a
						// research label on the action button.
						if (book.IsVirtual)
						{
							bVirtualBook = true;
							AmountLabel.text = string.Empty;
						}
					}
					
					SubTitleLabel.Visible = !bVirtualBook;
					
					if (bVirtualBook)
						WeightLabel.text = string.Empty;
					else if (currentItem.Type == Item.Types.VIP)
					{
						var vipItem = GameClient.player.Inventory.GetItemsByID(currentItem.ID);
						// Expiry text comes from the player's own copy of the VIP item when one is
						// in the inventory, otherwise from the shop item itself.
						VIPItem vipItemInInventory = (VIPItem)((vipItem != null && vipItem.Count > 0) ? vipItem[0] : currentItem);
						
						WeightLabel.text = vipItemInInventory.TimeBeforeExpiration;
					}
					else
						WeightLabel.text = currentItem.Type != Item.Types.SPECIAL && currentItem.Weight > 0 ? (currentItem.Weight / 1000f).ToString("0.00") + " " + Locale.Instance.Get("UI/Characteristics/Kg") : string.Empty;
					
					// A recipe-specific title is preferred when the locale has a key for it.
					// Otherwise the item's own title is used, then a title looked up by ID, then
					// an empty string.
					string itemRecipeLocalizationKey = currentRecipe != null ? "Recipes/" + ItemIdentifiers.S.GetValue(CurrentItem.ID) : string.Empty;
					
					if (itemRecipeLocalizationKey.Length > 0 && currentRecipe != null && Locale.Instance.ContainsKey(itemRecipeLocalizationKey))
						TitleLabel.text = Locale.Instance.Get(itemRecipeLocalizationKey);
					else
					{
						if (currentItem.Title.Length > 0)
							TitleLabel.text = currentItem.Title;
						else if (currentItem.ID >= 0)
							TitleLabel.text = Locale.Instance.Get("ID/" + ItemIdentifiers.S.GetValue(currentItem.ID));
						else
							TitleLabel.text = string.Empty;
					}
					
					TitleLabel.color = Color.white;
					
					// Construction recipes and plain shop items clear the subtitle and also the
					// weight set just above.
					if (Recipe != null && Recipe.Type != RecipeData.Types.CONSTRUCTION)
						SubTitleLabel.text = Locale.Instance.Get("UI/Craft/AmountInInventory").Replace("{x}", GameClient.player.Inventory.GetTotalAmount(currentItem.ID).ToString());
					else
					{
						SubTitleLabel.text = string.Empty;
						WeightLabel.text = string.Empty;
					}
					
					// Owned holds only for a VIP item present in the inventory or for an installed
					// detector or collector extension. Such items show a purchased label and a
					// button that can't be clicked.
					bool owned = false;
					
					if (CurrentItem.Type == Item.Types.VIP)
					{
						var items = GameClient.player.Inventory.GetItemsByID(CurrentItem.ID);
						
						if (items != null && items.Count > 0)
							owned = true;
					}
					else if (CurrentItem.Type == Item.Types.SPECIAL)
					{
						SpecialItem specialItem = (SpecialItem)CurrentItem;
						
						if (specialItem.SpecialType == SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION || specialItem.SpecialType == SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION)
							owned = GameClient.player.PlayerData.IsExtensionInstalled(specialItem.ID);
					}
					
					Item.CurrencyTypes currencyType = CurrentItem.CurrencyType;
					// GetOperationPrice may replace currencyType through its out parameter. The
					// unit price is multiplied by the item amount except for special items, so 20
					// per unit with amount 3 gives 60.
					long actionButtonCost = GameClient.player.GetOperationPrice(ServiceOperations.BUY_ITEM, currentItem, out currencyType) * (currentItem.Type != Item.Types.SPECIAL ? CurrentItem.Amount : 1);
					
					ActionButton.IsClickable = !owned;
					ActionButton.Phase = BaseModeController.Instance == null || owned ? BankModeActionButtonPhase : (int)currencyType;
					ActionButton.Text = Locale.Instance.Get(owned ? "UI/Shop/PurchasedItem" : "UI/Shop/PurchaseFor");
					ActionButton.OverlayText = owned ? string.Empty : actionButtonCost.ToString();
					
					// Without a BaseModeController instance the button becomes a craft, build or
					// research action and shows no price.
					if (BaseModeController.Instance == null)
					{
						if (bVirtualBook)
							ActionButton.Text = Locale.Instance.Get("UI/Research");
						else
						{
							if (Recipe != null && Recipe.Type == RecipeData.Types.CONSTRUCTION)
								ActionButton.Text = Locale.Instance.Get("UI/Build");
							else
								ActionButton.Text = Locale.Instance.Get(Recipe.Amount > 1 ? "UI/CraftItem" : "UI/CraftSingleItem").Replace("{x}", Recipe.Amount.ToString());
						}
						
						ActionButton.OverlayText = string.Empty;
						UI.RepositionX(actionButtonLabel, 0f, true);
					}
					
					bool bBonusRecipe = Recipe != null && Recipe.IsBonusRecipe;
					
					Background.Phase = bBonusRecipe ? (int)BackgroundPhases.SPECIAL : (int)BackgroundPhases.DEFAULT;
					
					bool collectiblesInfoInvisible = false;
					
					// A recipe needs its required construction built and the player near it;
					// failing either marks the recipe unavailable. Missing collectibles also set
					// bItemIsUnavailable, and the same call reports whether the requirement icons
					// should be hidden.
					bool hasRequiredConstruction = Recipe == null || GameClient.player.HasPlayerBuiltRequiredConstruction(Recipe, false);
					bool isAtRequiredValkyrie = hasRequiredConstruction && (Recipe == null || GameClient.player.IsPlayerNearRequiredConstruction(Recipe));
					bItemIsUnavailable = (!isAtRequiredValkyrie || !GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(currentItem, Recipe, out collectiblesInfoInvisible));
					bRecipeIsUnavailable = false;
					
					if (Recipe != null)
					{
						if (!hasRequiredConstruction)
							bRecipeIsUnavailable = true;
						else
						{
							if (!isAtRequiredValkyrie)
								bRecipeIsUnavailable = true;
						}
					}
					
					if (bRecipeIsUnavailable)
						ActionButton.Text = Locale.Instance.Get("UI/CraftUnavailable");
					
					if (bBonusRecipe || bRecipeIsUnavailable)
						FavouritesButton.Visible = false;
					else
					{
						FavouritesButton.IsChecked = Recipe != null && GameClient.player.PlayerData.IsRecipeBeingFavourite(Recipe.ID);
						FavouritesButton.Visible = true;
					}
					
					// Recipe rows list ingredients; plain shop items list the collectibles their
					// shop info requires.
					var requiredItems = Recipe != null ? Recipe.RequiredIngredientsMap : currentItem.ShopInfo.RequiredCollectiblesMap;
				
					foreach (var pair in requiredItems)
					{
						UICollectible collectible = collectiblesList.buffer[currentCollectibleIndex];
						
						// Requirement IDs are looked up in the shops first and then in the
						// artifact descriptions. An ID found in neither is skipped without using a
						// pooled slot.
						Item anyShopItem = ShopsManager.S.GetAnyShopItem(pair.Key);
						
						if (anyShopItem == null)
							anyShopItem = ArtifactsDescriptions.S.GetItemByID(pair.Key);
						
						if (anyShopItem != null)
						{
							// The clone carries the inventory count as its Amount, so the shared
							// item definition is not changed.
							anyShopItem = anyShopItem.Clone();
							
							int reqiredAmount = pair.Value;
							int inventoryAmount = 0;
							
							if (!collectiblesInfoInvisible)
							{
								inventoryAmount = GameClient.player.Inventory.GetTotalAmount(pair.Key);
								anyShopItem.Amount = inventoryAmount;
							}
							
							UI.LoadDynamicTexture(collectible.DynamicTexture, "/Items/" + anyShopItem.IconName);
							
							collectible.CurrentItem = anyShopItem;
							
							// The label shows owned over required; 2 owned of 5 needed reads "2/5"
							// in the insufficient colour.
							collectible.Label.text = collectiblesInfoInvisible ? string.Empty : inventoryAmount + "/" + reqiredAmount;
							collectible.Label.color = inventoryAmount < reqiredAmount ? UIColors.Instance.InsufficientCollectiblesColor : Color.white;
							
							collectible.ActualDepth = bItemIsUnavailable ? UnavailableStateCollectibleDepth : DefaultCollectibleDepth;
							
							collectible.Visible = !collectiblesInfoInvisible;
							
							currentCollectibleIndex++;
							
							if (!collectiblesInfoInvisible)
								visibleCollectibles++;
							
							// Stops once every pooled slot is filled, so requirements beyond the
							// pool size aren't shown.
							if (currentCollectibleIndex >= collectiblesList.size)
								break;
						}
					}
					
					if (Recipe != null)
					{
						// Time left is summed over all entries as start time plus one craft time
						// minus now, then clamped at zero. With one entry started at 100, a craft
						// time of 60 and Time.time 130, 30 seconds remain and the bar gets 30/60 =
						// 0.5.
						if (!GameClient.player.CraftedItemsMap.TryGetValue(Recipe.ID, out craftedItemsList))
							craftedItemsList = null;
						else
						{

							float timeLeft = 0;
							float totalCraftTime = Recipe.ActualCraftTime;
							
							for (int i=0; i<craftedItemsList.size; i++)
							{
								CraftedItemData craftedItemData = craftedItemsList.buffer[i];
								
								timeLeft += craftedItemData.CraftStartTime + totalCraftTime - (float)Time.time;
							}
							
							if (timeLeft < 0)
								timeLeft = 0;
							
							CraftTimeLabel.text = Locale.Instance.Get("UI/Craft/TimeLeft") + " " + DayController.RSecondsToString(timeLeft);
							CraftProgressBar.SetProgress(timeLeft / totalCraftTime, 0, 1);
						}
					}
				}
				else
					bItemIsUnavailable = false;
				
				RequiredLevelLabel.Visible = false;
				
				// Construction recipes never show the unavailable overlay, though
				// bRecipeIsUnavailable can still mark their button inactive.
				if (Recipe != null && Recipe.Type == RecipeData.Types.CONSTRUCTION)
					bItemIsUnavailable = false;
				
				ActionButton.Visible = craftedItemsList == null;
				CraftTimeLabel.Visible = craftedItemsList != null;
				CraftProgressBar.Visible = craftedItemsList != null;
				
				bool bNewItem = Recipe != null && GameClient.player.PlayerData.IsRecipeNew(Recipe.ID);

				Overlay.Visible =  bNewItem;
				OverlayLabel.Visible = bNewItem;
				UnavailableStateOverlay.Visible = bItemIsUnavailable;
				
				if (bItemIsUnavailable || bRecipeIsUnavailable)
					Background.Phase = (int)BackgroundPhases.UNAVAILABLE;
				
				// The label turns red and phase 3 is used when the recipe is unavailable or a
				// non-construction recipe lacks collectibles. Plain shop items keep their purchase
				// phase.
				bool inactiveActionButton = bRecipeIsUnavailable || (bItemIsUnavailable && Recipe != null && Recipe.Type != RecipeData.Types.CONSTRUCTION);
				
				actionButtonLabel.color = inactiveActionButton ? Color.red : Color.white;
				// Keeps the earlier not-owned result for items and forces the button unclickable
				// when the recipe is unavailable.
				ActionButton.IsClickable = !bRecipeIsUnavailable && (currentItem == null || ActionButton.IsClickable);
				
				if (inactiveActionButton)
					ActionButton.Phase = ImpossibleCraftActionButtonPhase;
				
				// Hides pooled collectibles left over from an earlier redraw that had more
				// requirements.
				for (int i=currentCollectibleIndex; i<collectiblesList.size; i++)
					collectiblesList.buffer[i].Visible = false;
			}
		}
	}
	
	public BlueprintData CurrentBlueprint
	{
		get
		{
			return currentBlueprint;
		}
		set
		{
			// Redraws when the blueprint changes or when forced. The value is read directly for
			// its title and requirements, so it must not be null.
			if (currentBlueprint != value || ForcedUpdate)
			{
				currentBlueprint = value;
				currentItem = null;
				currentRecipe = null;
				currentIAPContainer = null;
				craftedItemsList = null;
				ForcedUpdate = false;
				
				if (currentBlueprint != null && currentBlueprint.IconName.Length > 0)
					UI.LoadDynamicTexture(DynamicTexture, "/Items/" + currentBlueprint.IconName);
				else
					UITexturesManager.Unload(DynamicTexture);
				
				TitleLabel.text = currentBlueprint.Title;
				TitleLabel.color = Color.white;
				AmountLabel.text = string.Empty;
				WeightLabel.text = string.Empty;
				
				// Whether the blueprint can be assembled decides the background, button phase,
				// clickability, label colour and collectible depth together.
				bool bCanBeAssembled = currentBlueprint.CanBeAssembled();
				
				if (bCanBeAssembled)
					Background.Phase = (int)BackgroundPhases.BLUEPRINT;
				else
					Background.Phase = (int)BackgroundPhases.UNAVAILABLE;
				
				ActionButton.IsClickable = bCanBeAssembled;
				ActionButton.Phase = bCanBeAssembled ? BankModeActionButtonPhase : ImpossibleCraftActionButtonPhase;
				ActionButton.Text = Locale.Instance.Get("UI/BlueprintWindow/Assemble");
				ActionButton.OverlayText = string.Empty;
				
				UILabel actionButtonLabel = ActionButton.GetLabel(0);
				actionButtonLabel.color = bCanBeAssembled ? Color.white : Color.grey;
				UI.RepositionX(actionButtonLabel, 0f, true);
				
				int currentCollectibleIndex = 0;
				visibleCollectibles = 0;
			
				foreach (var pair in currentBlueprint.RequiredComponentsMap)
				{
					UICollectible collectible = collectiblesList.buffer[currentCollectibleIndex];
					
					Item anyShopItem = ShopsManager.S.GetAnyShopItem(pair.Key);
					
					if (anyShopItem == null)
						anyShopItem = ArtifactsDescriptions.S.GetItemByID(pair.Key);
					
					if (anyShopItem != null)
					{
						anyShopItem = anyShopItem.Clone();
						
						int reqiredAmount = pair.Value;
						// Unlike item rows, blueprint requirements always show the inventory
						// count.
						int inventoryAmount = GameClient.player.Inventory.GetTotalAmount(pair.Key);
						
						anyShopItem.Amount = inventoryAmount;
						
						UI.LoadDynamicTexture(collectible.DynamicTexture, "/Items/" + anyShopItem.IconName);
						
						collectible.CurrentItem = anyShopItem;
						collectible.Label.text = inventoryAmount + "/" + reqiredAmount;
						collectible.Label.color = inventoryAmount < reqiredAmount ? UIColors.Instance.InsufficientCollectiblesColor : Color.white;
						collectible.ActualDepth = bCanBeAssembled ? DefaultCollectibleDepth : UnavailableStateCollectibleDepth;
						
						collectible.Visible = true;
						
						currentCollectibleIndex++;
						visibleCollectibles++;
						
						if (currentCollectibleIndex >= collectiblesList.size)
							break;
					}
				}
				
				for (int i=currentCollectibleIndex; i<collectiblesList.size; i++)
					collectiblesList.buffer[i].Visible = false;
				
				FavouritesButton.Visible = false;
				InfoLabel.Visible = false;
				RequiredLevelLabel.Visible = false;
				SubTitleLabel.Visible = false;
				CraftTimeLabel.Visible = false;
				CraftProgressBar.Visible = false;
				Overlay.Visible = false;
				OverlayLabel.Visible = false;
				UnavailableStateOverlay.Visible = !bCanBeAssembled;
				
				// Cached so the Visible setter shows the unavailable overlay only for blueprints
				// that can't be assembled.
				bItemIsUnavailable = !bCanBeAssembled;
			}
		}
	}
	
	public IAPContainer CurrentIAPContainer
	{
		get
		{
			return currentIAPContainer;
		}
		set
		{
			// Redraws when the pack changes or when forced. Packs never show the unavailable
			// state, collectibles or the info label.
			if (currentIAPContainer != value || ForcedUpdate)
			{
				currentIAPContainer = value;
				currentItem = null;
				currentRecipe = null;
				currentBlueprint = null;
				craftedItemsList = null;
				ForcedUpdate = false;
				bItemIsUnavailable = false;
				
				if (currentIAPContainer != null && currentIAPContainer.IconName.Length > 0)
					UI.LoadDynamicTexture(DynamicTexture, "/Items/" + currentIAPContainer.IconName);
				else
					UITexturesManager.Unload(DynamicTexture);
				
				if (currentIAPContainer != null)
				{
					Item shopItem = null;
					
					// Only ITEM packs resolve an item, which is used to suppress the amount for
					// special items.
					if (currentIAPContainer.Type == IAPContainer.EntityTypes.ITEM)
					{
						shopItem = ShopsManager.S.GetAnyShopItem(currentIAPContainer.EntityID);
						
						if (shopItem == null)
							shopItem = ArtifactsDescriptions.S.GetItemByID(currentIAPContainer.EntityID);
					}
					
					bool bSpecialShopItem = shopItem != null && shopItem.Type == Item.Types.SPECIAL;
					
					AmountLabel.text = (!bSpecialShopItem) && currentIAPContainer.Amount > 1 ? "x" + currentIAPContainer.Amount : string.Empty;
					
					bVirtualBook = false;
					
					SubTitleLabel.Visible = !bVirtualBook;
					
					WeightLabel.text = string.Empty;
					int weight = currentIAPContainer.TotalWeight;
					WeightLabel.text = weight > 0 ? (weight / 1000f).ToString("0.00") + " " + Locale.Instance.Get("UI/Characteristics/Kg") : string.Empty;
					TitleLabel.text = currentIAPContainer.Title;
					TitleLabel.color = UIColors.Instance.PremiumItemColor;
					SubTitleLabel.text = string.Empty;
					
					// A real-money pack counts as owned only when the product is a lifetime good
					// with a positive balance. A skill-point pack needs enough skill points,
					// otherwise phase 3 is used.
					bool bNonPremiumItem = currentIAPContainer.CurrencyType == IAPContainer.CurrencyTypes.REAL_MONEY;
					
					bool bOwned = bNonPremiumItem && (IAPProductData is Soomla.Store.LifetimeVG);
					bool bOwned2 = bNonPremiumItem && bOwned && IAPProductData.GetBalance() > 0;
					bool bEnough = bNonPremiumItem || GlobalPlayerData.S.SkillPoints >= currentIAPContainer.CostInSkillPoints;
					
					ActionButton.IsClickable = !bOwned2;
					ActionButton.Phase = bEnough ? IAPActionButtonPhase : ImpossibleCraftActionButtonPhase;
					ActionButton.OverlayText = string.Empty;
					// The price and currency text comes from
					// Useful.GetVirtualGoodPriceAndCurrency, using both the pack and the store
					// product.
					ActionButton.Text = bOwned2 ? Locale.Instance.Get("UI/Shop/PurchasedItem") : Locale.Instance.Get("UI/Shop/PurchaseFor") + " " + Useful.GetVirtualGoodPriceAndCurrency(currentIAPContainer, IAPProductData);
					
					Background.Phase = (int)BackgroundPhases.DEFAULT;
					
					FavouritesButton.Visible = false;
				}
				
				RequiredLevelLabel.Visible = false;
				ActionButton.Visible = true;
				CraftTimeLabel.Visible = false;
				CraftProgressBar.Visible = false;
				Overlay.Visible = false;
				OverlayLabel.Visible = false;
				UnavailableStateOverlay.Visible = false;
				
				UILabel actionButtonLabel = ActionButton.GetLabel(0);
				UI.RepositionX(actionButtonLabel, 0f, true);
				actionButtonLabel.color = Color.white;
				
				visibleCollectibles = 0;
				
				InfoLabel.Visible = false;
				
				for (int i=0; i<collectiblesList.size; i++)
					collectiblesList.buffer[i].Visible = false;
			}
		}
	}
	#endregion
	
	#region Methods
	protected override void Awake()
	{
		base.Awake();
		
		// Each click first clears the new-recipe marker, then sends the whole row context to
		// Owner, including every content field.
		ActionButton.onClickAction = (button) =>
		{
			markRecipeAsViewed();
			
			Owner.PurchaseItem(Shop, CurrentItem, Recipe, currentBlueprint, currentIAPContainer, IAPProductData);
		};
		
		FavouritesButton.onCheckAction = onFavouritesButtonCheck;
		
		// Builds the fixed pool of three collectibles; clicking one also marks the recipe as
		// viewed.
		for (int i=0; i<3; i++)
		{
			UICollectible collectible = UI.AddUIObject<UICollectible>(CollectiblesGroup.CachedGameObject, CollectiblePrefab);
			
			collectible.OnClick = () =>
			{
				markRecipeAsViewed();
			};
			
			collectiblesList.Add(collectible);
		}
		
		// Layout is done once here; later redraws only toggle visibility.
		CollectiblesGroup.Reposition(true);
		
		for (int i=0; i<collectiblesList.size; i++)
			collectiblesList.buffer[i].Visible = false;
	}
	
	private void Start()
	{
		bool bTablet;
		
		// Non-phone resolutions get a larger action button font size of 22.
		if (!Useful.IsPhoneResolution(out bTablet))
		{
			UILabel actionButtonLabel = ActionButton.GetLabel(0);
			actionButtonLabel.fontSize = 22;
		}
		
		OverlayLabel.text = Locale.Instance.Get("UI/Inventory/NewItem");
	}
	
	private void markRecipeAsViewed()
	{
		// Acts only while the recipe is still new, so repeated calls do nothing once it is marked
		// viewed.
		if (Recipe != null && GameClient.player.PlayerData.IsRecipeNew(Recipe.ID))
		{
			Overlay.Visible = false;
			OverlayLabel.Visible = false;
			
			GameClient.player.PlayerData.MarkRecipeAsViewed(Recipe.ID);
		}
	}
	
	public override void onClick()
	{
		markRecipeAsViewed();
		
		// Items open the info window with their recipe context, and blueprints for items open the
		// info of the recipe's resulting item. Item packs show the pack's item and set packs open
		// the set window. Virtual books open nothing.
		if (currentItem != null && !bVirtualBook)
		{
			ItemInfoWindow.CurrentItemRecipe = Recipe;
			ItemInfoWindow.IsRecipeUnavailable = bRecipeIsUnavailable;
			
			UI.ShowItemInformationWindow(currentItem);
		}
		else if (currentBlueprint != null && currentBlueprint.EntityType == EntityTypes.Item)
		{
			// The blueprint's entity ID is used as a recipe key to find the resulting item.
			RecipeData recipe = RecipesManager.S[currentBlueprint.EntityID];
			Item itemForBlueprint = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
			
			ItemInfoWindow.CurrentItemRecipe = null;
			
			UI.ShowItemInformationWindow(itemForBlueprint);
		}
		else if (currentIAPContainer != null && !bVirtualBook)
		{
			switch (currentIAPContainer.Type)
			{
				case IAPContainer.EntityTypes.ITEM:
					Item itemForPack = ShopsManager.S.GetAnyShopItem(currentIAPContainer.EntityID);
				
					if (itemForPack == null)
						itemForPack = ArtifactsDescriptions.S.GetItemByID(currentIAPContainer.EntityID);
					
					if (itemForPack != null)
						UI.ShowItemInformationWindow(itemForPack);
					
					break;
				case IAPContainer.EntityTypes.SET:
					SetInfoWindow.Show(null, currentIAPContainer);
					break;
			}
		}
	}
	
	/// <summary>
	/// Same as the item branch of onClick, without the blueprint and pack cases.
	/// </summary>
	private void onInfoButtonClick(UICustomButton button)
	{
		if (currentItem != null)
		{
			markRecipeAsViewed();
			
			ItemInfoWindow.CurrentItemRecipe = Recipe;
			ItemInfoWindow.IsRecipeUnavailable = bRecipeIsUnavailable;
			
			UI.ShowItemInformationWindow(currentItem);
		}
	}
	
	private void onFavouritesButtonCheck(UICheckButton button)
	{
		if (Recipe != null)
		{
			markRecipeAsViewed();
			
			GameClient.player.PlayerData.ChangeRecipeState(Recipe.ID, button.IsChecked);
			
			// While the favourites filter is active, the list is rebuilt so an unchecked recipe
			// leaves it.
			if (ShopWindow.Instance.Filter == ShopWindow.Filters.FAVOURITES)
				ShopWindow.Instance.RefreshList();
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Releases the dynamic item texture loaded by the setters.
		UITexturesManager.Unload(DynamicTexture);
	}
	#endregion
}
