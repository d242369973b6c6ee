/*
 * Plays a story game past its tutorial and checks that constructions, crafted items, quarry drops,
 * tasks and store offers are reached through the UI. The helpers open Store tabs by icon, tap
 * craft rows by title, stand stations at a fixed spot, place and build placeholders, and walk the
 * quarry grid. Most tests begin with FinishTutorial. Build assumes the placeholder left by
 * PlacePlaceholder is the only one.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each item, recipe and offer a job needs is had in play: from a new story game,
	/// its tutorial done as a new user does it.
	/// </summary>
	public class SourcesJobTests : StoryGameTest
	{
		const int Jacket = 201, SleepingBag = 203, Grenade = 106, Silencer = 107, Workbench = 404, Anvil = 405;
		const int Berries = 301, Firewood = 402, Branch = 501, Stone = 502, ScrapMetal = 503, Cloth = 504, CookedMeat = 303;

		/// <summary>
		/// The tutorial's two quests done (firewood, then a cooked meal) and their messages read; the
		/// den's wolves, who would come for a player who stays at work, gone.
		/// </summary>
		static void FinishTutorial()
		{
			// The wolves are destroyed first, so long waits at work do not end in attacks.
			foreach (BetterAI wolf in Object.FindObjectsOfType<BetterAI>())
				Object.Destroy(wolf.gameObject);
			// Two firewood complete the first quest and one cooked meat the second. The messages
			// are read between them so the next quest can open.
			PickUp(Firewood, 2);
			ReadMessages();
			PickUp(CookedMeat, 1);
			ReadMessages();
			Assert.True(Player.PlayerData.IsTutorialOver);
		}

		/// <summary>The messages and windows that quests open, each read (tapped away) as it comes, till none comes for three seconds.</summary>
		static void ReadMessages()
		{
			// Each pass waits a second and dumps the screen. An info box or level-up window is
			// dismissed; any other pass adds to quiet. The loop ends after three such passes.
			for (int quiet = 0; quiet < 3; )
			{
				string screen = Run("wait 1", "show");
				if (screen.Contains("window UIInfoBox\n"))
					Run("click UIInfoBox/ActionButton");
				else if (screen.Contains("window LevelUpWindow\n"))
					Run("click LevelUpWindow/CloseButton");
				else
					quiet++;
			}
		}

		/// <summary>The Store opened on the tab of that icon.</summary>
		static void OpenStoreTab(string icon)
		{
			Run("click StoreButton", "wait 1");
			// The tab is the shown check button whose DynamicIcon equals the given icon name.
			Tap(Shown<UICheckButton>(b => b.DynamicIcon, icon));
		}

		/// <summary>Taps the Craft button of the Store's row of that title.</summary>
		static void Craft(string title)
		{
			// The row is the shown shop item whose title label reads the given title, and its
			// action button is tapped.
			Tap(Shown<UIShopItem>(r => r.TitleLabel.text, title).ActionButton);
		}

		/// <summary>A station of that item standing 3 m before the player, as a finished build sets it.</summary>
		static void PlaceStation(int itemID)
		{
			Item item = ShopsManager.S.GetAnyShopItem(itemID).Clone();
			GameObject go = (GameObject)Object.Instantiate(Resources.Load<GameObject>(item.PrefabName));
			// The station always stands at 0, 0, 3, and half a second lets it settle before use.
			go.transform.position = new Vector3(0f, 0f, 3f);
			item.Construct(go);
			Run("wait 0.5");
		}

		/// <summary>The construction of that title placed from the construction tab, and the player at its placeholder.</summary>
		static void PlacePlaceholder(string title)
		{
			OpenStoreTab("constructionYard");
			Craft(title);
			Run("wait 1.5");
			// A turret's place is chosen by hand, then confirmed.
			if (PlaceholderPlacementController.Instance != null)
				Run("click ConfirmPlacementButton", "wait 0.5");
			Vector3 place = ConstructionPlaceholderTrigger.AllPlaceholders.Single().transform.position;
			Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "move Player {0} 1 {1}", place.x, place.z), "wait 0.5");
		}

		static void TapShortcut(UICraftShortcutButton.SpecialTypes type)
		{
			// Takes the first visible shortcut button of the given special type.
			Tap(Object.FindObjectsOfType<UICraftShortcutButton>().First(b => b.Visible && b.SpecialType == type));
		}

		/// <summary>The recipe's construction, of that title, placed from the construction tab and built, its ingredients taken from the inventory.</summary>
		static void Build(RecipeData recipe, string title)
		{
			PlacePlaceholder(title);
			TapShortcut(UICraftShortcutButton.SpecialTypes.BUILD_BUTTON);
			// Waits the recipe's craft time plus one second of slack.
			Run("wait " + (recipe.ActualCraftTime + 1f));
		}

		/// <summary>
		/// Pairs recipe IDs 8 to 19 with construction items 404 to 415.
		/// </summary>
		[Theory]
		[InlineData(8, 404)]
		[InlineData(9, 405)]
		[InlineData(10, 406)]
		[InlineData(11, 407)]
		[InlineData(12, 408)]
		[InlineData(13, 409)]
		[InlineData(14, 410)]
		[InlineData(15, 411)]
		[InlineData(16, 412)]
		[InlineData(17, 413)]
		[InlineData(18, 414)]
		[InlineData(19, 415)]
		public void EachConstructionIsPlacedFromTheConstructionTabAndBuilt(int recipeID, int itemID)
		{
			FinishTutorial();
			RecipeData recipe = RecipesManager.S[recipeID];
			foreach (var ingredient in recipe.RequiredIngredientsMap)
				PickUp(ingredient.Key, ingredient.Value);
			// Keys and Values of the map share one order, so Zip pairs each held amount with its
			// use. After the build, each ingredient must have dropped by exactly the recipe's
			// amount.
			int[] had = recipe.RequiredIngredientsMap.Keys.Select(Player.Inventory.GetTotalAmount).ToArray();
			Build(recipe, ShopsManager.S.GetAnyShopItem(itemID).Title);

			Assert.Contains(Object.FindObjectsOfType<Construction>(), c => c.ItemID == itemID);
			Assert.Empty(ConstructionPlaceholderTrigger.AllPlaceholders);
			Assert.Equal(had.Zip(recipe.RequiredIngredientsMap.Values, (amount, used) => amount - used), recipe.RequiredIngredientsMap.Keys.Select(Player.Inventory.GetTotalAmount));
		}

		[Fact]
		public void APartFilledPlaceholderCancelledGivesItsIngredientsBackAndGoes()
		{
			FinishTutorial();
			PickUp(Stone, 2);
			// Two stones go into the Workbench placeholder and leave the inventory. The message
			// box that follows is closed with its right button.
			PlacePlaceholder("Workbench");
			TapShortcut(UICraftShortcutButton.SpecialTypes.BUILD_BUTTON);
			Assert.Equal(0, Player.Inventory.GetTotalAmount(Stone));
			Run("wait 1", "click UIMessageBox/RightButton", "wait 1");

			TapShortcut(UICraftShortcutButton.SpecialTypes.BUILD_CANCEL_BUTTON);
			Run("wait 1");
			// Cancelling returns both stones and removes the placeholder.
			Assert.Equal(2, Player.Inventory.GetTotalAmount(Stone));
			Assert.Empty(ConstructionPlaceholderTrigger.AllPlaceholders);
		}

		[Fact]
		public void ABuiltGardenYieldsBerriesToThePlayerInItOnceItsPeriodEnds()
		{
			FinishTutorial();
			RecipeData recipe = RecipesManager.S[19];
			foreach (var ingredient in recipe.RequiredIngredientsMap)
				PickUp(ingredient.Key, ingredient.Value);
			Build(recipe, "Garden bed");
			SpawnerConstruct garden = Object.FindObjectOfType<SpawnerConstruct>();
			int berries = Player.Inventory.GetTotalAmount(Berries);

			Run("wait 15");
			// After 15 s no berries have come yet.
			Assert.Equal(berries, Player.Inventory.GetTotalAmount(Berries));
			// The player sleeps in it through the rest of its period.
			DayController.S.SleepHours(Mathf.CeilToInt((garden.SpawnPeriod - 15f) * 24f / DayController.S.DayLength));
			Run("wait 0.5");
			Assert.True(Player.Inventory.GetTotalAmount(Berries) > berries);
		}

		[Fact]
		public void AWorkbenchRecipeIsRefusedAwayFromTheWorkbenchAndMadeBesideIt()
		{
			FinishTutorial();
			PickUp(Cloth, 4);
			PlaceStation(Workbench);
			// The workbench stands at 0, 0, 3. From z -5 the craft is refused with a message, and
			// no jacket appears after 16 s. From z 2 it is made in 17 s and uses all 4 cloth.
			Run("move Player 0 1 -5", "wait 0.5");
			OpenStoreTab("workbench");
			Assert.Contains("UIMessageBox/MessageLabel: This needs a Workbench.\n", Run("show"));
			Run("click UIMessageBox/LeftButton", "wait 1");
			Craft("Jacket");
			Run("wait 16", "click ShopWindow/CloseButton", "wait 1");
			Assert.Null(Player.Inventory.GetItemsByID(Jacket));

			Run("move Player 0 1 2", "wait 0.5");
			OpenStoreTab("workbench");
			Craft("Jacket");
			Run("wait 17");
			Assert.Equal(1, Player.Inventory.GetTotalAmount(Jacket));
			Assert.Equal(0, Player.Inventory.GetTotalAmount(Cloth));
		}

		[Fact]
		public void TheAnvilHammersAGrenadeInTheQuickTimeWindowAndMakesASilencer()
		{
			FinishTutorial();
			PickUp(ScrapMetal, 4);
			PickUp(Stone, 1);
			PickUp(Cloth, 1);
			PlaceStation(Anvil);
			// Crafting the grenade opens the quick-time window, and its label names the item. Left
			// untapped, the craft still ends with the grenade within 25 s.
			Run("move Player 0 1 2", "wait 0.5");
			OpenStoreTab("anvil");
			Craft("Grenade");
			Run("wait 1");
			Assert.Contains("QTEController/CraftedItemLabel: Crafted: Grenade\n", Run("show"));
			// The taps missed, the craft goes on to its end.
			Run("wait 25");
			Assert.Equal(1, Player.Inventory.GetTotalAmount(Grenade));

			OpenStoreTab("anvil");
			Craft("Pistol silencer");
			Run("wait 17");
			// The silencer crafted afterwards must be a silencer modifier, and the two crafts
			// together use all 4 scrap metal.
			Assert.Equal(WeaponModifierItem.Types.SILENCER, ((WeaponModifierItem)Player.Inventory.GetItemsByID(Silencer).Single()).ModifierType);
			Assert.Equal(0, Player.Inventory.GetTotalAmount(ScrapMetal));
		}

		/// <summary>A wolf of the map's kind standing on the ground that far before the player's eyes.</summary>
		static CharacterDamage WolfBefore(float distance)
		{
			Transform eyes = FPSPlayer.Instance.mainCamTransform;
			GameObject wolf = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Monsters/Wolf"));
			// The wolf stands at ground level (y 0), the given distance along the camera's forward
			// direction.
			Vector3 place = eyes.position + eyes.forward * distance;
			wolf.transform.position = new Vector3(place.x, 0f, place.z);
			return wolf.GetComponent<CharacterDamage>();
		}

		[Fact]
		public void OnceTheTutorialIsOverAGrenadeIsThrownFromTheHudAndHurtsWhatIsNear()
		{
			// Before the tutorial ends, the throwable button is hidden. Afterwards, one grenade
			// shows its icon.
			Assert.False(HUD.Instance.ThrowableButtons[0].Visible);
			FinishTutorial();
			PickUp(Grenade, 1);
			Assert.Contains("HUD/ThrowableButton/Icon: grenade\n", Run("show"));
			CharacterDamage near = WolfBefore(13f), far = WolfBefore(25f);
			Run("click ThrowableButton", "wait 0.1");
			Assert.Equal(0, Player.Inventory.GetTotalAmount(Grenade));
			// Both wolves start with 60 HP, the near one 13 m away and the far one 25 m away. The
			// throw takes the grenade at once, and within 3 s only the near wolf is hurt while the
			// player is not.
			Assert.Equal(60f, near.hitPoints);

			Run("wait 3");
			Assert.True(near.hitPoints < 60f);
			Assert.Equal(60f, far.hitPoints);
			Assert.Equal(Player.PlayerData.MaxHP, Player.PlayerData.HP);
		}

		[Fact]
		public void ACancelledSleepingBagGivesSomeOfItsIngredientsBackAndAFinishedOneIsHad()
		{
			FinishTutorial();
			PickUp(Cloth, 3);
			PickUp(Branch, 2);
			OpenStoreTab("recipes");
			Craft("Sleeping bag");
			Run("wait 1", "click CraftCancelButton", "wait 1");
			// Cancelling one second in returns between 1 and 5 of the 3 cloth and 2 branches, and
			// makes no bag.
			int back = Player.Inventory.GetTotalAmount(Cloth) + Player.Inventory.GetTotalAmount(Branch);
			Assert.InRange(back, 1, 5);
			Assert.Null(Player.Inventory.GetItemsByID(SleepingBag));

			// Both ingredients are topped back up to 3 and 2 before the full craft, which yields
			// one bag after 17 s.
			PickUp(Cloth, 3 - Player.Inventory.GetTotalAmount(Cloth));
			PickUp(Branch, 2 - Player.Inventory.GetTotalAmount(Branch));
			OpenStoreTab("recipes");
			Craft("Sleeping bag");
			Run("wait 17");
			Assert.Equal(1, Player.Inventory.GetTotalAmount(SleepingBag));
		}

		/// <summary>The player walks the quarry (10 m square south-west of the landing place) in 2 m steps, picking up what lies there.</summary>
		static void WalkTheQuarry()
		{
			// Covers x and z from -25 to -15 in steps of 2, which makes 6 × 6 = 36 stops of 0.3 s
			// each.
			for (int x = -25; x <= -15; x += 2)
				for (int z = -25; z <= -15; z += 2)
					Run("move Player " + x + " 1 " + z, "wait 0.3");
		}

		[Fact]
		public void ASanctuaryIsBuiltFromWhatTheQuarryYieldsAndShelters()
		{
			FinishTutorial();
			WalkTheQuarry();
			// The walk must yield at least 10 stone and 5 scrap metal, as the sanctuary below is
			// built from them.
			Assert.True(Player.Inventory.GetTotalAmount(Stone) >= 10);
			Assert.True(Player.Inventory.GetTotalAmount(ScrapMetal) >= 5);

			Run("move Player 0 1 0", "wait 1");
			OpenStoreTab("constructionYard");
			Craft("Sanctuary");
			Run("wait 1.5", "move Player 0 1 3", "wait 0.5");
			Tap(Object.FindObjectsOfType<UICraftShortcutButton>().First(b => b.Visible && b.SpecialType == UICraftShortcutButton.SpecialTypes.BUILD_BUTTON));
			// Thirty-one seconds after the build button is tapped the sanctuary stands, and at 1.5
			// m the player counts as near it.
			Run("wait 31");
			Assert.NotNull(Object.FindObjectOfType<Sanctuary>());
			Run("move Player 0 1 1.5", "wait 0.5");
			Assert.True(Player.PlayerData.IsNearSanctuary);

			// It shelters from the outburst (day 2, noon).
			Player.PlayerData.Day = 2;
			// Uses SetClock's formula for day 2, one minute before noon past the start. Five
			// seconds later the outburst is on, yet HP stays at 100.
			Player.PlayerData.GameTime = 2 * DayController.MinutesPerDay + (DayController.S.StartTime + 12f - 1f / 60f) * 60f;
			Run("wait 5");
			Assert.True(OutburstController.S.IsInOutburst);
			Assert.Equal(100f, FPSPlayer.Instance.hitPoints);
		}

		static int QuarryPickups()
		{
			// Counts pickups within 5 m on both axes of -20, -20, which is the quarry square the
			// walk covers.
			return Object.FindObjectsOfType<PickupObject>().Count(p => Mathf.Abs(p.transform.position.x + 20f) <= 5f && Mathf.Abs(p.transform.position.z + 20f) <= 5f);
		}

		[Fact]
		public void TheQuarryYieldsAgainEachMorning()
		{
			for (int morning = 0; morning < 2; morning++)
			{
				Assert.True(QuarryPickups() >= 27);
				WalkTheQuarry();
				Assert.Equal(0, QuarryPickups());

				// The player leaves the quarry first, so the new pickups are not collected before
				// they are counted. The clock then jumps to 7.9 hours into the next day, and the
				// summary window shown after ten seconds is closed.
				Run("move Player 30 1 30");
				Player.PlayerData.GameTime = (Player.PlayerData.Day + 1) * DayController.MinutesPerDay + 7.9f * 60f;
				Run("wait 10", "click SurvivalWindow/ActionButton", "wait 2");
			}
			Assert.True(QuarryPickups() >= 27);
		}

		[Fact]
		public void SalvagedScrapEarnsPlasm()
		{
			// Salvaging five scrap metal completes its task and brings the player's plasm to 50.
			PickUp(ScrapMetal, 5);
			Run("wait 1");
			Assert.Contains("InfoMessageLabel: Task completed: Salvage 5 pieces of scrap metal\n", Run("show"));
			Assert.Equal(50, Player.PlayerData.CurrentPlasm);
		}

		[Fact]
		public void TheVipServicesAreBoughtForSkillPointsAndLast()
		{
			FinishTutorial();
			GlobalPlayerData.S.SkillPoints = 6;
			OpenStoreTab("IAP");
			Tap(Shown<UIShopItem>(r => r.TitleLabel.text, "Evacuation for a day").ActionButton);
			Run("wait 1", "click UIMessageBox/RightButton", "wait 1");
			Tap(Shown<UIShopItem>(r => r.TitleLabel.text, "Resurrection for a day").ActionButton);
			Run("wait 1", "click UIMessageBox/RightButton", "wait 1");
			// Six points buy both day offers, each confirmed through its message box, and nothing
			// may be left. Points are zeroed before the asserts.
			int left = GlobalPlayerData.S.SkillPoints;
			GlobalPlayerData.S.SkillPoints = 0;

			Assert.Equal(0, left);
			foreach (VIPItem.VIPTypes type in new[] { VIPItem.VIPTypes.Evacuate, VIPItem.VIPTypes.Resurrect })
			{
				Item vip = Player.Inventory.GetItems(Item.Types.VIP, (int)type).Single();
				vip.CheckIfExpired();
				Assert.False(vip.HasExpired);
			}
			// The evacuation goes on the belt, where a tap uses it.
			Item evacuation = Player.Inventory.GetItems(Item.Types.VIP, (int)VIPItem.VIPTypes.Evacuate).Single();
			// The evacuation must sit in one of the seven belt slots that start at BELT_ITEM_1.
			Assert.Contains(Enumerable.Range(0, 7), i => Player.InventorySlots.GetItemForSlot((int)InventorySlots.ItemSlotsEquipmentIndex.BELT_ITEM_1 + i) == evacuation);
		}

		[Fact]
		public void TheLoadingScreenShowsATipOfTheDay()
		{
			Run("click SettingsButton", "wait 1", "click ReturnToMenuButton", "wait 1", "click UIMessageBox/RightButton");
			string screen = "";
			// Polls up to 30 times, 0.04 s apart, until the tip shows during the menu load.
			for (int i = 0; i < 30 && !screen.Contains("TipLabel"); i++)
				screen = Run("wait 0.04", "show");
			Assert.Contains("LoadingScreen/TipHeaderLabel: Tip of the day\n", screen);
			// The tip must start with a capital letter.
			Assert.Matches("LoadingScreen/TipLabel: [A-Z].+\n", screen);
		}

		[Fact]
		public void TheStoryMapsBoardOffersContractsThere()
		{
			System.Collections.Generic.List<TaskData> offers = new System.Collections.Generic.List<TaskData>();
			// Offers are collected through offers.Add. Location 0 must yield three offers, each
			// placed at location 0.
			Player.RefreshContractBoard(0, offers.Add, null);
			Assert.Equal(3, offers.Count);
			Assert.All(offers, task => Assert.Equal(0, task.LocationID));
		}
	}
}
