/*
 * Shows the crafting and shop window, where a row of filter buttons chooses which catalogue fills
 * a single scrolling list, and every row gets this window as its Owner. Start picks the opening
 * filter from the static request fields. It then creates the filter buttons, marking workshop
 * filters disabled when the player is not near an active matching construction. Assigning Filter
 * rebuilds the list through fillItemsList, which draws from shop categories, recipes, blueprints,
 * favourites, IAP containers or the recipes that need one ingredient, and it also starts or stops
 * the background billing service. PurchaseItem checks money, level and ingredients, performs the
 * buy or craft, refreshes the rows and plays a purchase animation from the bought row. Messages
 * found during setup or listing wait in fields until Update sees that window animations have
 * finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;

/// <summary>
/// Game window displaying list of shop items.
/// </summary>
public class ShopWindow : UIWindow, IShopOwner
{
	public const bool IsIAPAllowed = true; // Global switch to enable / disable IAP
	public UIListView VerticalItemsListView;
	public UIControlsGroup FilterButtonsGroup;
	public UICustomButton CloseButton;
	public UILabel HeaderLabel;
	public UILabel NoItemsLabel;
	public UIPanel AnimationPanel;
	public GameObject AnimatedShopItemPrefab;
	public GameObject FilterButtonPrefab;
	/// <summary>
	/// Tint applied to a filter's icon texture when registerFilter marks that filter disabled.
	/// </summary>
	public Color DisabledFilterIconColor = Color.white;

	/// <summary>
	/// List categories, stored in the private filter field and in each filter button's
	/// CraftFilterData. NONE is the field's default, so the first assignment of any other value
	/// counts as a change and fills the list, while assigning NONE does nothing.
	/// </summary>
	public enum Filters
	{
		NONE = 0,
		WEAPONS,
		EQUIPMENT,
		ARTIFACTS,
		RESOURCES,
		BANK,
		CONSTRUCTION_YARD,
		CAMPFIRE,
		FIREPLACE,
		STOVE,
		FUMATORY,
		ANVIL,
		POT_STILL,
		WORKBENCH,
		METAL_WORKBENCH,
		FAVOURITES,
		BLUEPRINTS,
		IAP,
		SPECIAL_INGREDIENT
	}

	/// <summary>
	/// Filter button phases, stored as ints in UICheckButton.Phase and cast back in Start and
	/// onFilterButtonCheck.
	/// </summary>
	private enum CraftFilterStates
	{
		NORMAL = 0,
		DISABLED
	}

	/// <summary>
	/// Boxed into each filter button's UserData. RecipeType links a workshop filter to the recipe
	/// type it lists and stays DEFAULT for other filters.
	/// </summary>
	private struct CraftFilterData
	{
		public Filters FilterType;
		public RecipeData.Types RecipeType;

		/// <summary>
		/// Starts RecipeType at DEFAULT; registerFilter overwrites it for workshop filters.
		/// </summary>
		public CraftFilterData( Filters filterType )
		{
			FilterType = filterType;
			RecipeType = RecipeData.Types.DEFAULT;
		}
	}

	public enum DNDMode
	{
		PLACEMENT,
		REMOVAL
	}

	/// <summary>
	/// Row list whose entries are ShopItemsListConfigurator objects. Each entry's UniqueID (a
	/// recipe, blueprint or IAP container) is the key for GetItemByID lookups.
	/// </summary>
	private UIList<UIShopItem, ShopItemsListConfigurator> craftItemsList;
    /// <summary>
    /// Filter buttons in creation order, searched linearly by SwitchToMode, PurchaseItem and Start.
    /// </summary>
    private BetterList<UICheckButton> filtersList = new BetterList<UICheckButton>();
	private BoxCollider2D BoxCollision;
	private AnimatedShopItem animatedShopItem;
	private Filters filter;
	/// <summary>
	/// Set in Start when the requested recipe's workshop filter is disabled, then consumed by
	/// Update once animations finish; DEFAULT means nothing is pending.
	/// </summary>
	private RecipeData.Types unavailableConstructionType;
	private HashSet<RecipeData.Types> recipesLookupTypesSet = new HashSet<RecipeData.Types>();
	private bool bFirstIAPItemsEnumeration; // Used to log errors only once each time the window is opened
	/// <summary>
	/// Raised by fillItemsList, then shown and cleared by Update.
	/// </summary>
	private bool bShowIAPErrorMessage;
	/// <summary>
	/// Set in Start when the player is near a fireplace while no active fireplace or stove has them
	/// inside; it selects a specific message in onFilterButtonCheck.
	/// </summary>
	private bool bPlayerIsNearInactiveFireplace;
	private bool bPlayerIsNearInactiveStove;
	/// <summary>
	/// Set by ForceClosure so that the engine's later OnDestroy callback skips cleanup that has
	/// already run.
	/// </summary>
	private bool bForcedDestruction;
	/// <summary>
	/// Records whether the background billing service was started, so that it is stopped only in
	/// that case.
	/// </summary>
	private bool bStartedIABService;
	/// <summary>
	/// Maps each IAP container to its validated store virtual good and is rebuilt on every IAP
	/// enumeration; real money containers are listed only when found here.
	/// </summary>
	private Dictionary<IAPContainer, VirtualGood> goodsMap = new Dictionary<IAPContainer, VirtualGood>();
	/// <summary>
	/// Scratch buffers reused by fillItemsList to hold lower priority rows until the first group
	/// has been added.
	/// </summary>
	private BetterList<ListData> secondaryItemsList = new BetterList<ListData>();
	private BetterList<ListData> lastItemsList = new BetterList<ListData>();
	private BetterList<BlueprintData> tempBlueprintsList = new BetterList<BlueprintData>();
	private static int animationTickCount = 0; // Used to play extra animations

	/// <summary>
	/// Read by Start to choose the opening filter. RequestedRecipe and SpecialModeIngredient are
	/// cleared in OnDestroy, OnClosed is consumed by Close, and ShowAllRecipes forces the workshop
	/// filters to be enabled.
	/// </summary>
	public static Filters RequestedFilter = Filters.WEAPONS;
	public static ShopWindow Instance;
	public static RecipeData RequestedRecipe;
	public static Item SpecialModeIngredient;
	public static System.Action OnClosed;
	public static bool InstantCraft;
	public static bool NoCraftLimits;
	public static bool ShowAllRecipes;

	/// <summary>
	/// A change updates the header, clears the list and scrolls it back to the top, rebuilds it and
	/// toggles the billing service; assigning the current value has no effect at all.
	/// </summary>
	public Filters Filter
    {
		get { return filter; }
		private set
		{
			if( filter != value )
			{
				filter = value;

				switch( filter )
				{
					case Filters.ANVIL: HeaderLabel.text = Locale.Instance.Get( "UI/ShopFilters/Anvil" ); break;
					case Filters.ARTIFACTS: HeaderLabel.text = Locale.Instance.Get( "UI/ShopFilters/Artifacts" ); break;
					case Filters.BANK: HeaderLabel.text = Locale.Instance.Get( "UI/ShopFilters/Bank" ); break;
					case Filters.BLUEPRINTS: HeaderLabel.text = Locale.Instance.Get( "UI/ShopFilters/Blueprints" ); break;
					case Filters.CAMPFIRE: HeaderLabel.text = Locale.Instance.Get( "UI/ShopFilters/Campfire" ); break;
					case Filters.CONSTRUCTION_YARD: HeaderLabel.text = Locale.Instance.Get( "UI/ShopFilters/ConstructionYard" ); break;
					case Filters.EQUIPMENT: HeaderLabel.text = Locale.Instance.Get( "UI/ShopFilters/Equipment" ); break;
					case Filters.FAVOURITES: HeaderLabel.text = Locale.Instance.Get( "UI/ShopFilters/Favourites" ); break;
					case Filters.FIREPLACE: HeaderLabel.text = Locale.Instance.Get( "UI/ShopFilters/Fireplace" ); break;
					case Filters.FUMATORY: HeaderLabel.text = Locale.Instance.Get( "UI/ShopFilters/Fumatory" ); break;
					// The IAP header embeds the player's skill point total, so PurchaseItem
					// rewrites it after each skill point purchase.
					case Filters.IAP: HeaderLabel.text = string.Format( Locale.Instance.Get( "UI/ShopFilters/IAP" ), GlobalPlayerData.S.SkillPoints.ToString() ); break;
					case Filters.METAL_WORKBENCH: HeaderLabel.text = Locale.Instance.Get( "UI/ShopFilters/MetalWorkbench" ); break;
					case Filters.POT_STILL: HeaderLabel.text = Locale.Instance.Get( "UI/ShopFilters/PotStill" ); break;
					case Filters.RESOURCES: HeaderLabel.text = Locale.Instance.Get( "UI/ShopFilters/Resources" ); break;
					// Reads SpecialModeIngredient, so this filter can only be selected while that
					// field is set.
					case Filters.SPECIAL_INGREDIENT: HeaderLabel.text = string.Format( Locale.Instance.Get( "UI/ShopFilters/IngredientEnumeration" ), SpecialModeIngredient.Title ); break;
					case Filters.STOVE: HeaderLabel.text = Locale.Instance.Get( "UI/ShopFilters/Stove" ); break;
					// When a BaseModeController exists this filter uses the shop wording;
					// otherwise the same filter is labelled as recipes.
					case Filters.WEAPONS: HeaderLabel.text = Locale.Instance.Get( null != BaseModeController.Instance ? "UI/ShopFilters/Weapons" : "UI/ShopFilters/Recipes" ); break;
					case Filters.WORKBENCH: HeaderLabel.text = Locale.Instance.Get( "UI/ShopFilters/Workbench" ); break;
				}

				NoItemsLabel.Visible = false;
				// The scroll reset lives here because RefreshList calls fillItemsList directly and
				// must not lose its place.
				craftItemsList.Clear();
				craftItemsList.ResetScrolling();
				fillItemsList();
				// The billing service runs only while the IAP filter is shown. Leaving that filter
				// stops it, and OnDestroy stops it if the window closes while on it.
				if( filter == Filters.IAP )
				{
					SoomlaStore.StartIabServiceInBg();
					bStartedIABService = true;
				}
				else if( bStartedIABService )
				{
					SoomlaStore.StopIabServiceInBg();
					bStartedIABService = false;
				}

				if( filter == Filters.CONSTRUCTION_YARD )
					UI.ShowTip( GlobalPlayerData.Tips.CONSTRUCTION_TIP ); // Show a special tip here since this mode tends to be unknown
			}
		}
	}
	
	/// <summary>
	/// Checks the matching button instead of assigning Filter; registerFilter wired that button's
	/// check action to onFilterButtonCheck. If no button exists for the mode, nothing happens.
	/// </summary>
	public void SwitchToMode( Filters newMode )
	{
		for( int n = 0; n < filtersList.size; n++ )
		{
			UICheckButton button = filtersList.buffer[ n ];
			if( ( ( CraftFilterData )button.UserData ).FilterType == newMode )
			{
				button.IsChecked = true;
				break;
			}
		}
	}

	// Toggles purchase of the item - calls by the purchase button or external event
	public bool PurchaseItem( ShopData shop, Item item, RecipeData recipe, BlueprintData blueprint = null, IAPContainer container = null, VirtualGood IAPProductData = null )
	{
		// Blueprint rows close the window, and assembly is deferred to OnAnimationsEnd so that it
		// happens after the closing animation.
		if( blueprint != null )
		{
			UIWindowsManager.OnAnimationsEnd = delegate
			{
				GameClient.player.PlayerData.AssembleBlueprint( blueprint.ID );
			};

			Close( UIWindow.AnimationTypes.TOP );
			return true;
		}

		// An IAP purchase is wrapped in an action so that it can run now or later from the premium
		// purchase confirmation tip.
		if( container != null )
		{
			System.Action purchaseAction = null;

			switch( container.CurrencyType )
			{
				case IAPContainer.CurrencyTypes.REAL_MONEY:
					purchaseAction = delegate
					{
						IAPProductData.Buy( string.Empty );
					};
					break;

				case IAPContainer.CurrencyTypes.SKILL_POINTS:
				{
					// The skill point balance is checked before any confirmation; real money
					// containers get no balance check here.
					if( GlobalPlayerData.S.SkillPoints < container.CostInSkillPoints )
					{
						UIMessageBox.Show( new UIMessageBoxSettings()
						{
							Mode = UIMessageBox.Modes.OK,
							Message = Locale.Instance.Get( "UI/Purgatory/NotEnoughSkillPoints" ),
							LeftButtonText = Locale.Instance.Get( "UI/Global/Ok" )
						} );
						return false;
					}

					// Grants and records the container, refreshes the rows and the header total,
					// then animates from the row keyed by the container itself.
					purchaseAction = delegate
					{
						GameClient.player.ProcessIAPItemPurchase( container, true, true, true, false );
						GameClient.player.PlayerData.RegisterIAPContainerPurchasedForSkillPoints( container );
						craftItemsList.UpdateItems( true );
						playPurchaseAnimation( container, null, Item.CurrencyTypes.Ingame, 0, container );
						HeaderLabel.text = string.Format( Locale.Instance.Get( "UI/ShopFilters/IAP" ), GlobalPlayerData.S.SkillPoints.ToString() );
					};
					break;
				}
			}
			// When the confirmation tip is still due, the purchase runs from the tip's action;
			// otherwise it runs at once. In both cases the method returns true, meaning the
			// request was accepted, not that it completed.
			bool bTipShown = GlobalPlayerData.S.ShouldTipBeShown( GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION );
			if( bTipShown )
			{
				UI.ShowTip( GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION, Useful.GetVirtualGoodPriceAndCurrency( container, IAPProductData ), purchaseAction );
			}
			else
			{
				// Continue the function immediately
				purchaseAction();
			}

			return true;
		}

		// Non-construction purchases produce a single item, constructions get a placeholder
		bool bSingleItemPurchase = null == recipe || recipe.Type != RecipeData.Types.CONSTRUCTION;
		// currencyType starts as the item's own currency, but GetOperationPrice can replace it
		// through its out parameter.
		Item.CurrencyTypes currencyType = item.CurrencyType;
		// Recipes are crafted rather than bought, so their price stays 0 and the affordability
		// check below is skipped.
		long price = null == recipe ? GameClient.player.GetOperationPrice( ServiceOperations.BUY_ITEM, item, out currencyType ) : 0;
		// The total cost is the unit price times the unit count: a price of 50 with Amount 3 needs
		// 150, while SPECIAL items always count as one unit.
		int itemsAmount = item.Type == Item.Types.SPECIAL ? 1 : item.Amount;
		bool collectiblesAvailable = false;
		
		// The Go-to-bank button checks the BANK filter button if filtersList holds one, which
		// sends the switch through onFilterButtonCheck.
		if( recipe == null && !GameClient.player.PlayerData.CanAffordPrice( currencyType, price * itemsAmount ) )
		{
			UIMessageBoxSettings mbs = new UIMessageBoxSettings();
			mbs.Mode = UIMessageBox.Modes.YES_NO;
			mbs.Message = Locale.Instance.Get( currencyType == Item.CurrencyTypes.Ingame ? "UI/Shop/NotEnoughMoney" : "UI/Shop/NotEnoughCrystals" );
			mbs.LeftButtonText = Locale.Instance.Get( "UI/Global/Cancel" );
			mbs.RightButtonText = Locale.Instance.Get( "UI/Global/GoToBank" );
			mbs.OnRightButtonClick = delegate
			{
				for( int n = 0; n < filtersList.size; n++ )
				{
                    UICheckButton button = filtersList.buffer[ n ];
					if( ( ( CraftFilterData )button.UserData ).FilterType == Filters.BANK )
					{
						button.IsChecked = true;
						break;
					}
				}
			};
			UIMessageBox.Show( mbs );
			return false;
		}
		
		// The level gate applies to both bought and crafted items that carry ShopInfo; the {x}
		// placeholder in the localised text receives the required level.
		if( item.ShopInfo != null && GameClient.player.PlayerData.Level < item.ShopInfo.RequiredLevel )
		{
			UIMessageBox.Show( new UIMessageBoxSettings()
			{
				Mode = UIMessageBox.Modes.OK,
				Message = Locale.Instance.Get( "UI/Shop/LevelIsTooLow" ).Replace( "{x}", item.ShopInfo.RequiredLevel.ToString() ),
				LeftButtonText = Locale.Instance.Get( "UI/Global/Ok" )
			} );
			return false;
		}
		
		// Construction and ingredient checks apply only to single-item purchases; construction
		// recipes skip this block and go on to placeholder building.
		if( item.ShopInfo != null && bSingleItemPurchase )
		{
			// Without a recipe both construction conditions count as met, so for plain shop items
			// only the collectibles check can fail.
			bool bHasBuiltRequiredConstruction = null == recipe || GameClient.player.HasPlayerBuiltRequiredConstruction( recipe, false );
			bool bPlayerIsInsideRequiredConstruction = bHasBuiltRequiredConstruction && ( null == recipe || GameClient.player.IsPlayerNearRequiredConstruction( recipe ) );
            bool bCollectiblesAvailable = GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase( item, recipe, out collectiblesAvailable );
			if( !bHasBuiltRequiredConstruction || !bPlayerIsInsideRequiredConstruction || !bCollectiblesAvailable )
			{
				// The message lists the recipe's ingredients for crafts and the item's required
				// collectibles for purchases, passing -1 as the resulting item when there is no
				// recipe.
				Dictionary<int, int> requirementsMap = null != recipe ? recipe.RequiredIngredientsMap : item.ShopInfo.RequiredCollectiblesMap;
				UI.ShowNotEnoughIngredientsMessageBox( requirementsMap, null != recipe ? recipe.ResultingItemID : -1, recipe );
				return false;
			}
		}

		// This last guard comes after the player-facing checks and only logs an error, with no
		// message to the player.
		if( null != recipe && !GameClient.player.CanRecipeBeCrafted( recipe ) )
		{
			Debug.LogError( "Internal error - craft is not possible!" );
			return false;
		}

		bool bPurchaseStatus = false;
		if( bSingleItemPurchase )
		{
			// Buys exactly one unit. The status comes back through the ref flag, and when it is
			// false the HUD, if present, shows the used-ingredient messages for the recipe.
			GameClient.player.BuyItem( shop, item, recipe, 1, ref bPurchaseStatus, false );
			if( !bPurchaseStatus )
			{
				if( null != HUD.Instance )
					HUD.Instance.ShowUsedIngredientsMessages( recipe );
			}
		}
		else if( !bSingleItemPurchase && GameClient.player.BuildConstructionPlaceholder( item, recipe, true ) )
		{
		}

		// If recipe is a bonus one, forget it now
		if( recipe != null && recipe.IsBonusRecipe )
			GameClient.player.PlayerData.ForgetRecipe( recipe.ID );

		// Reached after both the single purchase and the placeholder path; the rows are refreshed
		// and the animation starts from the row keyed by the recipe.
		craftItemsList.UpdateItems( true );
		playPurchaseAnimation( recipe, item, currencyType, price );
		if( null != HUD.Instance )
			HUD.Instance.ShowCraftShortcutButton( recipe, item, 0f );

		// Close all shop window after the construction is bought
		if( recipe != null && recipe.Type == RecipeData.Types.CONSTRUCTION )
		{
			// The HUD is told that all windows are closing before CloseAllWindows runs.
			if( null != HUD.Instance )
				HUD.Instance.OnAllWindowsClosure();

			UIWindowsManager.CloseAllWindows( UIWindow.AnimationTypes.TOP, true );
		}
		else if( recipe != null && recipe.IsBlockingCraft )
		{
			if( null != HUD.Instance )
				HUD.Instance.OnAllWindowsClosure();

			// A blocking craft starts only after the closing animations, through OnAnimationsEnd.
			UIWindowsManager.OnAnimationsEnd = delegate
			{
				HUD.Instance.StartCrafting( recipe );
			};
			
			UIWindowsManager.CloseAllWindows( UIWindow.AnimationTypes.TOP, true );
		}

		return true;
	}

	// Play the shop item animation after purchase
	private void playPurchaseAnimation( object listItemID, Item item, Item.CurrencyTypes currencyType, long price, IAPContainer container = null )
	{
		// Finds the bought row by its UniqueID; if that key is not in the list, no animation
		// plays.
		ShopItemsListConfigurator listItem = craftItemsList.GetItemByID( listItemID );
		if( listItem != null )
		{
			// Check if the item is currently visible
			bool bIsVisible = false;
			// The row counts as visible when it is among the first View.Rows entries returned by
			// the list indexer.
			for( int n = 0; n < craftItemsList.View.Rows; n++ )
			{
				if( craftItemsList[n] == listItem )
				{
					bIsVisible = true;
					break;
				}
			}

			// Update the offset of the item in the list
			Vector2 ofs = Vector2.zero;
			// Adds up local x and y from the row's animation start point to this window's
			// transform, giving the start point in window space. The loop ends only if that point
			// is a descendant of this window.
			for( Transform trans = listItem.CachedControl.AnimationStartPoint; trans != CachedTransform; trans = trans.parent )
			{
				ofs.x += trans.localPosition.x;
				ofs.y += trans.localPosition.y;
			}

			// Start the animation now
			float yOffset = bIsVisible ? 0 : craftItemsList.ItemHeight;
			startPurchaseAnimation( ofs, yOffset, item, currencyType, price, container );
		}
	}

	// Use the main DI icon texture as a target when performing the purchase animation
	private void startPurchaseAnimation( Vector2 pos, float yOffset, Item item, Item.CurrencyTypes currencyType, long price, IAPContainer container )
	{
		// The animated item is created on first use and then reused; any running animation is
		// stopped before it is set up again.
		if( null == animatedShopItem )
			animatedShopItem = UI.AddUIObject<AnimatedShopItem>( AnimationPanel.cachedGameObject, AnimatedShopItemPrefab );

		animatedShopItem.StopAnimation();
		// IAP containers supply their own icon name; otherwise the item's is used. An empty name
		// skips the texture load and leaves the previous texture in place.
		string iconName = null != container ? container.IconName : item.IconName;
		if( iconName.Length > 0 )
			UI.LoadDynamicTexture( animatedShopItem.DynamicTexture, "/Items/" + iconName );
		Useful.RepositionXY( animatedShopItem.CachedTransform, pos.x, pos.y, true );
		
		// Half the screen height in logical units, passed to the animation as the view height.
		float viewHeight = Screen.height / 2f / UIRoot.LogicalMultiplier;
		// Skill point containers show their skill point cost; everything else shows the currency
		// and unit price.
		if( null != container )
			animatedShopItem.SetSkillPointsCost( container.CostInSkillPoints );
		else
			animatedShopItem.SetCurrency( currencyType, price );
		
		animatedShopItem.StartAnimation( pos.y, viewHeight, yOffset );
	}

	//! Called when external recipe is crafted
	public void RefreshItem( RecipeData recipe )
	{
		// Refreshes the one row found by recipe. A null recipe, or a recipe not currently listed,
		// is ignored.
		if( null != recipe )
		{
			ShopItemsListConfigurator configurator = craftItemsList.GetItemByID( recipe );
			if( null != configurator )
				craftItemsList.UpdateItem( configurator, true );
		}
	}

	//! Refresh all items in the list
	public void RefreshList()
	{
		// Rebuilds the list for the current filter without assigning Filter, so the header,
		// billing service and scroll reset are left untouched.
		fillItemsList( true );
	}

	protected override void Awake()
	{
		base.Awake();

		// Instance and craftItemsList are set in Awake because the Filter assignment in Start
		// needs the list to exist.
		Instance = this;
		craftItemsList = new UIList<UIShopItem, ShopItemsListConfigurator>( VerticalItemsListView );
		CloseButton.onClickAction = onCloseButtonClick;

		// Change bounding box size
		BoxCollision = GetComponent<BoxCollider2D>();
		// The window's collider covers the full logical screen; onScreenResize repeats this sizing
		// after resolution changes.
		UI.ResizeBoxCollider( BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight );
		bool bExtended;
		if( Useful.IsPhoneResolution( out bExtended ) )
		{
			UI.ChangeBoxColliderCenterY( CloseButton.BoxCollision, -6 );
		}
	}

	private void Start()
	{
		// This header is replaced by the filter's own text from the Filter assignment below,
		// unless the chosen filter is NONE.
		HeaderLabel.text = Locale.Instance.Get( null == BaseModeController.Instance ? "UI/Craft" : "UI/Shop/Header" );
		NoItemsLabel.text = string.Empty;

		// Determine the current shop category
		bool bRecipeFilterSet = false;
		// The opening filter is chosen in priority order: ingredient mode, then the requested
		// recipe's workshop, then RequestedFilter. Filter is set before any button exists, so
		// registerFilter can start the matching button checked.
		if( SpecialModeIngredient != null )
		{
			Filter = Filters.SPECIAL_INGREDIENT;
		}
		else if( RequestedRecipe != null )
		{
			switch( RequestedRecipe.Type )
			{
				// Each workshop recipe opens its workshop filter only if an accessible
				// construction recipe produces that workshop item; otherwise it falls back to
				// WEAPONS. For example, an ANVIL recipe with no accessible anvil construction
				// opens WEAPONS.
				case RecipeData.Types.ANVIL: Filter = isConstructionRecipeLearned( Item.Types.ANVIL ) ? Filters.ANVIL : Filters.WEAPONS; break;
				case RecipeData.Types.CAMPFIRE: Filter = isConstructionRecipeLearned( Item.Types.CAMPFIRE ) ? Filters.CAMPFIRE : Filters.WEAPONS; break;
				case RecipeData.Types.CONSTRUCTION: Filter = isAnyConstructionRecipeLearned() ? Filters.CONSTRUCTION_YARD : Filters.WEAPONS; break;
				case RecipeData.Types.FIREPLACE: Filter = isConstructionRecipeLearned( Item.Types.FIREPLACE ) ? Filters.FIREPLACE : Filters.WEAPONS; break;
				case RecipeData.Types.FUMATORY: Filter = isConstructionRecipeLearned( Item.Types.FUMATORY ) ? Filters.FUMATORY : Filters.WEAPONS; break;
				case RecipeData.Types.METAL_WORKBENCH: Filter = isConstructionRecipeLearned( Item.Types.METAL_WORKBENCH ) ? Filters.METAL_WORKBENCH : Filters.WEAPONS; break;
				case RecipeData.Types.POT_STILL: Filter = isConstructionRecipeLearned( Item.Types.POT_STILL ) ? Filters.POT_STILL : Filters.WEAPONS; break;
				case RecipeData.Types.STOVE: Filter = isConstructionRecipeLearned( Item.Types.STOVE ) ? Filters.STOVE : Filters.WEAPONS; break;
				case RecipeData.Types.WORKBENCH: Filter = isConstructionRecipeLearned( Item.Types.WORKBENCH ) ? Filters.WORKBENCH : Filters.WEAPONS; break;
				default: Filter = Filters.WEAPONS; break;
			}
			// Remembered so that the chosen filter's availability can be checked once all buttons
			// are registered.
			bRecipeFilterSet = true;
		}
		else
		{
			Filter = RequestedFilter;
		}

		// Create buttons for available shops
		if( SpecialModeIngredient != null )
		{
			// Ingredient mode shows this single filter button and no others.
			registerFilter( Filters.SPECIAL_INGREDIENT, false );
		}
		else
		{
			registerFilter( Filters.WEAPONS, true );
			// With a BaseModeController the shop categories are offered; without one the crafting
			// workshops are offered instead.
			if( null != BaseModeController.Instance )
			{
				registerFilter( Filters.EQUIPMENT, false );
				registerFilter( Filters.ARTIFACTS, false );
				registerFilter( Filters.RESOURCES, false );
			}
			else
			{
				if( isAnyConstructionRecipeLearned() )
					registerFilter( Filters.CONSTRUCTION_YARD, true );

				if( isConstructionRecipeLearned( Item.Types.CAMPFIRE ) )
				{
					// The campfire filter is enabled when the player is around camp and inside any
					// active campfire, fireplace or stove, or when ShowAllRecipes is set.
					bool bIsCampfireActive = false;
					foreach( Campfire f in Campfire.AllCampfires )
					{
						if( f.HasPlayerInside && f.IsActive )
						{
							bIsCampfireActive = true;
							break;
						}
					}
					
					foreach( Fireplace f in Fireplace.AllFireplaces )
					{
						if( f.HasPlayerInside && f.IsActive )
						{
							bIsCampfireActive = true;
							break;
						}
					}

					foreach( Stove s in Stove.AllStoves )
					{
						if( s.HasPlayerInside && s.IsActive )
						{
							bIsCampfireActive = true;
							break;
						}
					}

					registerFilter( Filters.CAMPFIRE, ( GameClient.player.PlayerData.IsAroundCamp && bIsCampfireActive ) || ShowAllRecipes );
				}

				// The fireplace filter is offered only on SURVIVAL maps.
				if( Useful.GetCurrentMapType() == MapTypes.SURVIVAL && isConstructionRecipeLearned( Item.Types.FIREPLACE ) )
				{
					bool bIsFireplaceActive = false;
					foreach( Fireplace f in Fireplace.AllFireplaces )
					{
						if( f.HasPlayerInside && f.IsActive )
						{
							bIsFireplaceActive = true;
							break;
						}
					}

					foreach( Stove f in Stove.AllStoves )
					{
						if( f.HasPlayerInside && f.IsActive )
						{
							bIsFireplaceActive = true;
							break;
						}
					}

					if( GameClient.player.PlayerData.IsNearFireplace && !bIsFireplaceActive )
						bPlayerIsNearInactiveFireplace = true;
					
					// Evaluated as ((near fireplace or near stove) and active fireplace or stove)
					// or ShowAllRecipes.
					registerFilter( Filters.FIREPLACE, ( GameClient.player.PlayerData.IsNearFireplace || GameClient.player.PlayerData.IsNearStove ) && bIsFireplaceActive || ShowAllRecipes );
				}

				if( Useful.GetCurrentMapType() == MapTypes.SURVIVAL && isConstructionRecipeLearned( Item.Types.FUMATORY ) )
				{
					registerFilter( Filters.FUMATORY, GameClient.player.PlayerData.IsNearFumatory || ShowAllRecipes );
				}		

				if( isConstructionRecipeLearned( Item.Types.ANVIL ) )
				{
					registerFilter( Filters.ANVIL, GameClient.player.PlayerData.IsNearAnvil || ShowAllRecipes );
				}

				if( isConstructionRecipeLearned( Item.Types.POT_STILL ) )
				{
					registerFilter( Filters.POT_STILL, GameClient.player.PlayerData.IsNearPotStill || ShowAllRecipes );
				}

				if( isConstructionRecipeLearned( Item.Types.WORKBENCH ) )
				{
					// The workbench filter is also enabled when the player is beside a metal
					// workbench.
					registerFilter( Filters.WORKBENCH, GameClient.player.PlayerData.IsNearWorkbench || GameClient.player.PlayerData.IsNearMetalWorkbench || ShowAllRecipes );
				}

				if( Useful.GetCurrentMapType() == MapTypes.SECONDARY )
				{
					// Registered only on SECONDARY maps, with no check for a learned recipe.
					registerFilter( Filters.METAL_WORKBENCH, GameClient.player.PlayerData.IsNearMetalWorkbench || ShowAllRecipes );
				}

				// Favourites, blueprints and IAP are always passed false, and registerFilter never
				// disables these kinds.
				registerFilter( Filters.FAVOURITES, false );

				if( GlobalPlayerData.S.IsSecondMapMode() )
					registerFilter( Filters.BLUEPRINTS, false );

				// IAP is hidden in story mode until the tutorial is over.
				if( false == GlobalPlayerData.S.IsStoryMode() || GameClient.player.PlayerData.IsTutorialOver )
					registerFilter( Filters.IAP, false );

				// If the requested recipe's filter has a button in the DISABLED phase, its recipe
				// type is stored so that Update can name the needed construction after the opening
				// animation.
				if( bRecipeFilterSet )
				{
					// Check if the requested construction filter is unavailable
					int targetPhase = ( int )CraftFilterStates.DISABLED;
					for( int n = 0; n < filtersList.size; n++ )
					{
                        UICheckButton button = filtersList[ n ];
						CraftFilterData data = ( CraftFilterData )button.UserData;
						if( data.FilterType == Filter && button.Phase == targetPhase )
						{
							unavailableConstructionType = data.RecipeType;
							break;
						}
					}
				}
			}
		}
		// Lays out the buttons once all of them have been added.
		FilterButtonsGroup.Reposition( true );
	}
	
	protected override void OnDestroy()
	{
		// After ForceClosure the cleanup has already run, so the engine's own call returns here
		// before base.OnDestroy runs a second time.
		if( bForcedDestruction )
			return;

		base.OnDestroy();

		// Clears the request statics so the next window starts without them, and resets the static
		// animation counter.
		RequestedRecipe = null;
		SpecialModeIngredient = null;
		Instance = null;
		if( bStartedIABService )
			SoomlaStore.StopIabServiceInBg();

		animationTickCount = 0;
	}

	protected override void Update()
	{
		base.Update();

		// Show pending messages once the window animations are over
		if( !UIWindowsManager.IsAnimating )
		{
			if( unavailableConstructionType != RecipeData.Types.DEFAULT )
			{
				// Show the message here
				UI.ShowRequiredConstructionMessageBox( unavailableConstructionType );
				unavailableConstructionType = RecipeData.Types.DEFAULT;
			}
			else if( bShowIAPErrorMessage )
			{
				// Show a message indicating that the IAP subsystem is busy
				UI.ShowSimpleMessageBox( Locale.Instance.Get( "UI/IAP/FailureMessage" ), UIMessageBox.BackgroundTypes.SUICIDE );
				bShowIAPErrorMessage = false;
			}
		}
	}

	protected override void tickAnimation()
	{
		base.tickAnimation();
		// animationTickCount is static and reset only in OnDestroy, so these steps run once per
		// window lifetime. The first tick does nothing; the second deactivates and reactivates the
		// list view and every row object.
		switch( animationTickCount )
		{
			// Do nothing
			case 0:
				animationTickCount++;
				break;

			// Switch on/off the listview and the items contained
			case 1:
				animationTickCount++;
				VerticalItemsListView.CachedGameObject.SetActive( false );
				VerticalItemsListView.CachedGameObject.SetActive( true );
				for( int i = 0; i < craftItemsList.ControlsList.size; ++i )
				{
					UIShopItem item = craftItemsList.ControlsList.buffer[i];
					item.CachedGameObject.SetActive( false );
					item.CachedGameObject.SetActive( true );
				}
				break;
		}
	}

	protected override void onScreenResize()
	{
		// Resizes the collider before the base resize handling runs.
		UI.ResizeBoxCollider( BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight );
		base.onScreenResize();
	}

	// Determines if at least one recipe has a construction item
	private bool isAnyConstructionRecipeLearned()
	{
		BetterList<RecipeData> recipesList = null;
		// Returns false when there is no CONSTRUCTION bucket or no recipe in it is accessible, and
		// true at the first accessible one.
		if( RecipesManager.S.TypeRecipesMap.TryGetValue( RecipeData.Types.CONSTRUCTION, out recipesList ) )
		{
			for( int n = 0; n < recipesList.size; n++ )
			{
				RecipeData recipe = recipesList.buffer[ n ];
				{
					if( GameClient.player.CanPlayerAccessRecipe( recipe ) )
						return true;
				}
			}
		
			return false;
		}

		return false;
	}

	// Checks if at least one construction item's recipe is learned
	private bool isConstructionRecipeLearned( Item.Types type )
	{
		BetterList<RecipeData> recipesList = null;
		if( RecipesManager.S.TypeRecipesMap.TryGetValue( RecipeData.Types.CONSTRUCTION, out recipesList ) )
		{
			for( int n = 0; n < recipesList.size; n++ )
			{
				RecipeData recipe = recipesList.buffer[ n ];
				if( GameClient.player.CanPlayerAccessRecipe( recipe ) )
				{
					// A construction recipe counts only when its resulting shop item has the
					// requested type; recipes whose item no shop returns are skipped.
					Item item = ShopsManager.S.GetAnyShopItem( recipe.ResultingItemID );
					if( null != item && item.Type == type )
						return true;
				}
			}

			return false;
		}

		return false;
	}
	
	private void registerFilter( Filters filterType, bool bCanFindRecipe )
	{
		// Create button
		UICheckButton button = UI.AddUIObject<UICheckButton>( FilterButtonsGroup.CachedGameObject, FilterButtonPrefab );
		CraftFilterData filterData = new CraftFilterData( filterType );
		// Filter was assigned before the buttons were created, so the current filter's button
		// starts checked.
		button.IsChecked = filterType == Filter;
		// Ingredient mode uses the ingredient's item icon; every other filter uses the filter icon
		// folder.
		button.DynamicIconSubFolder = filterType == Filters.SPECIAL_INGREDIENT ? "Items" : "CraftFilters";

		// Set "background" icon
		switch( filterType )
		{
			// Workshop cases also set RecipeType. EQUIPMENT, ARTIFACTS, RESOURCES and BANK have no
			// case, so they keep the prefab's icon and the DEFAULT recipe type.
			case Filters.ANVIL:
				button.DynamicIcon = "anvil";
				filterData.RecipeType = RecipeData.Types.ANVIL;
				break;

			case Filters.BLUEPRINTS:
				button.DynamicIcon = "blueprints";
				break;

			case Filters.CAMPFIRE:
				button.DynamicIcon = "campfire";
				filterData.RecipeType = RecipeData.Types.CAMPFIRE;
				break;

			case Filters.CONSTRUCTION_YARD:
				button.DynamicIcon = "constructionYard";
				filterData.RecipeType = RecipeData.Types.CONSTRUCTION;
				break;

			case Filters.FAVOURITES:
				button.DynamicIcon = "favourites";
				break;

			case Filters.FIREPLACE:
				button.DynamicIcon = "fireplace";
				filterData.RecipeType = RecipeData.Types.FIREPLACE;
				break;

			case Filters.FUMATORY:
				button.DynamicIcon = "fumatory";
				filterData.RecipeType = RecipeData.Types.FUMATORY;
				break;

			case Filters.IAP:
				button.DynamicIcon = "IAP";
				break;

			case Filters.METAL_WORKBENCH:
				button.DynamicIcon = "metalWorkbench";
				filterData.RecipeType = RecipeData.Types.METAL_WORKBENCH;
				break;

			case Filters.POT_STILL:
				button.DynamicIcon = "pot_still";
				filterData.RecipeType = RecipeData.Types.POT_STILL;
				break;

			case Filters.SPECIAL_INGREDIENT:
				button.DynamicIcon = SpecialModeIngredient.IconName;
				break;

			case Filters.STOVE:
				button.DynamicIcon = "stove";
				filterData.RecipeType = RecipeData.Types.STOVE;
				break;

			case Filters.WEAPONS:
				button.DynamicIcon = "recipes";
				filterData.RecipeType = RecipeData.Types.DEFAULT;
				break;

			case Filters.WORKBENCH:
				button.DynamicIcon = "workbench";
				filterData.RecipeType = RecipeData.Types.WORKBENCH;
				break;
		}

		// Update availability state
		if( bCanFindRecipe )
		{
			// An enabled filter adds its recipe type to recipesLookupTypesSet. A disabled one can
			// still be checked, but sits in the DISABLED phase with a tinted icon. Favourites,
			// blueprints, IAP and ingredient buttons keep their prefab phase.
			recipesLookupTypesSet.Add( filterData.RecipeType );
			button.Phase = ( int )CraftFilterStates.NORMAL;
		}
		else if( filterType != Filters.FAVOURITES && filterType != Filters.BLUEPRINTS && filterType != Filters.IAP && filterType != Filters.SPECIAL_INGREDIENT )
		{
			button.Phase = ( int )CraftFilterStates.DISABLED;
			UITexture icon = button.GetTexture( 0 );
			icon.color = DisabledFilterIconColor;
		}

		// SwitchToMode, PurchaseItem, Start and onFilterButtonCheck all read this boxed
		// CraftFilterData back.
		button.UserData = filterData;
		button.onCheckAction = onFilterButtonCheck;
		filtersList.Add( button );
	}

	private void fillItemsList( bool bSaveScrollingPosition = false )
	{
		// Save controls
		craftItemsList.IsLocked = true;
		craftItemsList.Clear();

		// Force items state update
		for( int n = 0; n < craftItemsList.ControlsList.size; n++ )
		{
			craftItemsList.ControlsList.buffer[ n ].ForcedUpdate = true;
		}
		
		// Get the appropriate shop object
		ShopData shop = null;
		// Workshop filters choose a recipe type and shop filters choose a shop category. WEAPONS
		// does both, and its DEFAULT recipe type makes survival mode list DEFAULT recipes.
		RecipeData.Types recipeSelectFilterType = RecipeData.Types.DEFAULT;
		switch( Filter )
		{
			case Filters.ANVIL: recipeSelectFilterType = RecipeData.Types.ANVIL; break;
			case Filters.EQUIPMENT: shop = ShopsManager.S.GetShopData( ( int )ShopData.Categories.EQUIPMENT ); break;
			case Filters.ARTIFACTS: shop = ShopsManager.S.GetShopData( ( int )ShopData.Categories.ARTIFACTS ); break;
			case Filters.BANK: shop = ShopsManager.S.GetShopData( ( int )ShopData.Categories.BANK ); break;
			case Filters.CAMPFIRE: recipeSelectFilterType = RecipeData.Types.CAMPFIRE; break;
			case Filters.CONSTRUCTION_YARD: recipeSelectFilterType = RecipeData.Types.CONSTRUCTION; break;
			case Filters.FIREPLACE: recipeSelectFilterType = RecipeData.Types.FIREPLACE; break;
			case Filters.FUMATORY: recipeSelectFilterType = RecipeData.Types.FUMATORY; break;
			case Filters.METAL_WORKBENCH: recipeSelectFilterType = RecipeData.Types.METAL_WORKBENCH; break;
			case Filters.POT_STILL: recipeSelectFilterType = RecipeData.Types.POT_STILL; break;
			case Filters.RESOURCES: shop = ShopsManager.S.GetShopData( ( int )ShopData.Categories.RESOURCES); break;
			case Filters.STOVE: recipeSelectFilterType = RecipeData.Types.STOVE; break;
			case Filters.WEAPONS: shop = ShopsManager.S.GetShopData( ( int )ShopData.Categories.WEAPONS ); break;
			case Filters.WORKBENCH: recipeSelectFilterType = RecipeData.Types.WORKBENCH; break;
		}

		// Lists blueprints that are not yet assembled and are supported in the current game mode:
		// assemblable ones first, the rest afterwards in map order.
		if( Filter == Filters.BLUEPRINTS )
		{
			tempBlueprintsList.Clear();
			foreach( KeyValuePair<int, BlueprintData> blueprintPair in BlueprintsManager.S.BlueprintsMap )
			{
				// Skip assembled and non-supported blueprints
				if( GameClient.player.PlayerData.IsBlueprintAssembled( blueprintPair.Key ) || !blueprintPair.Value.SupportedGameModes.Contains( GlobalPlayerData.S.CurrentGameMode ) )
					continue;

				// Add blueprints that can be assembled to the top of the list
				if( blueprintPair.Value.CanBeAssembled() )
				{
					addBlueprint( blueprintPair.Value );
				}
				// Store the rest of the blueprints and add them after the loop
				else
				{
					tempBlueprintsList.Add( blueprintPair.Value );
				}
			}
			for( int n = 0; n < tempBlueprintsList.size; n++ )
			{
				addBlueprint( tempBlueprintsList[ n ] );
			}
		}
		else if( Filter == Filters.FAVOURITES )
		{
			// Favourites appear in stored order. An item found in no shop is looked up among
			// artifacts, and the shop comes from the category id returned by the lookup.
			foreach( int recipeID in GameClient.player.PlayerData.FavouriteRecipeIDs )
			{
				RecipeData recipe = RecipesManager.S[ recipeID ];
				int shopCategoryID;
				Item item = ShopsManager.S.GetAnyShopItem( recipe.ResultingItemID, out shopCategoryID );
				if( null == item )
					item = ArtifactsDescriptions.S.GetItemByID( recipe.ResultingItemID );
				shop = ShopsManager.S.GetShopData( shopCategoryID );
				addListItem( shop, item, recipe );
			}
		}
		else if( Filter == Filters.IAP )
		{
			// Works in two passes. First each store good is matched to its container and
			// validated, building goodsMap. Then every container supported in the current game
			// mode is listed: real money ones need a validated good, while skill point ones pass a
			// null good.
			VirtualGood[] goods = GameLauncher.SoomlaStoreAssets.GetGoods();
			bool bNoSoomlaData = false;

			goodsMap.Clear();

			for( int n = 0; n < goods.Length; n++ )
			{
				VirtualGood good = goods[ n ];
				int containerID = IAPIdentifiers.S.FindIDByValue( good.ItemId );
				IAPContainer container = IAPData.S[ containerID ];
				if( null != container )
				{
					PurchaseWithMarket purchaseWithMarket = ( PurchaseWithMarket )good.PurchaseType;
					if( null == purchaseWithMarket || null == purchaseWithMarket.MarketItem )
					{
						Debug.LogError( "Can't add IAP container " + container.Title + " - invalid SOOMLA data!!!" );
						bNoSoomlaData = true;
						continue;
					}

					// A store lookup that throws marks the good as invalid and skips it without
					// stopping the enumeration.
					try
					{
						// Test if the item is valid
						StoreInfo.GetPurchasableItemWithProductId( purchaseWithMarket.MarketItem.ProductId );
					}
					catch( Exception e )
					{
						Debug.LogError( "SOOMLA logic failure!" );
						Debug.LogException( e );
						bNoSoomlaData = true;
                        continue;
					}
					goodsMap.Add( container, good );
				}
				else
				{
					Debug.LogError( "Can't show IAP container " + good.ItemId + " - container identifier is invalid!" );
					bNoSoomlaData = true;
				}
			}

			// Add all IAP containers supported in the current game mode
			foreach( KeyValuePair<int, IAPContainer> pair in IAPData.S.ContainersMap )
			{
				if( !pair.Value.SupportedGameModes.Contains( GlobalPlayerData.S.CurrentGameMode ) )
					continue;

				VirtualGood good = null;
				if( pair.Value.CurrencyType == IAPContainer.CurrencyTypes.REAL_MONEY && !goodsMap.TryGetValue( pair.Value, out good ) )
				{
					Debug.LogError( "Can't show IAP container " + IAPIdentifiers.S.GetValue( pair.Key ) + " - virtual good is not registered!" );
					bNoSoomlaData = true;
					continue;
				}
				AddIAPContainer( pair.Value, good );
			}

			// The failure message is requested only when the first-enumeration flag and a data
			// problem are both set; the flag is then cleared, so later enumerations show nothing.
			if( bFirstIAPItemsEnumeration && bNoSoomlaData )
				bShowIAPErrorMessage = true;

			bFirstIAPItemsEnumeration = false;
		}
		else if( Filter == Filters.SPECIAL_INGREDIENT )
		{
			// Recipes needing SpecialModeIngredient appear in three groups. First come
			// non-construction recipes the player can make now, near the right construction; then
			// construction recipes; then the rest. With A makeable, B a construction and C lacking
			// ingredients, the order is A, B, C.
			secondaryItemsList.Clear();
			lastItemsList.Clear();
			foreach( KeyValuePair<int, RecipeData> recipePair in RecipesManager.S.RecipesMap )
			{
				RecipeData recipe = recipePair.Value;
				if( !GameClient.player.CanPlayerAccessRecipe( recipe ) )
				{
					continue;
				}
				else
				{
					// Check if the ingredient is needed
					bool bIsNeeded = false;
					foreach( KeyValuePair<int, int> collectible in recipe.RequiredIngredientsMap )
					{
						if( collectible.Key == SpecialModeIngredient.ID )
						{
							bIsNeeded = true;
							break;
						}
					}

					if( !bIsNeeded )
						continue;

					int shopCategoryID;
					Item item = ShopsManager.S.GetAnyShopItem( recipe.ResultingItemID, out shopCategoryID );
					if( null == item )
						item = ArtifactsDescriptions.S.GetItemByID( recipe.ResultingItemID );
					shop = ShopsManager.S.GetShopData( shopCategoryID );
					bool bCollectiblesAvailable = false;

					// Show the recipes to display in the following order: available recipes, construction recipes, the rest
					if( recipe.Type == RecipeData.Types.CONSTRUCTION )
					{
						secondaryItemsList.Add( new ListData( shop, item, recipe ) );
					}
					else if( GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase( item, recipe, out bCollectiblesAvailable ) && GameClient.player.IsPlayerNearRequiredConstruction( recipe ) )
					{
						addListItem( shop, item, recipe );
					}
					else
					{
						lastItemsList.Add( new ListData( shop, item, recipe ) );
					}
				}
			}

			// Add construction items after the available recipes
			for( int n = 0; n < secondaryItemsList.size; n++ )
			{
				ListData data = secondaryItemsList.buffer[ n ];
				addListItem( data.ShopData, data.Item, data.Recipe );
			}

			// Add the rest of the recipes
			for( int n = 0; n < lastItemsList.size; n++ )
			{
				ListData data = lastItemsList.buffer[ n ];
				addListItem( data.ShopData, data.Item, data.Recipe );
			}
		}
		else
		{
			// Without a BaseModeController, recipe-backed filters list accessible recipes of the
			// selected type, with makeable ones first. With one, they list the selected shop's
			// items, provided a shop was selected.
			if( Filter == Filters.WEAPONS || Filter == Filters.CONSTRUCTION_YARD || Filter == Filters.CAMPFIRE || Filter == Filters.FIREPLACE || Filter == Filters.STOVE || Filter==Filters.FUMATORY ||
			    Filter == Filters.ANVIL || Filter == Filters.POT_STILL || Filter == Filters.WORKBENCH || Filter == Filters.METAL_WORKBENCH )
			{
				// Build crafting recipes list if in Survival Mode
				if( null == BaseModeController.Instance )
				{
					secondaryItemsList.Clear();
					foreach( KeyValuePair<int, RecipeData> recipePair in RecipesManager.S.RecipesMap )
					{
						RecipeData recipe = recipePair.Value;
						if( !GameClient.player.CanPlayerAccessRecipe( recipe ) )
						{
							continue;
						}
						else
						{
							int shopCategoryID;
							Item item = ShopsManager.S.GetAnyShopItem( recipe.ResultingItemID, out shopCategoryID );
							if( null == item )
								item = ArtifactsDescriptions.S.GetItemByID( recipe.ResultingItemID );
							shop = ShopsManager.S.GetShopData( shopCategoryID );

							if( recipe.Type == recipeSelectFilterType )
							{
								bool bCollectiblesAvailable = false;

								// Show the recipes to display in the following order: available recipes, the rest
								if( GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase( item, recipe, out bCollectiblesAvailable ) )
								{
									addListItem( shop, item, recipe );
								}
								else
								{
									secondaryItemsList.Add( new ListData( shop, item, recipe ) );
								}
							}
						}
					}

					// Add the rest of the recipes
					for( int n = 0; n < secondaryItemsList.size; n++ )
					{
						ListData data = secondaryItemsList.buffer[ n ];
						addListItem( data.ShopData, data.Item, data.Recipe );
					}
				}
				else if( shop != null )
				{
					for( int n = 0; n < shop.ItemsList.size; n++ )
					{
						Item item = shop.ItemsList.buffer[ n ];
						addListItem( shop, item, null );
					}
				}
			}
			else if( shop != null )
			{
				for( int n = 0; n < shop.ItemsList.size; n++ )
				{
					Item item = shop.ItemsList.buffer[ n ];
					addListItem( shop, item, null );
				}
			}
		}

		// Restore controls
		craftItemsList.IsLocked = false;

		// Update warning
		NoItemsLabel.Visible = craftItemsList.ItemsCount == 0;
		// The empty-list label depends on the final row count, and its wording is chosen per
		// filter.
		if( NoItemsLabel.Visible )
		{
			switch( Filter )
			{
				case Filters.BLUEPRINTS: NoItemsLabel.text = Locale.Instance.Get( "UI/NoAvailableBlueprints" ); break;
				case Filters.FAVOURITES: NoItemsLabel.text = Locale.Instance.Get( "UI/Craft/NoFavouriteRecipes" ); break;
				case Filters.IAP: NoItemsLabel.text = Locale.Instance.Get( "UI/IAP/NoAvailablePurchases" ); break;
				default: NoItemsLabel.text = Locale.Instance.Get( "UI/Craft/NoRecipes" ); break;
			}
		}

		// Update the initial scroll
		if( RequestedRecipe != null )
		{
			ShopItemsListConfigurator config = craftItemsList.GetItemByID( RequestedRecipe );
			if( null != config ) // Scroll the list to it
				craftItemsList.ScrollToItem( config );

			// Invalidate the reference to avoid popup on next folder switch
			RequestedRecipe = null;
		}
	}

	private void addListItem( ShopData shop, Item item, RecipeData recipe )
	{
		ShopItemsListConfigurator configurator = new ShopItemsListConfigurator();
		configurator.Owner = this;
		// The recipe doubles as the row key used by GetItemByID in RefreshItem and
		// playPurchaseAnimation.
		configurator.UniqueID = recipe;
		configurator.Shop = shop;
		configurator.Recipe = recipe;
		configurator.CurrentItem = item;
		craftItemsList.Add( configurator );
	}

	// Add blueprint to the list
	private void addBlueprint( BlueprintData blueprint )
	{
		ShopItemsListConfigurator configurator = new ShopItemsListConfigurator();
		configurator.Owner = this;
		// The blueprint itself is the row key for blueprint rows.
		configurator.UniqueID = blueprint;
		configurator.CurrentBlueprint = blueprint;
		craftItemsList.Add( configurator );
	}

	// Add IAP container to the list
	private void AddIAPContainer( IAPContainer container, VirtualGood productData )
	{
		ShopItemsListConfigurator configurator = new ShopItemsListConfigurator();
		configurator.Owner = this;
		// The container is the row key, which the skill point purchase path uses to find the row
		// to animate.
		configurator.UniqueID = container;
		configurator.CurrentIAPContainer = container;
		configurator.IAPProductData = productData;
		craftItemsList.Add( configurator );
	}

	private void onFilterButtonCheck( UICheckButton button )
	{
		// Only checking a button acts; unchecking is ignored. The list switches even to a disabled
		// filter, and a message then explains why it is unavailable.
		if( button.IsChecked )
		{
			CraftFilterData data = ( CraftFilterData )button.UserData;
			Filter = data.FilterType;

			CraftFilterStates state = ( CraftFilterStates )button.Phase;
			if( state == CraftFilterStates.DISABLED )
			{
				// Show a special statement when the player is near an inactive fireplace but should use the campfire instead in order to craft something
				if( bPlayerIsNearInactiveFireplace && ( data.FilterType == Filters.CAMPFIRE || data.FilterType == Filters.FIREPLACE ) )
				{
					UI.ShowSimpleMessageBox( Locale.Instance.Get( "UI/Shop/RequiredActiveFireplaceMessage" ), UIMessageBox.BackgroundTypes.DEFAULT );
				}
				else if( bPlayerIsNearInactiveStove && ( data.FilterType == Filters.CAMPFIRE || data.FilterType == Filters.FIREPLACE || data.FilterType == Filters.STOVE ) )
				{
					UI.ShowSimpleMessageBox( Locale.Instance.Get( "UI/Shop/RequiredActiveStoveMessage" ), UIMessageBox.BackgroundTypes.DEFAULT );
				}
				else
				{
					// Show a special statement when the construction is needed in order to craft something
					UI.ShowRequiredConstructionMessageBox( data.RecipeType );
				}
			}
		}
	}

	private void onCloseButtonClick( UICustomButton button )
	{
		Close( UIWindow.AnimationTypes.TOP );
	}

	//! Do not use UIWindow Hide/Show functionality here since it messes up the HUD button state
	public void ForceClosure()
	{
		// Cleanup runs first through OnDestroy while bForcedDestruction is still false. The flag
		// is then set so that the engine's OnDestroy after Destroy returns early. The HUD store
		// button is unchecked directly because Close is bypassed.
		GameObject go = CachedGameObject;
		OnDestroy();
		bForcedDestruction = true;
		Destroy( go );
		HUD.Instance.StoreButton.IsChecked = false;
	}

	public override void Close( AnimationTypes animationType )
	{
		if( null != HUD.Instance )
			HUD.Instance.StoreButton.IsChecked = false;

		// OnClosed is handed to the windows manager to run after the closing animation, then
		// cleared so it does not carry over to the next window.
		if( null != OnClosed )
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}

		// Show any queued messages regarding purchases so far
		GameClient.player.ShowAgregatedIAPPopupMessages();
		base.Close( animationType );
	}

	/// <summary>
	/// A row held back by fillItemsList until its group's turn in the display order.
	/// </summary>
	private struct ListData
	{
		public ShopData ShopData;
		public Item Item;
		public RecipeData Recipe;

		public ListData( ShopData shopData, Item item, RecipeData recipe )
		{
			ShopData = shopData;
			Item = item;
			Recipe = recipe;
		}
	}
}
