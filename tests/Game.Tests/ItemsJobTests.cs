/*
 * Plays item features through a running story game set up by StoryGameTest. The features are
 * pickups, the belt and HUD, the inventory and store windows, crafting, spoilage, weight,
 * warehouses, blueprints and the store's in-app goods. Tests drive the game with Run script
 * commands such as click, wait and drag, and with Tap on controls found by Shown. They then check
 * the player's inventory, slots, money or screen text. The constants are the item, blueprint and
 * recipe IDs passed to PickUp and the inventory queries.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The jobs of items, storages, shops and recipes, played from a new story game.</summary>
	public class ItemsJobTests : StoryGameTest
	{
		const int Knife = 101, Pistol = 102, PistolAmmo = 103, Jacket = 201, Berries = 301, RawMeat = 302, CookedMeat = 303, Painkillers = 306;
		const int Firewood = 402, Warehouse = 413, Branch = 501, Stone = 502, ScrapMetal = 503, PistolScheme = 602;
		const int PistolBlueprint = 1, PistolRecipe = 7;

		static UIInventoryButton InventoryRow(string title)
		{
			// Finds the inventory row whose title label equals the given title, so its action or
			// info button can be tapped.
			return Shown<UIInventoryButton>(b => b.TitleLabel.text, title);
		}

		[Fact]
		public void EatingFromTheBeltFeedsThePlayerAndUsesOneUnit()
		{
			// Starting satiation at 50 leaves room to see the berries raise it.
			Player.PlayerData.Satiation = 50f;
			UIBeltButton slot = HUD.Instance.GetSlotButton(0);
			// The new game's first belt slot holds berries. Two being left afterwards shows that
			// exactly one unit was eaten.
			Assert.Equal(Berries, slot.CurrentItem.ID);

			Tap(slot);
			// Five seconds lets the eating finish before satiation is read.
			Run("wait 5");

			Assert.True(Player.PlayerData.Satiation > 55f);
			Assert.Equal(2, Player.Inventory.GetTotalAmount(Berries));
		}

		[Fact]
		public void TheHealthIconTakesARemedyThatThenCoolsDown()
		{
			PickUp(Painkillers, 2);
			Run("wait 10");
			FPSPlayer.Instance.hitPoints = 50f;

			Run("click HealthInteractiveArea", "wait 5");
			Assert.True(FPSPlayer.Instance.hitPoints > 55f);
			Assert.Equal(1, Player.Inventory.GetTotalAmount(Painkillers));

			// A second click straight after the first falls within the cooldown, so no further
			// painkiller is used.
			Run("click HealthInteractiveArea");
			Assert.Equal(1, Player.Inventory.GetTotalAmount(Painkillers));
		}

		[Fact]
		public void TheInventoryWindowPutsArmourOnAndTakesItOff()
		{
			Item jacket = PickUp(Jacket, 1);
			// The jacket is taken out of its slot first, so that the window's action button is
			// what puts it on.
			Player.InventorySlots.RemoveItem(jacket);
			Run("click InventoryButton", "wait 1");

			Tap(InventoryRow("Jacket").ActionButton);
			Assert.Same(jacket, Player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.VEST));
			// Once the jacket is worn, the same row's button offers removal instead.
			Assert.Equal("Remove equipment from slot", InventoryRow("Jacket").ActionButton.Text);

			Tap(InventoryRow("Jacket").ActionButton);
			Assert.Null(Player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.VEST));
		}

		[Fact]
		public void AnEquippedWeaponBecomesTheHeldWeapon()
		{
			Item pistol = PickUp(Pistol, 1);
			Run("wait 1");

			Assert.Same(pistol, Player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.LIGHT_WEAPON));
			// The pistol must be both in the light weapon slot and the weapon at the current
			// weapon index.
			Assert.Same(pistol, Player.InventorySlots.GetWeapon(Player.InventorySlots.GetWeaponIndex()));
		}

		[Fact]
		public void ArmourWearsWithTheDamageItTakesAndARepairPaysForItsRestoration()
		{
			ArmorItem jacket = (ArmorItem)PickUp(Jacket, 1);
			Run("wait 10");
			// Twenty physical damage taken while the jacket is worn lowers its durability below
			// full.
			FPSPlayer.Instance.ApplyDamage(null, 20f, Debuffs.DamageType.PHYSICAL, DeathReason.UNKNOWN, false);
			Assert.True(jacket.Durability < 1f);

			long price = jacket.RepairPrice;
			// Gold is set to exactly the repair price, so a successful repair restores durability
			// to 1 and leaves zero gold.
			Player.Account.Gold = price;
			Assert.True(Player.RepairItem(jacket));
			Assert.Equal(1f, jacket.Durability);
			Assert.Equal(0, Player.Account.Gold);
		}

		[Fact]
		public void RawMeatSpoilsWhileThePlayerSleeps()
		{
			PickUp(RawMeat, 1);
			// Six hours of sleep are not enough to spoil the meat, but a further eight hours are.
			DayController.S.SleepHours(6);
			Assert.Equal(1, Player.Inventory.GetTotalAmount(RawMeat));

			DayController.S.SleepHours(8);
			Assert.Equal(0, Player.Inventory.GetTotalAmount(RawMeat));
		}

		[Fact]
		public void SellingAnItemPaysItsSalePrice()
		{
			Item knife = Player.Inventory.GetItemsByID(Knife)[0];
			// The price is read before selling. Gold ends equal to it, which shows the game starts
			// with none.
			long price = knife.SalePrice;
			Assert.True(Player.SellItem(knife, 1));
			Assert.Equal(price, Player.Account.Gold);
			Assert.Null(Player.Inventory.GetItemsByID(Knife));
			// Selling the only knife also empties the knife slot.
			Assert.Null(Player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.KNIFE));
		}

		[Fact]
		public void TheStoreCraftsARecipeFromOwnedItems()
		{
			PickUp(Branch, 3);
			Run("click StoreButton", "wait 1");
			UIShopItem row = Shown<UIShopItem>(r => r.TitleLabel.text, "Firewood");

			// Tapping the action takes all three branches at once. The firewood only arrives after
			// the six-second wait.
			Tap(row.ActionButton);
			Assert.Null(Player.Inventory.GetItemsByID(Branch));
			Run("wait 6");

			Assert.Equal(1, Player.Inventory.GetTotalAmount(Firewood));
		}

		[Fact]
		public void TheHudOffersACraftShortcutOnceTheIngredientsAreOwned()
		{
			PickUp(Branch, 3);
			Run("wait 3");
			// The shortcut must be found after the wait that follows picking up the ingredients.
			UICraftShortcutButton shortcut = Shown<UICraftShortcutButton>(b => b.Text, "Firewood");

			Tap(shortcut);
			Run("wait 6");

			Assert.Equal(1, Player.Inventory.GetTotalAmount(Firewood));
			Assert.Null(Player.Inventory.GetItemsByID(Branch));
		}

		[Fact]
		public void CraftingWithoutTheIngredientsTellsWhatIsMissing()
		{
			PickUp(Branch, 1);
			Run("click StoreButton", "wait 1");
			Tap(Shown<UIShopItem>(r => r.TitleLabel.text, "Firewood").ActionButton);

			// With one branch owned, the message names the two still missing. Nothing is consumed,
			// and no firewood appears even after the wait.
			Assert.Contains("UIMessageBox/MessageLabel: Not enough ingredients for Firewood. / Branch x2", Run("show"));
			Assert.Equal(1, Player.Inventory.GetTotalAmount(Branch));
			Run("wait 6");
			Assert.Null(Player.Inventory.GetItemsByID(Firewood));
		}

		/// <summary>An object of the prefab placed two metres in front of the player, once the player stands on the ground.</summary>
		static GameObject Place(string prefab)
		{
			// The one-second wait lets the player settle first. The object is then set 2 units
			// along world z from the player's position.
			Run("wait 1");
			GameObject go = Object.Instantiate(Resources.Load<GameObject>(prefab));
			go.transform.position = FPSPlayer.Instance.CachedTransform.position + new Vector3(0f, 0f, 2f);
			return go;
		}

		[Fact]
		public void StackableItemsJoinOneStackAndExpiringOnesStayApart()
		{
			PickUp(Branch, 3);
			PickUp(Branch, 2);
			PickUp(RawMeat, 1);
			PickUp(RawMeat, 1);

			// Branch pickups merge into one stack of five, while each raw meat pickup stays a
			// separate item.
			Assert.Single(Player.Inventory.GetItemsByID(Branch));
			Assert.Equal(5, Player.Inventory.GetTotalAmount(Branch));
			Assert.Equal(2, Player.Inventory.GetItemsByID(RawMeat).Count);
		}

		[Fact]
		public void CarryingMoreThanTheStrengthSlowsThePlayerAndTurnsTheWeightRed()
		{
			PickUp(Stone, 100);
			Run("wait 1");

			Assert.True(FPSPlayer.Instance.IsOverweight());
			// A hundred stones weigh 32.1 against a limit of 25, which marks the player overweight
			// and tints the inventory button red.
			Assert.Contains("32.1 / 25", HUD.Instance.InventoryWeightLabel.text);
			Assert.Equal(Color.red, HUD.Instance.InventoryButton.GetTexture(0).color);
		}

		[Fact]
		public void AWarehouseTakesItemsDraggedIntoItUpToItsWeightLimit()
		{
			Item warehouse = ShopsManager.S.GetAnyShopItem(Warehouse);
			// A clone of the warehouse item is constructed onto a placed instance of its prefab.
			// The placed warehouse then offers Open like any other.
			warehouse.Clone().Construct(Place(warehouse.PrefabName));
			PickUp(Stone, 80);
			Run("wait 1");
			Tap(Shown<UICustomButton>(b => b.Text, "Open"));
			Run("wait 1");
			Assert.NotNull(InventoryWindow.CurrentWarehouse);

			// Dragging the Stone row 100 to the right moves only as many stones as the warehouse's
			// weight limit allows: 66 of the 80, leaving 14.
			Run("drag " + Host.Program.IndexedPathOf(InventoryRow("Stone").gameObject) + " 100 0");

			Assert.Equal(66, InventoryWindow.CurrentWarehouse.GetTotalAmount(Stone));
			Assert.Equal(14, Player.Inventory.GetTotalAmount(Stone));
			AnimatedInventoryItem exchange = Object.FindObjectOfType<AnimatedInventoryItem>();
			Assert.Equal("-66", exchange.PrefixLabel.text);
			Assert.Equal("Stone", exchange.PostfixLabel.text);
			ItemsStorage.AdditionStatus status;
			// Moving the remaining 14 returns no item and reports NOT_ENOUGH_SPACE, showing the
			// warehouse is full.
			Assert.Null(Player.MoveItemToWarehouse(InventoryWindow.CurrentWarehouse, Player.Inventory.GetItemsByID(Stone)[0], out status, 14));
			Assert.Equal(ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE, status);
		}

		[Fact]
		public void AssemblingAFoundBlueprintUsesItsComponentsAndTeachesItsRecipe()
		{
			PickUp(ScrapMetal, 3);
			PickUp(PistolScheme, 1);
			Run("wait 1");
			// Owning the scheme and its scrap metal makes the HUD's night message name the Pistol.
			// Tapping that message opens the blueprint window.
			Assert.Contains("Pistol", HUD.Instance.NightMessageLabel.text);

			Tap(HUD.Instance.NightMessageButton);
			Run("wait 1");
			Tap(UIWindowsManager.GetOpenedWindow<BlueprintWindow>().AssembleButton);
			Run("wait 1");

			Assert.True(Player.PlayerData.IsBlueprintAssembled(PistolBlueprint));
			Assert.True(Player.PlayerData.IsRecipeLearned(PistolRecipe));
			Assert.Null(Player.Inventory.GetItemsByID(PistolScheme));
			// Assembly consumes the scheme and all three scrap metal.
			Assert.Null(Player.Inventory.GetItemsByID(ScrapMetal));
		}

		/// <summary>
		/// Tries a locked door whose key the player lacks and that offers to buy it: its box's Buy
		/// answer opens the store on the in-app purchases.
		/// </summary>
		static void OpenTheStoreFromALockedDoor()
		{
			ObjectInteractionTrigger door = Place("Props/Door").GetComponent<ObjectInteractionTrigger>();
			// The door needs ammo as its key, which the player lacks. With OfferPurchase set, the
			// door's box offers to buy the key.
			door.ActualItemID = PistolAmmo;
			door.OfferPurchase = true;
			Run("wait 1");
			Tap(Shown<UICustomButton>(b => b.Text, "Open"));
			// RightButton is the box's Buy answer, which opens the store on the in-app goods.
			Run("wait 1", "click UIMessageBox/RightButton", "wait 1");
		}

		[Fact]
		public void TheStoreListsTheInAppGoodsAndARealMoneyPurchaseNeverCompletes()
		{
			OpenTheStoreFromALockedDoor();
			string screen = Run("show");
			Assert.Contains("ItemPrefab0/TitleLabel: 10 skill points", screen);
			Assert.Contains("ItemPrefab0/ActionButton/Label: Buy for $0.99", screen);
			Assert.Contains("ItemPrefab1/TitleLabel: Starter kit", screen);

			// The purchase is confirmed in the box, yet it never completes: skill points and the
			// good's balance both stay at zero.
			Run("click ItemPrefab0/ActionButton", "wait 1", "click UIMessageBox/RightButton", "wait 1");

			Assert.Equal(0, GlobalPlayerData.S.SkillPoints);
			Assert.Equal(0, GameLauncher.SoomlaStoreAssets.GetGoods()[0].GetBalance());
		}

		[Fact]
		public void AKitIsBoughtForSkillPointsOnlyWhenThePlayerHasEnough()
		{
			OpenTheStoreFromALockedDoor();
			Run("click ItemPrefab1/ActionButton", "wait 1");
			Assert.Contains("UIMessageBox/MessageLabel: Not enough skill points.", Run("show"));
			Run("click UIMessageBox/LeftButton", "wait 1");

			// Seven points buy the kit, leaving two, so it costs five. The points are reset to
			// zero after being read, so the global singleton does not carry them further.
			GlobalPlayerData.S.SkillPoints = 7;
			Run("click ItemPrefab1/ActionButton", "wait 1", "click UIMessageBox/RightButton", "wait 1");
			int left = GlobalPlayerData.S.SkillPoints;
			GlobalPlayerData.S.SkillPoints = 0;

			Assert.Equal(2, left);
			Assert.Equal(3, Player.Inventory.GetTotalAmount(CookedMeat));
			Assert.Equal(20, Player.Inventory.GetTotalAmount(PistolAmmo));
		}
	}
}
