/*
 * Drives a new story game through the start's text commands and checks the screen text that "show"
 * returns. A slot's full path, clicked back, lowers its count, and held keys spend stamina. After
 * a saved game, a drag scrolls the menu's list to its settings row.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The start's commands reach what a player reaches.</summary>
	public class StartCommandsTests : StoryGameTest
	{
		static string Line(string screen, string containing)
		{
			return screen.Split('\n').First(l => l.Contains(containing));
		}

		[Fact]
		public void AFullIndexedPathThatShowPrintsIsClickedBack()
		{
			string screen = Run("show");
			string water = Line(screen, "SlotButtonPrefab#2/Icon: water");
			// The slot's path is the text between "picture " and "/Icon" on the water line, so it
			// begins at the scene root.
			string slot = water.Substring("picture ".Length, water.IndexOf("/Icon") - "picture ".Length);
			Assert.StartsWith("UI Root/", slot);
			Assert.Contains(slot + "/Label: x2\n", screen);

			// Run returns no text when the click goes through without an error message.
			Assert.Equal("", Run("click " + slot, "wait 1"));

			Assert.Contains(slot + "/Label: x1\n", Run("show"));
			// The bare prefab name matches more than one slot, so the click is refused as
			// ambiguous.
			Assert.StartsWith("ambiguous: SlotButtonPrefab could be ", Run("click SlotButtonPrefab"));
		}

		[Fact]
		public void HoldingSprintAndForwardSpendsStamina()
		{
			Run("hold 5 LeftShift W");

			float stamina = float.Parse(Line(Run("show"), "PlayerStaminaLabel: ").Split(": ")[1]);
			Assert.InRange(stamina, 0f, 99f);
		}

		[Fact]
		public void AfterASavedGameTheMenusListScrollsToItsSettings()
		{
			GameClient.S.saveData();
			Useful.ReturnToGameMenu();
			Assert.DoesNotContain("Label: Settings", Run("wait 1", "show"));

			Assert.Contains("StatesListView/ItemPrefab4/Label: Settings", Run("drag StatesListView 0 100", "show"));
			Assert.Contains("window MenuSettingsWindow\n", Run("click StatesListView/ItemPrefab4", "wait 1", "show"));
		}
	}
}
