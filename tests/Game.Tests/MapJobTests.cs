/*
 * Drives the story map through the host's scripted commands ("click", "move", "wait", "key",
 * "show"). It checks the mini map, weapon list, settings, triggers, lights and HUD indicators
 * against the screen dump and the live game objects. LightCampfire skips the build flow and stands
 * a constructed campfire at a given place, for the clock and indicator checks.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The jobs of what the story map and the HUD's layout hold: the mini map, the weapon
	/// list, the settings' return to the menu, the map's triggers, its lights and the HUD's indicators.
	/// </summary>
	public class MapJobTests : StoryGameTest
	{
		const int Knife = 101, Pistol = 102, PistolAmmo = 103, Campfire = 401;

		/// <summary>A campfire standing lit at the place, as a finished build leaves it.</summary>
		static Campfire LightCampfire(Vector3 position)
		{
			// The shop's item is cloned, and its prefab is instantiated and moved into place
			// before Construct is called with it. The Campfire component of that object is
			// returned.
			Item item = ShopsManager.S.GetAnyShopItem(Campfire).Clone();
			GameObject go = (GameObject)Object.Instantiate(Resources.Load<GameObject>(item.PrefabName));
			go.transform.position = position;
			item.Construct(go);
			return go.GetComponent<Campfire>();
		}

		[Fact]
		public void TheCompassOpensTheMiniMapWithTheMapsIcons()
		{
			string screen = Run("click CompassButton", "wait 1", "show");

			Assert.Contains("window MiniMapWindow", screen);
			Assert.Contains("MiniMapWindow/HeaderLabel: Island", screen);
			Assert.Contains("MiniMapWindow/Bunker/Label: House", screen);
			UIMiniMapNote bunker = UIWindowsManager.GetOpenedWindow<MiniMapWindow>().GetComponentsInChildren<UIMiniMapNote>().Single();
			Assert.Equal("mapHouseIcon", bunker.Icon.spriteName);
			// An exact local position is expected, so the check covers the icon's placement on the
			// mini map and not only its presence.
			Assert.Equal(new Vector3(-10f, -11.25f, 0f), bunker.CachedTransform.localPosition);
		}

		[Fact]
		public void WalkingToTheBunkerMarksItsIconVisited()
		{
			Run("move Player -40 1 -40", "wait 0.5");
			Assert.Contains("Bunker", Player.PlayerData.VisitedMapObjectNames);
		}

		[Fact]
		public void TheKnifeIsTakenOutThroughTheWeaponList()
		{
			PlayerWeapons weapons = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>();
			// The player starts with fists drawn. The knife becomes current only after the first
			// button of the opened weapon list is clicked.
			Assert.Equal("Fists", weapons.weaponOrder[weapons.currentWeapon].name);

			Assert.Contains("WeaponButton1/SecondaryOverlayLabel: Knife", Run("click WeaponButton", "show"));
			Run("click WeaponButton1", "wait 1");

			Assert.Equal("Knife", weapons.weaponOrder[weapons.currentWeapon].name);
			// After the switch, the HUD's first weapon button holds the knife's ID and the second
			// button is hidden.
			Assert.Equal(Knife, HUD.Instance.WeaponButtons[0].CurrentWeapon.ID);
			Assert.False(HUD.Instance.WeaponButtons[1].Visible);
		}

		[Fact]
		public void ReleasingTheWeaponButtonReloadsAFirearm()
		{
			PickUp(PistolAmmo, 10);
			PickUp(Pistol, 1);
			Run("click WeaponButton", "click WeaponButton1", "wait 1");
			WeaponBehavior pistol = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>().weaponOrder.Single(w => w.name == "Pistol").GetComponent<WeaponBehavior>();
			// The pistol comes out empty. Clicking its button again and waiting 2.5 s loads 8 of
			// the 10 rounds picked up, so 10 - 8 = 2 stay in the inventory.
			Assert.Equal(0, pistol.bulletsLeft);

			Run("click WeaponButton", "wait 2.5");

			Assert.Equal(8, pistol.bulletsLeft);
			Assert.Equal(2, Player.Inventory.GetTotalAmount(PistolAmmo));
		}

		[Fact]
		public void TheGamesSettingsReturnToTheMenu()
		{
			// Returning to the menu goes through a message box whose right button confirms. The
			// five-second wait covers the scene load.
			Run("click SettingsButton", "wait 1", "click ReturnToMenuButton", "wait 1", "click UIMessageBox/RightButton", "wait 5");
			Assert.Equal("start", Application.loadedLevelName);
			// Once the menu is up, the loading screen must be gone and the menu's first entry must
			// read Continue.
			Assert.Null(LoadingScreenController.Instance);
			Assert.Contains("StatesListView/ItemPrefab0/Label: Continue", Run("show"));
		}

		[Fact]
		public void TheBunkersEntranceTakesThePlayerToTheBunkersMap()
		{
			// Standing at -40, 1, -50 reaches the bunker's entrance. After five seconds the
			// adventure map is loaded with the bunker's location ID.
			Run("move Player -40 1 -50", "wait 5");
			Assert.Equal("adventure_map", Application.loadedLevelName);
			Assert.Equal(MapIdentifiers.S.FindIDByValue("BUNKER"), Player.LoadedLocationID);
		}

		[Fact]
		public void AFallFromTheCliffKills()
		{
			// After the move to x 90, one second is enough for the fall to kill the player.
			Run("wait 3", "move Player 90 1 0", "wait 1");
			Assert.True(FPSPlayer.Instance.IsDead);
		}

		[Fact]
		public void TheCampSitesChestOpensForItsDropList()
		{
			// The item count taken before the walk is the baseline. Clicking the chest's 3D button
			// must add at least one item.
			int carried = Player.Inventory.ItemsCount;
			Run("move Player 60 1 0", "wait 1");
			Run("click ThreeDimensionalLabelsPanel/ThreeDimensionalButtonPrefab/Button", "wait 1");
			Assert.True(Player.Inventory.ItemsCount > carried);
		}

		[Fact]
		public void TheFlashlightKeyLightsAndDarkensTheCamerasFlashlight()
		{
			Light flashlight = FPSPlayer.Instance.mainCamera.GetComponent<Light>();
			// The camera's light starts enabled. After one press of F the dump lists no light for
			// the camera, and after a second press it lists it again.
			Assert.True(flashlight.enabled);
			Assert.DoesNotContain("light Player/Main Camera", Run("key F", "show"));
			Assert.Contains("light Player/Main Camera", Run("wait 0.5", "key F", "show"));
		}

		[Fact]
		public void TheLampIsLitFromEveningToMorning()
		{
			Assert.DoesNotContain("light Lamp/LightSource", Run("show"));
			// At the start the lamp is dark. Fourteen hours of sleep move the clock into the
			// evening, and half a second later the lamp's light source appears in the dump.
			DayController.S.SleepHours(14);
			Assert.Contains("light Lamp/LightSource", Run("wait 0.5", "show"));
		}

		[Fact]
		public void ACampfiresClockCountsDown()
		{
			LightCampfire(new Vector3(2f, 0f, 4f));
			string clock = "ThreeDimensionalClockPrefab/TimeLabel: ";
			// A newly lit campfire reads 4:59 after one second and 4:54 five seconds later, so its
			// clock counts down one second per second from five minutes.
			Assert.Contains(clock + "4:59", Run("wait 1", "show"));
			Assert.Contains(clock + "4:54", Run("wait 5", "show"));
		}

		[Fact]
		public void TheHUDsIndicatorsCircleTheScreensCentre()
		{
			// The campfire stands at 20, 0, 20 and a wolf at 0, 0, -10. The campfire's indicator
			// must lie right of centre (x > 30, with |y| < x). The wolf's indicator must lie
			// exactly 200 units straight below the centre.
			LightCampfire(new Vector3(20f, 0f, 20f));
			Object.Instantiate(Resources.Load<GameObject>("Monsters/Wolf")).transform.position = new Vector3(0f, 0f, -10f);
			Run("wait 1");

			Vector3 campfire = HUD.Instance.ConstructionIndicatorsPanel.GetComponentsInChildren<UISprite>().Single(s => s.Visible).cachedTransform.localPosition;
			Assert.True(campfire.x > 30f && Mathf.Abs(campfire.y) < campfire.x);
			Vector3 wolf = HUD.Instance.MobIndicatorsPanel.GetComponentsInChildren<UISprite>().Single(s => s.Visible).cachedTransform.localPosition;
			Assert.Equal(new Vector3(0f, -200f, 0f), wolf);
		}
	}
}
