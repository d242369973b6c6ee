/*
 * Plays a new story game's world through the start's text commands and the game's own components:
 * walking, weapons, constructions, gathering, pickups, fishing, wolves, spawn zones, anomalies,
 * explosions and area triggers. The constructor loads the first scene, starts the story and
 * dismisses the intro and the info box, so each test begins in the same fresh game. Small helpers
 * stand in for play. Items come from the shop data into the inventory, weapons are equipped and
 * taken in hand, and bodies, constructions and map prefabs are instantiated at fixed spots around
 * the player. Each test then advances time with wait commands and reads back positions, hit
 * points, inventory counts and statistics.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The world's jobs after a new story game, as the start plays them.
	/// </summary>
	public class WorldJobTests : GameTest
	{
		public WorldJobTests()
		{
			Engine.LoadScene(Host.Program.FirstScene);
			Engine.Frame();
			// Row 0 of the menu starts the story. Five seconds let the scene load before the
			// intro's and info box's buttons are clicked.
			Run("click StatesListView/ItemPrefab0", "click LeftButton", "wait 5", "click StoryIntroWindow/ActionButton", "click UIInfoBox/ActionButton", "wait 1");
		}

		static Player player { get { return GameClient.player; } }
		static Transform body { get { return FPSPlayer.Instance.CachedTransform; } }

		static void Press(string key, int frames)
		{
			// Sends "key <key>" once per count, each as its own Run call.
			for (int i = 0; i < frames; i++)
				Run("key " + key);
		}

		/// <summary>A shop's item given to the player, as a pickup or a purchase gives it.</summary>
		static T Give<T>(int id, int amount = 1) where T : Item
		{
			// The last entry GetItemsByID returns for that ID is taken as the item just given and
			// cast to T.
			player.Inventory.AddClonedItem(ShopsManager.S.GetAnyShopItem(id).Clone(), amount);
			List<Item> items = player.Inventory.GetItemsByID(id);
			return (T)items[items.Count - 1];
		}

		/// <summary>Equips a weapon and takes it in hand, as the HUD's weapon selector does.</summary>
		static void Wield(WeaponItem weapon)
		{
			// The weapon first goes into the equipment slot for its type and is then made current;
			// the half-second wait passes before any test presses a key.
			player.InventorySlots.InsertItem(weapon, player.InventorySlots.GetSlotID(weapon.EquipmentType), true);
			player.InventorySlots.SetWeapon(weapon);
			Run("wait 0.5");
		}

		/// <summary>A creature's body in front of the player's eyes.</summary>
		static CharacterDamage Creature(float distance)
		{
			Transform eyes = FPSPlayer.Instance.mainCamTransform;
			GameObject go = new GameObject("Creature");
			// Along the camera's forward at the given distance, the box collider sits where a
			// swing or shot from the eyes is aimed. ID 1 is the mob ID that the kill statistics
			// count.
			go.transform.position = eyes.position + eyes.forward * distance;
			go.AddComponent<BoxCollider>();
			CharacterDamage creature = go.AddComponent<CharacterDamage>();
			creature.ID = 1;
			return creature;
		}

		[Fact]
		public void TheMovementKeysWalkThePlayerOnTheGround()
		{
			Vector3 start = body.position;
			Press("W", 30);
			Press("D", 15);
			Run("wait 1");

			Vector3 walked = body.position - start;
			// Thirty presses of W and fifteen of D, then a second's wait, move the player about
			// 3.5–4.1 m along z and 1.6–2.1 m along x, staying within 5 cm of the ground's height.
			Assert.InRange(walked.z, 3.5f, 4.1f);
			Assert.InRange(walked.x, 1.6f, 2.1f);
			Assert.InRange(walked.y, -0.05f, 0.05f);
		}

		[Fact]
		public void AKnifeSwingHurtsACreatureAndWearsTheKnife()
		{
			WeaponItem knife = (WeaponItem)player.Inventory.GetItemsByID(101)[0];
			Wield(knife);
			CharacterDamage creature = Creature(1.5f);

			Run("key Mouse0", "wait 1");

			// One knife swing takes 25 hit points, leaving 75 of 100, and brings the knife's
			// durability below 1.
			Assert.Equal(75f, creature.hitPoints);
			Assert.True(knife.Durability < 1f);
		}

		[Fact]
		public void APistolReloadsFromItsAmmoAndShootsAFarCreatureDead()
		{
			Wield(Give<WeaponItem>(102));
			Item ammo = Give<Item>(103, 10);
			CharacterDamage creature = Creature(30f);

			// Five shots 2.5 s apart spend 8 of the 10 rounds, leaving 2, and kill the body 30 m
			// off. Unity's == null is true once its object is destroyed.
			for (int i = 0; i < 5; i++)
				Run("key Mouse0", "wait 2.5");

			Assert.True(creature == null);
			Assert.Equal(2, ammo.Amount);
			Assert.Equal(1, player.PlayerStatistics.TotalMobsKilled);
		}
	
		/// <summary>Clicks the HUD's craft shortcut of that kind, as a tap on it does.</summary>
		static void ClickShortcut(UICraftShortcutButton.SpecialTypes type)
		{
			// Only a visible shortcut of that kind is clicked; First throws if none is shown.
			UICraftShortcutButton button = Object.FindObjectsOfType<UICraftShortcutButton>().First(b => b.Visible && b.SpecialType == type);
			UICamera.Click(button.gameObject);
			Engine.Frame();
		}

		/// <summary>
		/// A construction recipe's placeholder set before the player, who stands at it and builds it
		/// with the HUD's build shortcut; the construction stands there once its time is up.
		/// </summary>
		static T Build<T>(int recipeID) where T : Construction
		{
			RecipeData recipe = RecipesManager.S[recipeID];
			// The test fails at once if the placeholder cannot be set. The player then steps to z
			// 1.5, by it, presses the build shortcut and waits one second past the recipe's craft
			// time.
			Assert.True(player.BuildConstructionPlaceholder(ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID), recipe));
			Run("wait 1.5", "move Player 0 1 1.5", "wait 0.5");
			ClickShortcut(UICraftShortcutButton.SpecialTypes.BUILD_BUTTON);
			Run("wait " + (recipe.ActualCraftTime + 1f));
			return Object.FindObjectOfType<T>();
		}

		[Fact]
		public void ACampfireIsBuiltFromItsPlaceholderBurnsOnFuelCooksAndBurnsDownTillFedAgain()
		{
			// The den's wolves would come for a player who stands by the fire for five minutes.
			foreach (BetterAI wolf in Object.FindObjectsOfType<BetterAI>())
				Object.Destroy(wolf.gameObject);
			Give<Item>(402, 4);
			Give<Item>(502, 3);
			Campfire campfire = Build<Campfire>(2);
			Assert.True(campfire.IsActive);
			Assert.True(player.PlayerData.IsAroundCamp);
			// Four of item 402 and three of item 502 cover recipe 2. Building the campfire uses up
			// all the 502, and the player counts as around camp.
			Assert.Equal(0, player.Inventory.GetTotalAmount(502));

			float ttl = campfire.TTL;
			Run("click CampfireFuelGroup/CampfireFuelButtonPrefab");
			// One click on the fuel button adds 30 seconds to the fire's TTL.
			Assert.Equal(ttl + 30f, campfire.TTL, 0);

			Give<Item>(302);
			bool error = false;
			RecipeData cooking = RecipesManager.S[4];
			Item meat = ShopsManager.S.GetAnyShopItem(303);
			// Cooking goes through recipe 4 with item 302 given as its ingredient. After the craft
			// time the player has one 303 and no 302.
			player.BuyItem(ShopsManager.S.GetShopData(ShopsManager.S.GetItemShopDataID(303)), meat, cooking, 1, ref error);
			Run("wait " + (cooking.ActualCraftTime + 1f));
			Assert.Equal(1, player.Inventory.GetTotalAmount(303));
			Assert.Equal(0, player.Inventory.GetTotalAmount(302));

			// Waiting out the whole TTL puts the fire out; one more fuel click lights it again.
			Run("wait " + campfire.TTL);
			Assert.False(campfire.IsActive);
			Run("click CampfireFuelGroup/CampfireFuelButtonPrefab");
			Assert.True(campfire.IsActive);
		}
	
		/// <summary>A construction of that item standing 3 m before the player, as a finished build sets it.</summary>
		static T Place<T>(int itemID) where T : Construction
		{
			Item item = ShopsManager.S.GetAnyShopItem(itemID).Clone();
			// The item's prefab is loaded by its PrefabName, set at (0, 0, 3), and passed to
			// item.Construct.
			GameObject go = (GameObject)Object.Instantiate(Resources.Load<GameObject>(item.PrefabName));
			go.transform.position = new Vector3(0f, 0f, 3f);
			item.Construct(go);
			return go.GetComponent<T>();
		}

		[Theory]
		[InlineData(404, RecipeData.Types.WORKBENCH)]
		[InlineData(405, RecipeData.Types.ANVIL)]
		[InlineData(406, RecipeData.Types.METAL_WORKBENCH)]
		[InlineData(407, RecipeData.Types.POT_STILL)]
		[InlineData(408, RecipeData.Types.FUMATORY)]
		[InlineData(409, RecipeData.Types.STOVE)]
		[InlineData(410, RecipeData.Types.FIREPLACE)]
		public void AStationsRecipesCanBeMadeWhileThePlayerStandsAtIt(int itemID, RecipeData.Types recipeType)
		{
			Place<Construction>(itemID);
			Run("wait 0.5");
			// The station stands at z 3. From the starting spot the player is not near it, at z 2
			// (1 m off) the player is near, and at z -5 (8 m off) not.
			Assert.False(player.IsPlayerNearRequiredConstruction(recipeType));

			Run("move Player 0 1 2", "wait 0.5");
			Assert.True(player.IsPlayerNearRequiredConstruction(recipeType));

			Run("move Player 0 1 -5", "wait 0.5");
			Assert.False(player.IsPlayerNearRequiredConstruction(recipeType));
		}

		[Fact]
		public void ASanctuaryIsBuiltFromItsPlaceholderAndShelters()
		{
			// Ten of item 502 and five of item 503 supply recipe 6, the sanctuary.
			Give<Item>(502, 10);
			Give<Item>(503, 5);
			Build<Sanctuary>(6);
			Assert.True(player.PlayerData.IsNearSanctuary);
		}

		[Fact]
		public void ATurretShootsTheNearestCreatureInRange()
		{
			Place<Turret>(411);
			CharacterDamage near = Creature(3f), far = Creature(30f);
			// With both bodies on layer 13, only the one at 3 m is hit in 2.5 s: 60 damage leaves
			// it 40, while the one at 30 m keeps 100.
			near.gameObject.layer = far.gameObject.layer = 13;
			Run("wait 2.5");
			Assert.Equal(40f, near.hitPoints);
			Assert.Equal(100f, far.hitPoints);
		}

		[Fact]
		public void ATrapCatchesEachPeriodWearsAndHandsItsCatchToThePlayer()
		{
			TrapTrigger trap = Place<TrapTrigger>(412);
			// After 61 seconds the trap holds at least one catch, and its durability reads 50.
			Run("wait 61");
			Assert.True(trap.TrapInstance.ItemsCount > 0);
			Assert.Equal(50, trap.TrapInstance.Durability);
			int carried = player.Inventory.ItemsCount;

			// Standing at z 2, 1 m from the trap at z 3, empties its catch into the inventory.
			Run("move Player 0 1 2", "wait 0.5");
			Assert.Equal(0, trap.TrapInstance.ItemsCount);
			Assert.True(player.Inventory.ItemsCount > carried);
		}

		[Fact]
		public void AWarehouseOpensAsStorageFromItsButton()
		{
			WarehouseTrigger warehouse = Place<WarehouseTrigger>(413);
			Run("move Player 0 1 1", "wait 0.5");
			// An empty result means the click on the warehouse's 3D button went through without an
			// error message.
			Assert.Equal("", Run("click ThreeDimensionalLabelsPanel/ThreeDimensionalButtonPrefab/Button", "wait 1"));
			Assert.Same(warehouse.Warehouse, InventoryWindow.CurrentWarehouse);
			Assert.NotNull(UIWindowsManager.GetOpenedWindow<InventoryWindow>());
		}

		[Fact]
		public void ASimpleConstructionActivatesOnceThePlayerStaysItsTime()
		{
			SimpleConstruction tent = Place<SimpleConstruction>(414);
			// With a 3 s activation time, two stays of 2 s broken by a step away do not add up.
			// 1.5 s more in the second stay, 3.5 s in all, activates the tent.
			tent.ActivationTime = 3f;
			Run("move Player 0 1 2", "wait 2", "move Player 0 1 -5", "wait 0.5", "move Player 0 1 2", "wait 2");
			Assert.False(tent.IsActivated);
			Run("wait 1.5");
			Assert.True(tent.IsActivated);
		}

		/// <summary>The map's tree (x 10) or bush (x 15) south-east of the landing place, the player 2 m before it with the knife in hand.</summary>
		static T Approach<T>(float x) where T : EntityController
		{
			Wield((WeaponItem)player.Inventory.GetItemsByID(101)[0]);
			Run("move Player " + x + " 1 -12", "wait 0.5");
			return Object.FindObjectOfType<T>();
		}

		[Fact]
		public void AChoppedTreeFallsThenLeavesItsLootAndGoes()
		{
			TreeController tree = Approach<TreeController>(10f);

			Run("key Mouse0", "wait 1");
			// Each knife swing takes 25 hit points, and the health bar reads HP / MaxHP.
			Assert.Equal(tree.MaxHP - 25f, tree.HP);
			Assert.Contains("TargetHealthBarLabel: " + tree.HP + " / " + tree.MaxHP, Run("show"));
			Run("key Mouse0", "wait 1", "key Mouse0", "wait 1", "key Mouse0", "wait 0.3");
			// Layer 29 is the tree's layer 0.3 s after the fourth swing, while it is still there,
			// and it already counts as chopped.
			Assert.Equal(29, tree.gameObject.layer);
			Assert.Equal(1, player.PlayerStatistics.TotalChoppedTrees);

			int branches = player.Inventory.GetTotalAmount(501);
			Run("wait 1");
			Assert.True(tree.IsDisposed);
			// A second later the tree is disposed; walking to x 10, z -10 collects at least three
			// more of item 501 from where it stood.
			Run("move Player 10 1 -10", "wait 0.5");
			Assert.True(player.Inventory.GetTotalAmount(501) >= branches + 3);
		}

		[Fact]
		public void ABushGivesItsHitDropOnceThenVanishesLeavingLoot()
		{
			FarmingController bush = Approach<FarmingController>(15f);
			EntityIndicator indicator = bush.GetComponent<EntityIndicator>();
			// Before any hit, both of the bush's indicators show.
			Assert.True(indicator.Indicator.activeSelf && indicator.AdditionalIndicator.activeSelf);
			int carried = player.Inventory.GetTotalAmount(301);

			Run("key Mouse0", "wait 1");
			int afterFirstHit = player.Inventory.GetTotalAmount(301);
			Assert.True(afterFirstHit > carried);
			// The first hit's drop of item 301 turns the additional indicator off, and a second
			// hit gives no more.
			Assert.False(indicator.AdditionalIndicator.activeSelf);
			Run("key Mouse0", "wait 1");
			Assert.Equal(afterFirstHit, player.Inventory.GetTotalAmount(301));

			// The third hit destroys the bush, and the player standing there ends up with more 301
			// than after the first hit.
			Run("key Mouse0", "wait 1");
			Assert.True(bush.IsDisposed);
			Assert.Equal(1, player.PlayerStatistics.TotalDestroyedBushes);
			Assert.True(player.Inventory.GetTotalAmount(301) > afterFirstHit);
		}
	
		/// <summary>A pickup of the map lying 1 m before the player (automatic pickup off).</summary>
		static T Drop<T>(string prefab) where T : PickupObject
		{
			// Automatic pickup is turned off so each item stays until the HUD's pickup button is
			// clicked.
			GlobalPlayerData.S.Settings.AutoLootPickup = false;
			GameObject go = (GameObject)Object.Instantiate(Resources.Load<GameObject>(prefab));
			go.transform.position = new Vector3(0f, 0.1f, 1f);
			return go.GetComponent<T>();
		}

		[Fact]
		public void ThePickupButtonTakesTheNearestItemLootBagAndArtifact()
		{
			PickupObject berries = Drop<PickupObject>("Pickups/Pickups/Berries");
			Item item = ShopsManager.S.GetAnyShopItem(301).Clone();
			item.Amount = 2;
			berries.SetItemData(item);
			int had = player.Inventory.GetTotalAmount(301);
			// Each click takes the one pickup lying there: two berries, then a loot bag whose drop
			// list 1 adds items, then artifact 701. Each taken pickup's object is destroyed.
			Run("wait 0.5", "click HUD/LootPickupButton", "wait 0.1");
			Assert.Equal(had + 2, player.Inventory.GetTotalAmount(301));
			Assert.True(berries == null);

			LootPickup bag = Drop<LootPickup>("Pickups/LootBag");
			bag.DropListID = 1;
			int carried = player.Inventory.ItemsCount;
			Run("wait 0.5", "click HUD/LootPickupButton", "wait 0.1");
			Assert.True(player.Inventory.ItemsCount > carried);
			Assert.True(bag == null);

			ArtifactPickup artifact = Drop<ArtifactPickup>("Pickups/MoonStone");
			artifact.ArtId = 701;
			Run("wait 0.5", "click HUD/LootPickupButton", "wait 0.1");
			Assert.Equal(1, player.Inventory.GetTotalAmount(701));
			Assert.True(artifact == null);
		}
	
		[Fact]
		public void ARodCastAtAFishingSpotCatchesTheFishThatBites()
		{
			GameObject spot = new GameObject("FishingSpot");
			// Layer 4 is Unity's Water layer. With a 4 m box at z 10 and the bite delay fixed at 2
			// s, the slider is hidden one second after the cast and shown 2.5 s after it, and a
			// second click lands fish 307.
			spot.layer = 4;
			spot.transform.position = new Vector3(0f, 0.5f, 10f);
			spot.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
			FishController fish = spot.AddComponent<FishController>();
			fish.ItemID = 307;
			fish.MinBiteDelay = fish.MaxBiteDelay = 2f;
			Wield(Give<WeaponItem>(105));

			Run("key Mouse0", "wait 1");
			Assert.False(HUD.Instance.FishCatchingSlider.Visible);
			Run("wait 1.5");
			Assert.True(HUD.Instance.FishCatchingSlider.Visible);
			Run("key Mouse0", "wait 0.5");

			Assert.False(HUD.Instance.FishCatchingSlider.Visible);
			Assert.Equal(1, player.Inventory.GetTotalAmount(307));
			Assert.Equal(1, player.PlayerStatistics.TotalCaughtFishCount);
		}

		[Fact]
		public void NearATreeTheEquippedAxeIsTakenInHandAndPutAwayOnLeaving()
		{
			WeaponItem axe = Give<WeaponItem>(104);
			// The axe is only equipped, not made current, so weapon 0 stays in hand until the
			// player stands by the tree at x 10, z -12.
			player.InventorySlots.InsertItem(axe, player.InventorySlots.GetSlotID(axe.EquipmentType), true);
			TreeController tree = Object.FindObjectOfType<TreeController>();
			PlayerWeapons weapons = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>();
			Run("wait 1");
			Assert.Equal(0, weapons.currentWeapon);

			Run("move Player 10 1 -12", "wait 1");
			Assert.Equal("Axe", weapons.weaponOrder[weapons.currentWeapon].name);
			Run("key Mouse0", "wait 1");
			// An axe swing takes 40 hit points from the tree, against 25 for the knife.
			Assert.Equal(tree.MaxHP - 40f, tree.HP);

			Run("move Player 0 1 0", "wait 1");
			// Back at the origin, away from the tree, the hand returns to weapon 0.
			Assert.Equal(0, weapons.currentWeapon);
		}
	
		[Fact]
		public void TheDensWolvesSpawnHearSeeChaseBiteAndDie()
		{
			BetterAI[] wolves = Object.FindObjectsOfType<BetterAI>();
			// The den holds two or three wolves, each within 8 m of (-25, 0, 25) and idle at the
			// start.
			Assert.InRange(wolves.Length, 2, 3);
			foreach (BetterAI wolf in wolves)
			{
				Assert.InRange(Vector3.Distance(wolf.transform.position, new Vector3(-25f, 0f, 25f)), 0f, 8f);
				Assert.Equal(MobState.Idle, wolf.State);
			}

			BetterAI first = wolves[0];
			Vector3 behind = first.transform.position - first.transform.forward * 4f;
			// A sound 4 m behind the first wolf raises its aggression above 0.
			AI.OnHeardSound(new HeardSoundData(10f, behind, 10f, 10f, false));
			Assert.True(first.Agression > 0f);

			// The player comes up 5 m before the uneasy wolf's eyes (where the den's wolves wander depends on the map's spawns).
			Vector3 before = first.transform.position + first.transform.forward * 5f;
			// The invariant culture keeps a decimal point in the command whatever the machine's
			// locale.
			Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "move Player {0} 1 {1}", before.x, before.z));
			// Till the first bite: the pack's second biter would soon kill a player who waits longer.
			for (int second = 0; second < 12 && player.PlayerData.HP >= player.PlayerData.MaxHP; second++)
				Run("wait 1");
			// By the first bite, one wolf is attacking from within 3 m, and its body rests at a
			// height of 0.
			Assert.Contains(wolves, w => w.State == MobState.Attacking);
			Assert.True(player.PlayerData.HP < player.PlayerData.MaxHP);
			BetterAI biter = wolves.First(w => w.State == MobState.Attacking);
			Assert.InRange(Vector3.Distance(biter.transform.position, body.position), 0f, 3f);

			Assert.Equal(0f, biter.transform.position.y, 2);

			// The view turns to the biter's body, below the eyes, as a finger on the screen turns it.
			Wield((WeaponItem)player.Inventory.GetItemsByID(101)[0]);
			Transform eyes = FPSPlayer.Instance.mainCamTransform;
			Vector3 to = biter.transform.position + Vector3.up * 0.6f - eyes.position;
			// Each unit of the look command turns the view by Sensitivity × FrameTime degrees, so
			// the angles are divided by that; if the product is 0.5, a 30° yaw is sent as 60. The
			// aim is 0.6 m above the wolf's feet.
			float degreesPerUnit = FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent.Sensitivity * Engine.FrameTime;
			// Yaw is the signed shortest turn from the current heading to the wolf's bearing;
			// pitch is measured against the horizontal distance.
			float yaw = Mathf.DeltaAngle(eyes.eulerAngles.y, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
			float pitch = Mathf.Atan2(to.y, new Vector2(to.x, to.z).magnitude) * Mathf.Rad2Deg;
			Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "look {0} {1}", yaw / degreesPerUnit, pitch / degreesPerUnit));
			for (int swing = 0; swing < 3; swing++)
				Run("key Mouse0", "wait 1");
			// Three knife swings kill the biter and count one kill for its ID; its body is still
			// there a second later.
			Assert.True(biter.characterDamage.hitPoints <= 0f);
			Assert.Equal(1, player.PlayerStatistics.GetMobKillsCount(biter.characterDamage.ID));
			Run("wait 1");
			Assert.True(biter != null);
			// The player runs from the others while the body stays.
			Run("move Player 300 1 300", "wait " + (biter.BodyStayTime + 0.1f));
			Assert.True(biter == null);
		}
	
		static bool InZone(Vector3 position, Vector3 centre, float halfWidth)
		{
			// Compares x and z only, ignoring height: a half-width of 5 around (20, 20) takes x
			// and z each from 15 to 25.
			return Mathf.Abs(position.x - centre.x) <= halfWidth && Mathf.Abs(position.z - centre.z) <= halfWidth;
		}

		[Fact]
		public void TheSpawnZonesPlaceLootObjectsAnArtifactAndAnAnomalyField()
		{
			// Artifacts and anything in the zone at (25, -25) are set aside. The rest must include
			// a loot bag and item 501, and each must lie in the zone at (20, 20) or (-20, -20), no
			// higher than 1.5 m.
			PickupObject[] pickups = Object.FindObjectsOfType<PickupObject>().Where(p => !(p is ArtifactPickup) && !InZone(p.transform.position, new Vector3(25f, 0f, -25f), 5f)).ToArray();
			Assert.Contains(pickups, p => p is LootPickup);
			Assert.Contains(pickups, p => p.GetItemData() != null && p.GetItemData().ID == 501);
			foreach (PickupObject pickup in pickups)
			{
				Assert.True(InZone(pickup.transform.position, new Vector3(20f, 0f, 20f), 5f) || InZone(pickup.transform.position, new Vector3(-20f, 0f, -20f), 5f));
				Assert.InRange(pickup.transform.position.y, 0f, 1.5f);
			}
			Assert.NotNull(Object.FindObjectOfType<BreakableObject>());
			Assert.NotNull(Object.FindObjectOfType<ExplosiveObject>());
			Assert.True(InZone(Object.FindObjectOfType<ArtifactPickup>().transform.position, new Vector3(25f, 0f, -25f), 5f));
			Assert.Contains(Object.FindObjectsOfType<LootPickup>(), p => InZone(p.transform.position, new Vector3(25f, 0f, -25f), 5f));
			// One to three anomalies are spawned, each within the zone at (25, -25) that also
			// holds the artifact and a loot bag.
			Assert.InRange(RandomAnomaly.AnomaliesList.size, 1, 3);
			for (int i = 0; i < RandomAnomaly.AnomaliesList.size; i++)
				Assert.True(InZone(RandomAnomaly.AnomaliesList[i].transform.position, new Vector3(25f, 0f, -25f), 5f));
		}

		[Fact]
		public void AnAnomalyIrradiatesAndHurtsThePlayerInsideAndStirsTheArtifactsThatReactToIt()
		{
			// Artifact 701 is picked up with a callback that ignores the status. Its reaction is 0
			// while it is away from the anomaly.
			player.PickupArtifact(701, status => { });
			ArtifactItem moonStone = (ArtifactItem)player.Inventory.GetItemsByID(701)[0];
			RandomAnomaly anomaly = RandomAnomaly.AnomaliesList[0];
			Vector3 centre = anomaly.transform.position;
			Run("wait 1");
			Assert.Equal(0f, moonStone.CurrentReactionState);

			// Five metres past the anomaly's edge (its mySize beyond the centre along x), the
			// artifact reacts in part, between 0.1 and 0.9, and no radiation reaches the player.
			// At the centre the reaction is full, radiation rises and HP falls.
			Run("move Player " + (centre.x + anomaly.mySize + 5f) + " 1 " + centre.z, "wait 1");
			Assert.InRange(moonStone.CurrentReactionState, 0.1f, 0.9f);
			Assert.Equal(0f, player.PlayerData.RadiationLevel);

			Run("move Player " + centre.x + " 1 " + centre.z, "wait 3");
			Assert.Equal(1f, moonStone.CurrentReactionState);
			Assert.True(player.PlayerData.RadiationLevel > 0f);
			Assert.True(player.PlayerData.HP < player.PlayerData.MaxHP);
		}
	
		static T Prop<T>(string prefab, Vector3 position) where T : Component
		{
			GameObject go = (GameObject)Object.Instantiate(Resources.Load<GameObject>(prefab), position, Quaternion.identity);
			return go.GetComponent<T>();
		}

		[Fact]
		public void AShotBarrelExplodesHurtingThePlayerACreatureAndBreakingACrate()
		{
			Wield(Give<WeaponItem>(102));
			Give<Item>(103, 8);
			// The barrel at z 4 is raised to 1.3 m, in the line of fire. The near crate and the
			// creature lie within 2 m of it, and the far crate about 20 m off.
			ExplosiveObject barrel = Prop<ExplosiveObject>("Props/Barrel", new Vector3(0f, 1.3f, 4f));
			BreakableObject crate = Prop<BreakableObject>("Props/Crate", new Vector3(1f, 0f, 5f));
			BreakableObject farCrate = Prop<BreakableObject>("Props/Crate", new Vector3(20f, 0f, 5f));
			CharacterDamage creature = Creature(4f);
			creature.transform.position = new Vector3(-1.5f, 1f, 4f);
			creature.gameObject.layer = 13;

			// Half a second after the second shot, the barrel and the near crate are gone while
			// the far crate stands, and both the creature and the player have lost health.
			Run("key Mouse0", "wait 2.5", "key Mouse0", "wait 0.5");
			Assert.True(barrel == null);
			Assert.True(crate == null);
			Assert.True(farCrate != null);
			Assert.True(creature.hitPoints < 100f);
			Assert.True(player.PlayerData.HP < player.PlayerData.MaxHP);
		}
	
		/// <summary>
		/// The lake's water slows and drowns only on a second map (STORY2, SURVIVAL2), which the
		/// data has none of: here the bridge and the puddle are the triggers the walk enters.
		/// </summary>
		[Fact]
		public void WalkingOntoTheBridgeAndIntoThePuddleEntersTheirZones()
		{
			// zone is only an out value for the queries and is read only in the puddle.
			WaterFreeZoneTrigger.ZoneTypes zone;
			// x 45 is on the bridge, where no water-free zone is reported. x 57, z 7 is the
			// puddle, which reports a WATER zone and is off the bridge. Back at the origin,
			// neither holds.
			Run("move Player 45 1 0", "wait 0.5");
			Assert.True(BridgeTrigger.IsAnyBridgeEntered());
			Assert.False(WaterFreeZoneTrigger.IsPlayerInWaterFreeZone(out zone));

			Run("move Player 57 1 7", "wait 0.5");
			Assert.False(BridgeTrigger.IsAnyBridgeEntered());
			Assert.True(WaterFreeZoneTrigger.IsPlayerInWaterFreeZone(out zone));
			Assert.Equal(WaterFreeZoneTrigger.ZoneTypes.WATER, zone);

			Run("move Player 0 1 0", "wait 0.5");
			Assert.False(WaterFreeZoneTrigger.IsPlayerInWaterFreeZone(out zone));
		}

		[Fact]
		public void TheBunkersSecuritySystemKillsAPlayerWhoStaysPastTheAlarm()
		{
			// A 30 s stay at the bunker at (-40, -40), followed by leaving, clears the active
			// security system, and the player lives. A later stay of 59 s still leaves the player
			// alive; 2 s more, 61 s in all, kills.
			Run("move Player -40 1 -40", "wait 30", "move Player 0 1 0", "wait 1");
			Assert.Null(SecuritySystemTrigger.ActiveSecuritySystem);
			Assert.False(FPSPlayer.Instance.IsDead);

			Run("move Player -40 1 -40", "wait 59");
			Assert.False(FPSPlayer.Instance.IsDead);
			Run("wait 2");
			Assert.True(FPSPlayer.Instance.IsDead);
		}
	}
}
