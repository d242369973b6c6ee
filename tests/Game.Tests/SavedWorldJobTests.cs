using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>What a game keeps of the world between runs and lives.</summary>
	public class SavedWorldJobTests : GameTest
	{
		static Player player { get { return GameClient.player; } }

		/// <summary>Quits as the start does at the end of its input, then starts it again and continues the game from the menu.</summary>
		static void QuitAndContinue()
		{
			Engine.Quit();
			Engine.Reset();
			typeof(GlobalPlayerData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Host.Program.Setup();
			Engine.LoadScene(Host.Program.FirstScene);
			Engine.Frame();
			Run("click RightButton", "wait 5");
		}

		/// <summary>A new game of the mode at that place of the menu's list, as a new user starts it.</summary>
		static void NewGame(int mode)
		{
			Engine.LoadScene(Host.Program.FirstScene);
			Engine.Frame();
			Run("click StatesListView/ItemPrefab" + mode, "click LeftButton", "wait 5");
		}

		/// <summary>A construction of that item standing at the place, as a finished build sets it.</summary>
		static T Place<T>(int itemID, Vector3 position) where T : Construction
		{
			Item item = ShopsManager.S.GetAnyShopItem(itemID).Clone();
			GameObject go = Object.Instantiate(Resources.Load<GameObject>(item.PrefabName));
			go.transform.position = position;
			item.Construct(go);
			return go.GetComponent<T>();
		}

		static void NewSurvivalGameWithFiveStones()
		{
			GlobalPlayerData.S.UnlockGameMode(GameModes.SURVIVAL);
			NewGame(1);
			player.Inventory.AddClonedItem(ShopsManager.S.GetAnyShopItem(502).Clone(), 5);
		}

		/// <summary>The bunker's security system kills who stays in it (its area spans 10 m around -40, -40).</summary>
		static void DieInTheBunker(string place = "-40 1 -40")
		{
			Run("move Player " + place, "wait 61");
		}

		static void GoOnAfterDeath()
		{
			Run("click DeathWindow/ActionButton", "wait 5", "click Purgatory/ContinueButton", "wait 5");
		}

		[Fact]
		public void BuiltConstructionsStandAgainWithTheirStateAfterQuitAndContinue()
		{
			NewGame(0);
			Run("click StoryIntroWindow/ActionButton", "wait 1", "click UIInfoBox/ActionButton", "wait 1");
			Fireplace fireplace = Place<Fireplace>(410, new Vector3(0f, 0f, 3f));
			Stove stove = Place<Stove>(409, new Vector3(6f, 0f, 3f));
			Run("wait 1");
			fireplace.Feed(100f);
			float ttl = fireplace.TTL;
			stove.StoveWarehouse.AddItem(ShopsManager.S.GetAnyShopItem(302).Clone());

			QuitAndContinue();

			Fireplace loadedFireplace = Object.FindObjectOfType<Fireplace>();
			Stove loadedStove = Object.FindObjectOfType<Stove>();
			Assert.Equal(new Vector3(0f, 0f, 3f), loadedFireplace.transform.position);
			Assert.InRange(loadedFireplace.TTL, ttl - 6f, ttl - 4f);
			Assert.True(loadedFireplace.IsActive);
			Assert.Equal(new Vector3(6f, 0f, 3f), loadedStove.transform.position);
			Assert.Equal(1, loadedStove.StoveWarehouse.GetTotalAmount(302));
			Assert.Equal(2, player.SpecialObjects.size);
		}

		[Fact]
		public void ASurvivalDeathLeavesABagWhereThePlayerDiedThatGivesTheItemsBack()
		{
			NewSurvivalGameWithFiveStones();

			DieInTheBunker();
			Assert.True(FPSPlayer.Instance.IsDead);
			Vector3 deathPlace = FPSPlayer.Instance.CachedTransform.position;
			GoOnAfterDeath();
			// The helper's word on death.
			Run("click UIInfoBox/ActionButton", "wait 1");
			Assert.Equal(0, player.Inventory.GetTotalAmount(502));
			Assert.Equal(player.PlayerData.MaxHP, FPSPlayer.Instance.hitPoints);
			PlayerBag bag = Object.FindObjectOfType<PlayerBag>();
			Assert.Equal(deathPlace, bag.transform.position);

			Run("move Player -40 1 -40", "wait 1");
			Assert.Equal(5, player.Inventory.GetTotalAmount(502));
			Assert.True(bag == null);
			Assert.Contains("You found your lost bag.", Run("show"));
			Assert.DoesNotContain(player.tasksManager.Tasks, t => t.Type == TaskTypes.RECOVER_INVENTORY);
		}

		[Fact]
		public void EachDeathLeavesItsOwnBag()
		{
			NewSurvivalGameWithFiveStones();
			DieInTheBunker();
			GoOnAfterDeath();
			Run("click UIInfoBox/ActionButton", "wait 1");
			player.Inventory.AddClonedItem(ShopsManager.S.GetAnyShopItem(501).Clone(), 7);
			DieInTheBunker("-36 1 -36");
			Assert.True(FPSPlayer.Instance.IsDead);
			GoOnAfterDeath();

			Run("move Player -40 1 -40", "wait 1");
			Assert.Equal(5, player.Inventory.GetTotalAmount(502));
			Assert.Equal(0, player.Inventory.GetTotalAmount(501));
			Run("move Player -36 1 -36", "wait 1");
			Assert.Equal(7, player.Inventory.GetTotalAmount(501));
		}
	}
}
