/*
 * Plays the island's quests, global tasks, contracts and message triggers through the start's
 * commands and the game's own objects, then checks the HUD text, the player's data and the log
 * after each step. Items reach the player through PickUp, which lays a pickup object beside the
 * player and waits a second for the default settings to take it. Creatures die through a bare
 * CharacterDamage given 1000 damage from the player's transform. StartWithTheFirstQuestDone
 * replays the first quest and clicks through its messages, so later tests begin at the second
 * quest.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TasksJobTests : IslandJobTest
	{
		/// <summary>Lays the items beside the player, who picks them up (the default settings pick up on their own).</summary>
		static void PickUp(int itemID, int amount)
		{
			GameObject go = new GameObject("Pickup" + itemID);
			// The pickup lies 1 m along x from the player; nothing here hands it over, so the
			// one-second wait below is what lets it be collected.
			go.transform.position = FPSPlayer.Instance.CachedTransform.position + new Vector3(1f, 0f, 0f);
			// The amount is set on the clone, not on the item the shop lookup returned.
			Item item = ShopsManager.S.GetAnyShopItem(itemID).Clone();
			item.Amount = amount;
			go.AddComponent<PickupObject>().SetItemData(item);
			Run("wait 1");
		}

		[Fact]
		public void TheFirstQuestCountsFirewoodOnTheHUDAndItsCompletionRewardsAndStartsTheNextWithItsDialogue()
		{
			Player player = StartStoryGame();
			// The first quest needs two of item 402: the HUD reads 0/2 before any pickup and 1/2
			// after the first.
			Assert.Contains("ActiveTaskProgressLabel: 0/2\n", Screen());
			PickUp(402, 1);
			Assert.Contains("ActiveTaskProgressLabel: 1/2\n", Screen());

			// The second unit completes the quest, and its completion message is shown in the info
			// box.
			PickUp(402, 1);
			string completion = Screen();
			Assert.Contains("MessageLabel: Quest completed /  / Enough firewood for the night.\n", completion);
			Run("click UIInfoBox/ActionButton", "wait 1");

			// Quest 1's completion is checked once the info box is dismissed. It is recorded both
			// on the player and in the global data, pays 50 experience and item 305, and leaves
			// quest 2 as the only quest task, already taken.
			Assert.Contains(1, player.PlayerData.CompletedQuestTaskIDs);
			Assert.True(GlobalPlayerData.S.WasStoryQuestEverCompleted(1));
			Assert.Equal(50, player.Account.Experience);
			Assert.NotNull(player.Inventory.GetItemsByID(305));
			QuestTaskData next = player.tasksManager.QuestTasks.Single();
			Assert.Equal(2, next.ID);
			Assert.True(next.IsTaken);
			// The second quest brings recipes: after its sound, the hermit's start dialogue, then its text.
			Run("wait 1");
			Assert.Contains("MessageLabel: [FFFFFF]Hermit[-]: You look hungry. Cook some meat on a fire.\n", Screen());
			Run("click UIInfoBox/ActionButton");
			Assert.Contains("MessageLabel: [FFFFFF]You[-]: I will try.\n", Screen());
			Run("click UIInfoBox/ActionButton");
			Assert.Contains("MessageLabel: [FFFFFF]Hot meal[-] / Cook raw meat on a campfire.\n", Screen());
			// After the dialogue and the quest text, the HUD is not left forced to show unlocked
			// recipes.
			Assert.False(HUD.ForcebShowUnlockedRecipes);
		}

		/// <summary>The first quest done, and the second's dialogue and message read.</summary>
		static Player StartWithTheFirstQuestDone()
		{
			Player player = StartStoryGame();
			PickUp(402, 2);
			// One click accepts quest 1's completion. After two seconds, three clicks go through
			// the hermit's line, the player's reply and quest 2's text, the same screens the first
			// test reads in turn.
			Run("click UIInfoBox/ActionButton", "wait 2", "click UIInfoBox/ActionButton", "click UIInfoBox/ActionButton", "click UIInfoBox/ActionButton", "wait 1");
			return player;
		}

		[Fact]
		public void TheHermitTalksWhenTheMealIsCooked()
		{
			Player player = StartWithTheFirstQuestDone();
			// Item 303 is the second quest's target: one cooked meal completes it, and the
			// hermit's line comes before the completion message.
			PickUp(303, 1);
			Assert.Contains("MessageLabel: [FFFFFF]Hermit[-]: Well done. Now you can live here.\n", Screen());
			Run("click UIInfoBox/ActionButton");
			Assert.Contains("MessageLabel: Quest completed /  / A hot meal gives you strength.\n", Screen());
			Run("click UIInfoBox/ActionButton", "wait 1");
			// The third quest brings no recipes: its text at once, without a dialogue.
			Assert.Contains("MessageLabel: [FFFFFF]Hold on[-] / Survive 3 days on the island.\n", Screen());

			// Quest 2 pays one pooled skill point, and quest 3 becomes the sole quest task.
			Assert.Contains(2, player.PlayerData.CompletedQuestTaskIDs);
			Assert.Equal(1, player.PlayerData.PooledSkillPoints);
			Assert.Equal(3, player.tasksManager.QuestTasks.Single().ID);
		}

		[Fact]
		public void TheLogKeepsTheHelpersAndTheQuestsMessages()
		{
			Player player = StartWithTheFirstQuestDone();
			// The log holds exactly three entries, in this order: a helper message, a quest
			// description and a quest conclusion.
			Assert.Equal(new[] { LogEntry.EntryTypes.HELPER_MESSAGE, LogEntry.EntryTypes.QUEST_TASK_DESCRIPTION, LogEntry.EntryTypes.QUEST_TASK_CONCLUSION },
				player.PlayerData.LogEntriesList.ToArray().Select(entry => entry.EntryType));
			Run("click GlobalTasksButton", "wait 1");
			// The Log filter of FilterButtonsGroup is chosen before the list is read; rows 0 and 2
			// then show the firewood quest's description and its result.
			ClickLabeled("FilterButtonsGroup", "Log");
			string log = Screen();
			Assert.Contains("ItemPrefab0/DescriptionLabel: Find branches and make firewood before night.\n", log);
			Assert.Contains("ItemPrefab2/DescriptionLabel: [FFFFFF]Firewood[-] Result:  /  / Enough firewood for the night.\n", log);
			// After the log has been shown, its first entry is no longer flagged new.
			Assert.False(player.PlayerData.LogEntriesList[0].IsNew);
		}

		[Fact]
		public void AGlobalTaskAndAChallengeGiveTheirRewards()
		{
			Player player = StartStoryGame();
			// Ten of item 301 complete global task 1, which leaves the player with two of item
			// 303.
			PickUp(301, 10);
			Assert.True(GlobalPlayerData.S.IsGlobalTaskCompleted(1));
			Assert.Equal(2, player.Inventory.GetTotalAmount(303));
			Run("click GlobalTasksButton", "wait 1");
			ClickLabeled("FilterButtonsGroup", "Tasks");
			Assert.Contains("GlobalTasksListView/ItemPrefab0/DescriptionLabel: Collect 10 berries\n", Screen());
			Run("click GlobalTasksWindow/CloseButton", "wait 1");

			// Five kills of mob ID 1 complete the challenge. Afterwards the player has 2 pooled
			// skill points and 3 of item 302, and the statistics count 5 kills for that ID.
			for (int i = 0; i < 5; i++)
			{
				CharacterDamage wolf = new GameObject("Wolf").AddComponent<CharacterDamage>();
				wolf.ID = 1;
				// A fresh object with CharacterDamage and ID 1 stands for a wolf. 1000 damage
				// dealt from the player's transform kills it and counts it as the player's kill.
				wolf.ApplyDamage(1000f, Vector3.forward, FPSPlayer.Instance.CachedTransform, Debuffs.DamageType.PHYSICAL, 0f, true);
			}
			Run("wait 1");
			Assert.Equal(2, player.PlayerData.PooledSkillPoints);
			Assert.Equal(3, player.Inventory.GetTotalAmount(302));
			Assert.Equal(5, player.PlayerStatistics.GetMobKillsCount(1));
		}

		[Fact]
		public void ALockedMapIsUnlockedWithSkillPointsAndPlayedWithItsItems()
		{
			// The first scene is loaded without the story start. It gets exactly the 10 skill
			// points that map 1 costs, so the unlock leaves 0.
			Engine.LoadScene(Host.Program.FirstScene);
			Engine.Frame();
			GlobalPlayerData.S.SkillPoints = 10;
			// Row 1 is map 1. While it is locked, its view shows the condition and the cost, and
			// no LeftButton to play it.
			string locked = Run("click StatesListView/ItemPrefab1", "show");
			Assert.True(MapsDescriptions.S.GetMapByID(1).IsLocked());
			Assert.Contains("TitleLabel: Survive 5 days in the story\n", locked);
			Assert.Contains("TitleLabel: Costs 10 skill points\n", locked);
			Assert.DoesNotContain("LeftButton", locked);

			Run("click UnlockButton");
			Assert.False(MapsDescriptions.S.GetMapByID(1).IsLocked());
			Assert.Equal(0, GlobalPlayerData.S.SkillPoints);
			// After the 5-second load, the scene is survival_map in SURVIVAL mode, and the player
			// holds 2 of item 305 and 1 of item 202.
			string map = Run("click LeftButton", "wait 5", "show");
			Assert.StartsWith("scene: survival_map\n", map);
			Assert.Equal(GameModes.SURVIVAL, GlobalPlayerData.S.CurrentGameMode);
			Assert.Equal(2, GameClient.player.Inventory.GetTotalAmount(305));
			Assert.Equal(1, GameClient.player.Inventory.GetTotalAmount(202));
		}

		[Fact]
		public void TheBoardOpensFromTheMiniMapsLocationButtonAndAContractDoneByPlayPaysInItsCompletionWindow()
		{
			// Survival is unlocked up front, so row 1 can be played without the skill-point
			// unlock.
			GlobalPlayerData.S.UnlockGameMode(GameModes.SURVIVAL);
			Engine.LoadScene(Host.Program.FirstScene);
			Engine.Frame();
			Run("click StatesListView/ItemPrefab1", "click LeftButton", "wait 5");
			Player player = GameClient.player;
			ContractsBoard board = player.tasksManager.contractsBoard;
			// The compass button opens the mini map, whose location button is titled Wasteland;
			// that button's action opens the contracts board with three offers.
			Assert.Contains("LocationButton/TitleLabel: Wasteland\n", Run("click CompassButton", "wait 1", "show"));
			string offers = Run("click LocationButton/ActionButton", "wait 1", "show");
			Assert.Equal(3, board.ContractsLimit);
			Assert.Contains("TasksListView/ItemPrefab2/TakeButton/Label: Take\n", offers);

			// Opened again, the board is refreshed: an offer past its time gives way to a new one.
			TaskData offer = board[2];
			// Setting the offer's expiration one second before server time puts it out of date, so
			// reopening the board puts another object at board[2].
			offer.ContractBoardExpirationDate = Shared.ServerTime.S.DateTime.AddSeconds(-1);
			Run("click TasksWindow/CloseButton", "wait 1", "click LocationButton/ActionButton", "wait 1");
			Assert.NotSame(offer, board[2]);

			TaskData contract = board[0];
			// Taking the first offer moves it into the player's tasks. The list then shows only
			// that row, with no Take button, and its progress of 0 of the target count also shows
			// on the location button.
			string taken = Run("click TasksListView/ItemPrefab0/TakeButton", "wait 1", "show");
			Assert.Contains(contract, player.tasksManager.Tasks);
			Assert.Contains("TasksListView/ItemPrefab0/ProgressLabel: 0/" + contract.TargetObjectsCount + "\n", taken);
			Assert.DoesNotContain("TakeButton", taken);
			Assert.DoesNotContain("ItemPrefab1", taken);
			Assert.Contains("LocationButton/ProgressLabel: 0/" + contract.TargetObjectsCount + "\n", Run("click TasksWindow/CloseButton", "wait 1", "show"));
			Run("click MiniMapWindow/CloseButton", "wait 1");

			// The contract is done by play. A FIND_ITEM contract is done by picking up its target
			// item in its count; any other type by killing that many creatures with the target ID.
			if (contract.Type == TaskTypes.FIND_ITEM)
				PickUp(contract.TargetID, contract.TargetObjectsCount);
			else
				for (int i = 0; i < contract.TargetObjectsCount; i++)
				{
					CharacterDamage wolf = new GameObject("Wolf").AddComponent<CharacterDamage>();
					wolf.ID = contract.TargetID;
					wolf.ApplyDamage(1000f, Vector3.forward, FPSPlayer.Instance.CachedTransform, Debuffs.DamageType.PHYSICAL, 0f, true);
				}
			// The completion window lists experience as reward row 0 and money as row 1, and the
			// account holds exactly those amounts.
			string completion = Run("wait 1", "show");
			Assert.Contains("TaskCompletionWindow/HeaderLabel: Task completed\n", completion);
			Assert.Contains("RewardsListView/ItemPrefab0/Label: x" + contract.RewardsData.Experience + "\n", completion);
			Assert.Contains("RewardsListView/ItemPrefab1/Label: x" + contract.RewardsData.Money + "\n", completion);
			Assert.Equal(contract.RewardsData.Experience, player.Account.Experience);
			Assert.Equal(contract.RewardsData.Money, player.Account.Gold);
			// The finished contract leaves the player's tasks, and the board's taken count returns
			// to 0.
			Assert.DoesNotContain(contract, player.tasksManager.Tasks);
			Assert.Equal(0, board.TakenTasksCount);

			Run("click TaskCompletionWindow/ActionButton", "wait 1", "click CompassButton", "wait 1");
			// Reopened, the board again has a third row to take, and gold is unchanged, so the
			// reward is paid once.
			Assert.Contains("TasksListView/ItemPrefab2/TakeButton/Label: Take\n", Run("click LocationButton/ActionButton", "wait 1", "show"));
			Assert.Equal(contract.RewardsData.Money, player.Account.Gold);
		}

		[Fact]
		public void TheHelperSpeaksInItsAreaAndAMessageTriggerOnEntering()
		{
			Player player = StartStoryGame();
			// Seven seconds at the landing place show no info message. Moving to x 0, z 60 brings
			// the shore helper's text and adds its log entry.
			Run("wait 7");
			Assert.DoesNotContain("InfoMessageLabel", Screen());
			Run("move Player 0 1 60", "wait 2");
			Assert.Contains("InfoMessageLabel: Driftwood washes up on the shore. Branches burn well.\n", Screen());
			Assert.Contains(player.PlayerData.LogEntriesList.ToArray(), entry => entry.MessageLocalizationKey == "Helper/Shore");

			Run("wait 7", "move Player 60 1 0", "wait 1");
			Assert.Contains("InfoMessageLabel: An old camp site. Someone lived here.\n", Screen());
			// The trigger at x 60, z 0 has shown its message once. Leaving to the origin and
			// entering it again shows nothing more.
			Run("wait 6", "move Player 0 1 0", "wait 1", "move Player 60 1 0", "wait 1");
			Assert.DoesNotContain("InfoMessageLabel", Screen());
		}

		[Fact]
		public void AMessageTriggerEnteredWhileAMessageIsShownShowsOnceWhenEnteredAgain()
		{
			StartStoryGame();
			// The trigger at x 60, z 0 is entered twice, seven seconds apart. After the second
			// entry its message is on screen, and six seconds later no info message is left.
			Run("move Player 60 1 0", "wait 1", "move Player 0 1 0", "wait 7", "move Player 60 1 0", "wait 1");
			Assert.Contains("InfoMessageLabel: An old camp site. Someone lived here.\n", Screen());
			Run("wait 6");
			Assert.DoesNotContain("InfoMessageLabel", Screen());
		}
	}
}
