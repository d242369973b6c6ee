/*
 * Plays controls and handlers through a running story game: dragging items out of equipment slots,
 * the store's ingredient entries, tapping loot bags, belt hotkeys and the HUD notice for a
 * clicking mob. Tests drive the game with Run script commands and Tap, then check inventory, slots
 * and the controls shown. The helpers find a slot button of the opened inventory window, open a
 * store tab by its filter icon, and find an ingredient entry by its title.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The jobs of first-commit controls and handlers that nothing used to create or call,
	/// played from a new story game.
	/// </summary>
	public class JoinedPiecesJobTests : StoryGameTest
	{
		const int Berries = 301;

		static UISlotButton Slot(InventorySlots.ItemSlotsEquipmentIndex slot)
		{
			// First throws when no slot button has the slot's ID. The enum value is cast to
			// compare against SlotID.
			return UIWindowsManager.GetOpenedWindow<InventoryWindow>().SlotButtons.First(s => s.SlotID == (int)slot);
		}

		[Fact]
		public void AnItemDraggedOutOfItsEquipmentSlotIsTakenOffButTheDefaultBackpackStays()
		{
			Run("click InventoryButton", "wait 1");
			UISlotButton knifeSlot = Slot(InventorySlots.ItemSlotsEquipmentIndex.KNIFE);
			Assert.Same(Player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.KNIFE), knifeSlot.CurrentItem);

			// Dragging 100 down off the knife slot unequips the knife, and the Knife row then
			// offers to install it again.
			Run("drag KnifeSlot 0 100");
			Assert.Null(Player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.KNIFE));
			Assert.Null(knifeSlot.CurrentItem);
			Assert.Equal("Install equipment into slot", Shown<UIInventoryButton>(b => b.TitleLabel.text, "Knife").ActionButton.Text);

			UISlotButton backpackSlot = Slot(InventorySlots.ItemSlotsEquipmentIndex.BACKPACK);
			Item backpack = backpackSlot.CurrentItem;
			// The same drag on the backpack slot leaves the default backpack equipped.
			Run("drag BackpackSlot 0 100");
			Assert.Same(backpack, Player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.BACKPACK));
		}

		/// <summary>The store's tab with the filter icon.</summary>
		static void OpenStoreTab(string icon)
		{
			Run("click StoreButton", "wait 1");
			// Store tabs are check buttons told apart by their DynamicIcon name.
			Tap(Shown<UICheckButton>(b => b.DynamicIcon, icon));
			Run("wait 1");
		}

		static UIRequiredIngredientInfo Requirement(string title)
		{
			return Shown<UIRequiredIngredientInfo>(r => r.PostfixLabel.text, title);
		}

		[Fact]
		public void AShopRecipesInfoListsItsIngredientsAndOpensTheRecipeOfOneThatHasOne()
		{
			OpenStoreTab("constructionYard");
			// Closes the message box shown after the tab is switched.
			Run("click UIMessageBox/LeftButton", "wait 1");
			Tap(Shown<UIShopItem>(r => r.TitleLabel.text, "Campfire"));
			Run("wait 1");

			UIRequiredIngredientInfo firewood = Requirement("Firewood"), stone = Requirement("Stone");
			Assert.Equal(UIRequiredIngredientInfo.EntryTypes.RECIPE_INGREDIENT, firewood.EntryType);
			// Prefix labels show owned against needed. Firewood can itself be crafted, so it is a
			// recipe ingredient with an action button; plain stone hides its button.
			Assert.Equal("0/2", firewood.PrefixLabel.text);
			Assert.Equal(UIRequiredIngredientInfo.EntryTypes.SIMPLE_INGREDIENT, stone.EntryType);
			Assert.Equal("0/3", stone.PrefixLabel.text);
			Assert.False(stone.ActionButton.Visible);

			Tap(firewood.ActionButton);
			Run("wait 1");
			// The firewood's action opens its recipe as a second ItemInfoWindow on top, which
			// needs three branches.
			Assert.Equal(2, UIWindowsManager.GetOpenedWindows().OfType<ItemInfoWindow>().Count());
			Assert.Equal("0/3", Requirement("Branch").PrefixLabel.text);
		}

		[Fact]
		public void ARecipeMadeAtACampfireThatIsNotBuiltOffersTheConstructionYard()
		{
			// ID 402 is Firewood. The two info box clicks dismiss the boxes that follow the
			// pickup.
			PickUp(402, 2);
			Run("click UIInfoBox/ActionButton", "wait 1", "click UIInfoBox/ActionButton", "wait 1");
			OpenStoreTab("campfire");
			Run("click UIMessageBox/LeftButton", "wait 1");
			Tap(Shown<UIShopItem>(r => r.TitleLabel.text, "Cooked meat"));
			Run("wait 1");

			UIRequiredIngredientInfo campfire = Requirement("Campfire");
			// Cooked meat needs a built campfire, so that entry is a required construction. Its
			// action switches the store to the construction yard filter and closes the info
			// window.
			Assert.Equal(UIRequiredIngredientInfo.EntryTypes.REQUIRED_CONSTRUCTION, campfire.EntryType);
			Assert.Equal("This needs a Campfire.", campfire.AdditionalLabel.text);

			Tap(campfire.ActionButton);
			Run("wait 1");
			Assert.Equal(ShopWindow.Filters.CONSTRUCTION_YARD, ShopWindow.Instance.Filter);
			Assert.Null(UIWindowsManager.GetOpenedWindow<ItemInfoWindow>());
		}

		[Fact]
		public void ALootBagTappedWithinReachIsTakenAndOneOutOfReachIsNot()
		{
			// Auto pickup is turned off so the bag can only be taken by tapping it.
			GlobalPlayerData.S.Settings.AutoLootPickup = false;
			LootPickup bag = Object.Instantiate(Resources.Load<GameObject>("Pickups/LootBag")).GetComponent<LootPickup>();
			bag.DropListID = 1;
			// The bag sits 5 units out on z, out of reach. Moving the player to z 2.5 brings it
			// within reach.
			bag.transform.position = new Vector3(0f, 0.1f, 5f);
			int carried = Player.Inventory.ItemsCount;

			Run("wait 0.5", "click LootBag(Clone)", "wait 0.5");
			Assert.Equal(carried, Player.Inventory.ItemsCount);

			Run("move Player 0 1 2.5", "wait 0.5", "click LootBag(Clone)", "wait 0.5");
			Assert.True(Player.Inventory.ItemsCount > carried);
			// Unity's overloaded equality reports the bag as null once it has been destroyed.
			Assert.True(bag == null);
		}

		[Fact]
		public void TheBeltKeysUseTheirBeltSlots()
		{
			Player.PlayerData.Satiation = 50f;
			Run("key Alpha3", "wait 1");
			// Key Alpha3 leaves satiation at 50, while Alpha1 uses the berries in the first belt
			// slot.
			Assert.Equal(50f, Player.PlayerData.Satiation, 0);

			Run("key Alpha1", "wait 5");
			Assert.True(Player.PlayerData.Satiation > 55f);
			Assert.Equal(2, Player.Inventory.GetTotalAmount(Berries));
		}

		[Fact]
		public void AClickersClickShowsItsNoticeOnTheHudForAsLongAsTheSoundLasts()
		{
			// The map's wolves click.
			BetterAI wolf = Object.FindObjectsOfType<BetterAI>()[0];
			// The notice counts only as a visible debuff button bound to this wolf's transform.
			System.Func<bool> noticeShown = () => Object.FindObjectsOfType<UIDebuffButton>().Any(b => b.Visible && b.MobController == wolf.transform);

			// The player is put 6 units ahead of the wolf along its facing. Invariant formatting
			// keeps decimal points in the command whatever the culture.
			Vector3 seen = wolf.transform.position + wolf.transform.forward * 6f;
			Run(System.FormattableString.Invariant($"move Player {seen.x} 1 {seen.z}"), "wait 0.5");
			Assert.True(noticeShown());

			// After eight seconds the wolf has gone on to attack, and the notice is no longer
			// shown.
			Run("wait 8");
			Assert.Equal(MobState.Attacking, wolf.State);
			Assert.False(noticeShown());
		}
	}
}
