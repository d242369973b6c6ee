/*
 * Drives a new story game into the base, the purgatory scene, and checks the results through the
 * screen and the saved player data. A fatal fall closed through the death window loads the base.
 * There, skill tiles and the day's offers are bought with skill points, and the shop sells for
 * in-game money. The helpers step frames so the asserts see each result, and VIP items on the belt
 * evacuate the player or offer a resurrection.
 */
using System.Linq;
using Debuffs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The base (the purgatory scene): its skills and day offers, its shop for money, evacuation and resurrection.</summary>
	public class BaseJobTests : IslandJobTest
	{
		/// <summary>A death, its box closed: the base follows.</summary>
		static void DieIntoTheBase()
		{
			// 500 points of fall damage kill the new story player; the run waits for the death
			// window, clicks its action button and waits for the scene to load.
			FPSPlayer.Instance.ApplyDamage(null, 500f, DamageType.NOTYPE, DeathReason.FALL, false);
			Run("wait 3", "click DeathWindow/ActionButton", "wait 5");
			Assert.Equal(GameClient.PURGATORY_SCENE, Application.loadedLevelName);
		}

		/// <summary>A VIP item of the type, active for an hour, on the belt as an item picked up goes there.</summary>
		static Item GiveVIPItem(Player player, VIPItem.VIPTypes type)
		{
			// The ID is offset by the type, so each VIP type has its own ID; the expiration
			// duration is an hour in seconds.
			VIPItem vip = new VIPItem(Item.Types.VIP, (int)type) { ID = 1880 + (int)type, Amount = 1, EquipmentType = Item.EquipmentTypes.BELT_ITEM, Expires = true, ExpirationDuration = 3600f };
			Item added;
			// The steps that follow act on the item the inventory hands back through the out
			// parameter, so the belt and the expiry flags set by tests refer to that item.
			player.Inventory.AddItem(vip, out added, false);
			added.Activate();
			player.AutoEquipItem(added);
			return added;
		}

		static void TapPurchase(UIPurgatorySkillItem tile)
		{
			UICamera.Click(tile.PurchaseButton.gameObject);
			// One frame lets the click's purchase take effect before the caller asserts on points
			// or tile state.
			Engine.Frame();
		}

		[Fact]
		public void ThePurgatoryTeachesSkillsAndSellsTheDaysOffersForSkillPoints()
		{
			Player player = StartStoryGame();
			// Entity 203 for one skill point is added to the offers at index 1 of DayBonusesData.S
			// before the death, so the base builds a tile for it.
			DayShopData offer = new DayShopData { EntityID = 203, Amount = 1, CostInSkillPoints = 1 };
			DayBonusesData.S[1].ShopOffers.Add(offer);
			DieIntoTheBase();
			// Points traced through the test: 3 on arrival, 2 after the one-point offer and 0
			// after skill 5, so that skill costs 2 and skill 6 can no longer be afforded.
			Assert.Equal(3, GlobalPlayerData.S.SkillPoints);
			UIPurgatoryShopItem offerTile = Object.FindObjectsOfType<UIPurgatoryShopItem>().First(t => t.Data == offer);
			Assert.Equal("sleeping_bag", offerTile.DynamicTexture.mainTexture.name);

			UICamera.Click(offerTile.PurchaseButton.gameObject);
			Engine.Frame();
			Assert.Equal(1, player.Inventory.GetTotalAmount(203));
			Assert.Equal(2, GlobalPlayerData.S.SkillPoints);

			UIPurgatorySkillItem[] tiles = Object.FindObjectsOfType<UIPurgatorySkillItem>();
			UIPurgatorySkillItem craft = tiles.First(t => t.CurrentSkill.ID == 5), radiation = tiles.First(t => t.CurrentSkill.ID == 6);
			TapPurchase(craft);
			Assert.True(GlobalPlayerData.S.IsSkillLearned(5));
			Assert.False(craft.Visible);
			Assert.Contains("Purgatory/SkillPointsLabel: 0\n", Screen());
			// Too few points: the tile is dimmed and its button takes no tap.
			Assert.True(radiation.PurchaseButton.IsDisabled);
			TapPurchase(radiation);
			Assert.False(GlobalPlayerData.S.IsSkillLearned(6));
			Assert.Equal(0, GlobalPlayerData.S.SkillPoints);

			Run("click ContinueButton", "wait 5");
			Assert.Equal("story_map", Application.loadedLevelName);
			// The offer bought in the base is still in the inventory after the map loads again.
			Assert.Equal(1, player.Inventory.GetTotalAmount(203));
		}

		[Fact]
		public void ThePurgatoryOffersTheSkillsThatCanBeLearnedAndARanksNextOnceItIsLearned()
		{
			StartStoryGame();
			DieIntoTheBase();
			// Sorted IDs of the visible skill tiles, so the asserts do not depend on tile order.
			System.Func<int[]> shown = () => Object.FindObjectsOfType<UIPurgatorySkillItem>().Where(t => t.Visible).Select(t => t.CurrentSkill.ID).OrderBy(id => id).ToArray();
			// Strength and health rank II (2 and 4) wait for their rank I.
			Assert.Equal(new[] { 1, 3, 5, 6 }, shown());

			TapPurchase(Object.FindObjectsOfType<UIPurgatorySkillItem>().First(t => t.CurrentSkill.ID == 1));
			Assert.True(GlobalPlayerData.S.IsSkillLearned(1));
			// Learning skill 1 hides its tile and shows its next rank, skill 2.
			Assert.Equal(new[] { 2, 3, 5, 6 }, shown());
		}

		[Fact]
		public void TheBaseShopSellsForMoneyAndRefusesWithoutEnough()
		{
			Player player = StartStoryGame();
			DieIntoTheBase();
			string shop = Run("click StoreButton", "wait 1", "show");
			Assert.Contains("ShopWindow/HeaderLabel: Weapons", shop);
			Assert.Contains("ItemPrefab0/TitleLabel: Knife\n", shop);
			Assert.Contains("ItemPrefab0/ActionButton/OverlayLabel: 40\n", shop);
			// A plain shop item (no recipe) is not drawn as unavailable.
			Assert.False(Object.FindObjectsOfType<UIShopItem>().First(r => r.TitleLabel.text == "Knife").UnavailableStateOverlay.Visible);
			// Knife (item 101) count before buying, so the refusal is checked as no change and the
			// purchase as exactly one more.
			int knives = player.Inventory.GetTotalAmount(101);

			Run("click ItemPrefab0/ActionButton", "wait 1");
			Assert.Contains("UIMessageBox/MessageLabel: Not enough money.", Screen());
			// No bank tab in the base's shop: the box closes, the list stays.
			Run("click UIMessageBox/RightButton", "wait 1");
			Assert.Contains("ShopWindow/HeaderLabel: Weapons", Screen());
			Assert.Equal(knives, player.Inventory.GetTotalAmount(101));

			// Gold is asserted at 60 after the price of 40, so the new player starts with no money
			// and in-game money is counted in the account's Gold.
			player.PlayerData.AddMoney(Item.CurrencyTypes.Ingame, 100);
			Run("click ItemPrefab0/ActionButton", "wait 1");
			Assert.Equal(60, player.Account.Gold);
			Assert.Equal(knives + 1, player.Inventory.GetTotalAmount(101));
		}

		[Fact]
		public void AnEvacuationItemOnTheBeltTakesThePlayerToTheBaseUntilItExpires()
		{
			Player player = StartStoryGame();
			Item evacuation = GiveVIPItem(player, VIPItem.VIPTypes.Evacuate);
			// Marked as expired, the item in belt slot #3 does nothing when tapped, and the map
			// stays loaded.
			evacuation.HasExpired = true;
			Run("click SlotButtonPrefab#3", "wait 4");
			Assert.Equal("story_map", Application.loadedLevelName);

			evacuation.HasExpired = false;
			Run("click SlotButtonPrefab#3", "wait 4");
			// Once the item is live again, the same tap loads the base without counting a death.
			Assert.Equal(GameClient.PURGATORY_SCENE, Application.loadedLevelName);
			Assert.NotNull(BaseModeController.Instance);
			Assert.Equal(0, GlobalPlayerData.S.DeathsCount);
		}

		[Fact]
		public void TurningDownAResurrectionGoesOnToTheDeathBox()
		{
			Player player = StartStoryGame();
			GiveVIPItem(player, VIPItem.VIPTypes.Resurrect);
			// With a resurrection item on the belt, the fatal fall first opens a message box, and
			// its Die button turns the offer down.
			FPSPlayer.Instance.ApplyDamage(null, 500f, DamageType.NOTYPE, DeathReason.FALL, false);
			Run("wait 1");
			ClickLabeled("UIMessageBox", "Die");
			Run("wait 2");
			Assert.Contains("window DeathWindow", Screen());
			Assert.Equal(1, GlobalPlayerData.S.DeathsCount);
		}
	}
}
