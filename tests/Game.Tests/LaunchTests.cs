/*
 * Checks the launch path: the global save written by SaveData and read back through
 * Useful.LoadFile, its reset when corrupted, the menu's modes and settings, and starting or
 * continuing a story game. ReadGlobalSave asserts that the file loaded. StartNewStoryGame clicks
 * the first menu entry, its confirmation, the intro and the info box.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LaunchTests : GameTest
	{
		static GlobalPlayerData ReadGlobalSave()
		{
			GlobalPlayerData loaded = new GlobalPlayerData();
			// The callback fills a fresh object, so the values checked come from the file, not
			// from the in-memory singleton.
			DeserializationResults result = Useful.LoadFile("global.bin", reader => { loaded.Load(reader); return true; });
			Assert.Equal(DeserializationResults.LOADED_DATA, result);
			return loaded;
		}

		[Fact]
		public void GlobalSaveIsWrittenEncodedAndReadBack()
		{
			GlobalPlayerData.S.RegisterCompletedAdventure(42);
			GlobalPlayerData.S.UnlockGameMode(GameModes.SURVIVAL);
			GlobalPlayerData.S.SaveData();

			GlobalPlayerData loaded = ReadGlobalSave();

			Assert.Contains(42, loaded.CompletedAdventureIDs);
			Assert.Contains(GameModes.SURVIVAL, loaded.AvailableGameModes);
		}

		[Fact]
		public void CorruptedGlobalSaveIsResetAndReported()
		{
			GlobalPlayerData.S.RegisterCompletedAdventure(7);
			GlobalPlayerData.S.SaveData();
			string path = Path.Combine(DocumentsFolder, "global.bin");
			byte[] file = File.ReadAllBytes(path);
			// Flipping every bit of the middle byte damages the file. The report flag is cleared
			// first so the test can see the load set it.
			file[file.Length / 2] ^= 0xFF;
			File.WriteAllBytes(path, file);
			FPSPlayer.ReportCorruptedGlobalSave = false;

			GlobalPlayerData damaged = new GlobalPlayerData();
			Useful.LoadFile("global.bin", reader => { damaged.Load(reader); return true; });

			Assert.True(FPSPlayer.ReportCorruptedGlobalSave);
			// The corrupted load resets the global data, so the adventure saved earlier is gone
			// from the singleton.
			Assert.DoesNotContain(7, GlobalPlayerData.S.CompletedAdventureIDs);
		}

		[Fact]
		public void MenuListsTheGameModes()
		{
			Engine.LoadScene(Host.Program.FirstScene);
			string screen = Run("wait 1", "show");

			foreach (string mode in new[] { "Story", "Survival", "Adventure", "Store", "Settings" })
				Assert.Contains(": " + mode + "\n", screen);
			Assert.Contains("SkillPointsLabel: Skill points: 0", screen);
		}
	
		[Fact]
		public void TheMenusSettingsHaveNoInGameButtons()
		{
			Engine.LoadScene(Host.Program.FirstScene);
			// ItemPrefab4 is the fifth menu entry, which opens the settings.
			string screen = Run("wait 1", "click StatesListView/ItemPrefab4", "wait 1", "show");

			Assert.Contains("window MenuSettingsWindow", screen);
			Assert.DoesNotContain("Suicide", screen);
			Assert.DoesNotContain("Return to menu", screen);
		}

		[Fact]
		public void NewGameEntersTheFirstMapWithTheDefaultItems()
		{
			Engine.LoadScene(Host.Program.FirstScene);
			// One frame lets the menu build its list before the clicks.
			Engine.Frame();
			string screen = Run("click StatesListView/ItemPrefab0", "click LeftButton", "wait 5", "show");

			MapDescription map = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
			Assert.Equal(GameModes.STORY, map.Mode);
			Assert.StartsWith("scene: " + map.SceneName + "\n", screen);
			Assert.Contains("PlayerSatiationLabel: 100", screen);
			Assert.Contains("PlayerMoraleLabel: 100", screen);
			foreach (PlayerItemData data in map.DefaultPlayerItemsList)
				Assert.NotEmpty(GameClient.player.Inventory.GetItemsByID(data.ItemID));
		}
	
		static string StartNewStoryGame()
		{
			Engine.LoadScene(Host.Program.FirstScene);
			Engine.Frame();
			return Run("click StatesListView/ItemPrefab0", "click LeftButton", "wait 5", "click StoryIntroWindow/ActionButton", "click UIInfoBox/ActionButton", "wait 1");
		}

		[Fact]
		public void EnteringAMapLoaderLoadsItsMap()
		{
			StartNewStoryGame();
			// A trigger collider at x 30 carries a MapLoader. Moving the player into it loads
			// survival_map, which still has a player.
			GameObject gate = new GameObject("Gate");
			gate.transform.position = new Vector3(30f, 1f, 0f);
			gate.AddComponent<BoxCollider>().isTrigger = true;
			gate.AddComponent<MapLoader>().MapName = "survival_map";

			Run("move Player 30 1 0", "wait 1");

			Assert.Equal("survival_map", Application.loadedLevelName);
			Assert.NotNull(FPSPlayer.Instance);
		}

		[Fact]
		public void ReturningToTheMenuOffersToContinueTheSavedGame()
		{
			StartNewStoryGame();
			// Saving before returning to the menu is what lets the game be continued and makes the
			// Continue button appear.
			GameClient.S.saveData();
			Useful.ReturnToGameMenu();
			string menu = Run("wait 1", "show");

			Assert.StartsWith("scene: start\n", menu);
			Assert.True(Useful.CanGameBeContinued(GameModes.STORY, GlobalPlayerData.S.CurrentMapID));
			Assert.Contains("RightButton/Label: Continue", menu);

			string map = Run("click RightButton", "wait 2", "show");
			Assert.StartsWith("scene: " + Useful.GetSceneNameToLoad() + "\n", map);
			Assert.Contains("PlayerHealthLabel: ", map);
		}
	}
}
