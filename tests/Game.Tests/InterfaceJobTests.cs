/*
 * Plays a new story game through click, wait and show commands and checks the interface's windows.
 * A window opened over another hides it until it closes, and message and info boxes act on their
 * buttons. Settings reach the global save file, and the help, tasks and item info windows show
 * their data. Widgets found by their text go through Shown and Tap, and the asserts read both the
 * printed screen and the window objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The jobs of the interface kit and its windows, played from a new story game.</summary>
	public class InterfaceJobTests : StoryGameTest
	{
		[Fact]
		public void AWindowOpenedOverAnotherHidesItAndShowsItAgainWhenItCloses()
		{
			Run("click SettingsButton", "wait 1", "click SettingsWindow/HelpButton", "wait 1");
			SettingsWindow settings = UIWindowsManager.GetOpenedWindow<SettingsWindow>();
			Assert.IsType<HelpWindow>(UIWindowsManager.TopWindow);
			// While Help is on top, Settings stays open but its game object is inactive.
			Assert.False(settings.gameObject.activeSelf);

			Run("click HelpWindow/CloseButton", "wait 1");
			Assert.Same(settings, UIWindowsManager.TopWindow);
			Assert.True(settings.gameObject.activeSelf);

			Run("click SettingsWindow/CloseButton", "wait 1");
			Assert.Null(UIWindowsManager.TopWindow);
			// Closing the last window also unchecks the HUD's settings toggle.
			Assert.False(HUD.Instance.SettingsButton.IsChecked);
		}

		[Fact]
		public void AConfirmationBoxDoesNothingOnNoAndActsOnYes()
		{
			Run("click SettingsButton", "wait 1", "click ReturnToMenuButton", "wait 1");
			Assert.Contains("UIMessageBox/MessageLabel: Return to the menu?", Run("show"));

			// LeftButton answers No, so the box closes and the map stays loaded; RightButton
			// confirms and loads the start scene.
			Run("click UIMessageBox/LeftButton", "wait 1");
			Assert.Null(UIWindowsManager.GetOpenedWindow<UIMessageBox>());
			Assert.Equal("story_map", Application.loadedLevelName);

			Run("click ReturnToMenuButton", "wait 1", "click UIMessageBox/RightButton", "wait 3");
			Assert.Equal("start", Application.loadedLevelName);
		}

		[Fact]
		public void SettingsAreKeptInTheGlobalSaveAndAskForARestartWhenTheyNeedOne()
		{
			GlobalPlayerData global = GlobalPlayerData.S;
			Run("click SettingsButton", "wait 1");
			SettingsWindow window = UIWindowsManager.GetOpenedWindow<SettingsWindow>();
			// The music slider is dragged half its background's width to the left, which is read
			// back below as 50 percent volume.
			UICamera.Drag(window.MusicVolumeSlider.gameObject, new Vector2(-window.MusicVolumeSlider.Background.width / 2f, 0f));
			Run("click MuteSoundCheckBox", "click AndroidPreviousGraphicsQualityButton", "click NextLanguageButton");
			Assert.Equal("Low", window.AndroidCurrentGraphicsQualityLabel.text);
			Assert.Equal("Russian", window.CurrentLanguageLabel.text);

			Run("click SettingsWindow/CloseButton", "wait 1");
			// These changes ask for a restart when the window closes, and the box's LeftButton
			// only dismisses the request.
			Assert.Contains("UIMessageBox/MessageLabel: Restart the game to apply the changes.", Run("show"));
			Run("click UIMessageBox/LeftButton", "wait 1");
			Assert.Null(UIWindowsManager.TopWindow);

			// global.bin is loaded into a fresh object that gets the live save's mode keys first,
			// and the asserts read that copy, so they check what was written to the file.
			GlobalPlayerData saved = new GlobalPlayerData();
			foreach (GameModes mode in global.ModesData.Keys)
				saved.ModesData.Add(mode, new GlobalModeData());
			Useful.LoadFile("global.bin", reader => { saved.Load(reader); return true; });
			global.Settings = new PlayerSettingsData();
			global.GameLanguage = Locale.Languages.ENGLISH;
			Assert.Equal(50, saved.Settings.MusicVolumePercent);
			Assert.True(saved.Settings.MuteSound);
			Assert.Equal(GraphicsQualityTypes.LOW, saved.Settings.GraphicsQuality);
			Assert.Equal(Locale.Languages.RUSSIAN, saved.GameLanguage);
		}

		[Fact]
		public void TheHelpWindowShowsTheChosenSectionOfItsData()
		{
			Run("click SettingsButton", "wait 1", "click SettingsWindow/HelpButton", "wait 1");
			HelpWindow help = UIWindowsManager.GetOpenedWindow<HelpWindow>();

			// The Crafting section button is found among the shown buttons by its text and tapped.
			Tap(Shown<UICustomButton>(b => b.Text, "Crafting"));

			Assert.Equal("Help - Crafting", help.HeaderLabel.text);
			Assert.StartsWith("Open the craft list", help.SectionDescriptionLabel.text);
			Assert.True(help.SectionDescriptionLabel.Visible);
			// The help window's return button hides the section text again.
			Run("click HelpWindow/ReturnToMenuButton");
			Assert.False(help.SectionDescriptionLabel.Visible);
		}

		[Fact]
		public void AnInfoBoxTellsOfTheNextQuestAndClosesOnItsButton()
		{
			// Picking up 2 of item 402 completes the current quest, and an info box reports it.
			PickUp(402, 2);
			Run("wait 2");
			Assert.Contains("UIInfoBox/MessageLabel: Quest completed", Run("show"));

			// The next quest's start dialogue pages on the same box, up to its text.
			Run("click UIInfoBox/ActionButton", "wait 2", "click UIInfoBox/ActionButton", "click UIInfoBox/ActionButton");
			Assert.Contains("UIInfoBox/MessageLabel: [FFFFFF]Hot meal[-] / Cook raw meat on a campfire.", Run("show"));

			Run("click UIInfoBox/ActionButton", "wait 1");
			Assert.Null(UIWindowsManager.GetOpenedWindow<UIInfoBox>());
		}

		[Fact]
		public void TheTasksWindowListsItsTabsRowsFromTheirConfigurators()
		{
			Run("click GlobalTasksButton", "wait 1");
			GlobalTasksWindow window = UIWindowsManager.GetOpenedWindow<GlobalTasksWindow>();
			Assert.Contains("GlobalTasksListView/ItemPrefab0/DescriptionLabel: [FFFFFF]Firewood[-]", Run("show"));

			Tap(Shown<UICheckButton>(b => b.Text, "Statistics"));
			// Tapping the Statistics tab activates its list view, and the screen then prints that
			// view's rows.
			Assert.True(window.StatisticsListView.gameObject.activeInHierarchy);
			Assert.Contains("StatisticsListView/ItemPrefab0/", Run("show"));
		}

		[Fact]
		public void AnItemsInfoOpensOverTheInventoryAndMarksTheItemAsSeen()
		{
			Run("click InventoryButton", "wait 1");
			UIInventoryButton knife = Shown<UIInventoryButton>(b => b.TitleLabel.text, "Knife");
			// The knife's overlay label is shown before its info is opened and hidden afterwards,
			// so opening the info marks the item as seen.
			Assert.True(knife.OverlayLabel.Visible);

			Tap(knife.InfoButton);
			Run("wait 1");
			string screen = Run("show");
			Assert.Contains("ItemInfoWindow/TitleLabel: Knife", screen);
			Assert.Contains("ItemInfoWindow/CharacteristicsGroup/CharacteristicPrefab#1/ValueLabel: 100%", screen);
			// The inventory window stays listed while the info window is open over it.
			Assert.Contains("window InventoryWindow\n", screen);

			Run("click ItemInfoWindow/CloseButton", "wait 1");
			Assert.False(Shown<UIInventoryButton>(b => b.TitleLabel.text, "Knife").OverlayLabel.Visible);
		}
	}
}
