/*
 * IslandJobTest starts a story game from the menu through scripted clicks and gives helpers to
 * dump the screen, tap a labelled button and set the game clock. PlayerStateJobTests uses them to
 * check satiation, morale, day ends, damage, debuffs, death, resurrection, evacuation, sleep,
 * outbursts, statistics and characters. Each check compares the player's data with the screen
 * dump. All tests but the persona one begin with StartStoryGame; the persona test stays in the
 * menu.
 */
using System.Linq;
using Debuffs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>A new story game, started from the menu as README shows, its first messages dismissed.</summary>
	public abstract class IslandJobTest : GameTest
	{
		protected static Player StartStoryGame()
		{
			// One frame after loading the first scene lets the menu exist before it is clicked.
			Engine.LoadScene(Host.Program.FirstScene);
			Engine.Frame();
			// Picks the menu's first entry and confirms with the left button. It waits for the
			// map, closes the story intro and the info box, then waits four more seconds.
			Run("click StatesListView/ItemPrefab0", "click LeftButton", "wait 5", "click StoryIntroWindow/ActionButton", "click UIInfoBox/ActionButton", "wait 4");
			// Tests below apply damage, so the player must already be vulnerable by the time
			// StartStoryGame returns.
			Assert.False(FPSPlayer.Instance.IsInvulnerable);
			return GameClient.player;
		}

		protected static string Screen()
		{
			return Run("show");
		}

		/// <summary>Taps the button under the path whose label reads the text.</summary>
		protected static void ClickLabeled(string under, string text)
		{
			// Searches every active object whose path contains the given text and takes the first
			// enabled UILabel whose text matches exactly. It clicks that label's parent, so the
			// label must sit directly under its button. First throws if nothing matches.
			UILabel label = Engine.AllObjects().Where(go => go.activeInHierarchy && Host.Program.PathOf(go).Contains(under))
				.SelectMany(go => go.GetComponents<UILabel>()).First(l => l.enabled && l.text == text);
			UICamera.Click(label.transform.parent.gameObject);
			Engine.Frame();
		}

		/// <summary>Sets the clock to the day and the hours since its start (24 ends it), and runs a frame.</summary>
		protected static void SetClock(int day, float hours)
		{
			GameClient.player.PlayerData.Day = day;
			// GameTime counts minutes: day × MinutesPerDay + (StartTime + hours) × 60. For
			// example, SetClock(1, 14 - 1/60) puts the clock one minute before 14 hours past the
			// day's start.
			GameClient.player.PlayerData.GameTime = day * DayController.MinutesPerDay + (DayController.S.StartTime + hours) * 60f;
			Engine.Frame();
		}
	}

	public class PlayerStateJobTests : IslandJobTest
	{
		[Fact]
		public void SatiationDecaysAndStarvationCostsHealth()
		{
			PlayerData data = StartStoryGame().PlayerData;
			// A drop of 89 followed by twenty seconds of decay must leave satiation at exactly 10.
			// On the first day, morale stays at 100.
			data.ChangeSatiation(-89f);
			Run("wait 20");
			Assert.Equal(10f, data.Satiation);
			Assert.Contains("PlayerSatiationLabel: 10\n", Screen());
			Assert.Equal(100f, data.Morale);

			Run("wait 10");
			// Ten more seconds of starvation must cost between 1 and 10 HP, and the health label
			// shows HP rounded to an integer.
			Assert.InRange(data.HP, 90f, 99f);
			Assert.Contains("PlayerHealthLabel: " + Mathf.RoundToInt(data.HP), Screen());
		}

		[Fact]
		public void MoraleFallsFromTheSecondDayAndLowMoraleBlacksOutAndHurts()
		{
			Player player = StartStoryGame();
			PlayerData data = player.PlayerData;
			// The day is advanced first, so the morale drop and the 31 s wait happen on day 2.
			player.StartNextDay();
			data.ChangeMorale(-89f);
			Run("wait 31");
			Assert.Equal(10f, data.Morale);
			Assert.Contains("PlayerMoraleLabel: 10\n", Screen());
			// ToArray copies the debuff list before filtering. At morale 10 there must be exactly
			// one blackout, at level 0.75 to three decimals. Adding 50 morale must clear it within
			// 31 s.
			BlackoutDebuff blackout = data.myDebuffsController.DebuffsList.ToArray().OfType<BlackoutDebuff>().Single();
			Assert.Equal(0.75f, blackout.Level, 3);
			Assert.True(data.HP < 100f);

			data.ChangeMorale(50f);
			Run("wait 31");
			Assert.Empty(data.myDebuffsController.DebuffsList.ToArray().OfType<BlackoutDebuff>());
		}

		[Fact]
		public void TheDayEndsWithItsBonusAndItsSummaryStartsTheNext()
		{
			Player player = StartStoryGame();
			PlayerData data = player.PlayerData;
			Assert.Equal(8, DayController.S.CurrentHour);
			// The first SetClock lands one minute before 14 hours past the start, and one second
			// later the day is in its night. The second lands one minute before 24 hours, which
			// ends the day.
			SetClock(1, 14f - 1f / 60f);
			Run("wait 1");
			Assert.Equal(TimeOfTheDay.Night, DayController.S.CurrentDayTime);

			SetClock(1, 24f - 1f / 60f);
			Run("wait 1");
			Assert.Equal(1, GlobalPlayerData.S.SkillPoints);
			Assert.Contains("window SurvivalWindow", Screen());

			// Closing the summary window starts day 2 and records one survived day, both in the
			// player's statistics and in the global best for the story mode.
			Run("click SurvivalWindow/ActionButton", "wait 1");
			Assert.Equal(2, data.Day);
			Assert.Equal(1, player.PlayerStatistics.SurvivedDaysRecord);
			Assert.Equal(1, GlobalPlayerData.S.MaxSurvivedDaysInStory1Mode);
			Assert.Contains("AnomalyOutburstLabel: Day 2", Screen());
		}

		[Fact]
		public void TheDaysSkillPointLearnsASkillFromTheSummary()
		{
			Player player = StartStoryGame();
			SetClock(1, 24f - 1f / 60f);
			Run("wait 1", "click SurvivalWindow/SpendSkillPointsButton", "wait 1");
			// Skill 1 is found among the purchase items by its ID. The click on its purchase
			// button needs one more frame to take effect.
			UIPurgatorySkillItem strength = Object.FindObjectsOfType<UIPurgatorySkillItem>().First(item => item.CurrentSkill.ID == 1);
			UICamera.Click(strength.PurchaseButton.gameObject);
			Engine.Frame();

			Assert.True(GlobalPlayerData.S.IsSkillLearned(1));
			Assert.Equal(0, GlobalPlayerData.S.SkillPoints);
			// Learning skill 1 spends the only point and lifts strength by 2.5, to 27.5. The
			// learned item then hides.
			Assert.Equal(27.5f, player.PlayerData.StrengthValue, 3);
			Assert.False(strength.Visible);
			Assert.Contains("SkillPointsLabel: Skill points: 0", Screen());
		}

		[Fact]
		public void DamageByTypeGoesThroughVitalityCharacterArmourAndSkills()
		{
			Player player = StartStoryGame();
			FPSPlayer fps = FPSPlayer.Instance;
			// 11 physical damage takes 10 HP (100 to 90). With the jacket equipped the same hit
			// takes 9 (90 to 81) and wears the jacket below full durability.
			fps.ApplyDamage(null, 11f, DamageType.PHYSICAL, DeathReason.MONSTER, false);
			Assert.Equal(90f, fps.hitPoints, 3);

			Item jacket;
			player.Inventory.AddItem(ShopsManager.S.GetAnyShopItem(201), out jacket, false);
			player.AutoEquipItem(jacket);
			fps.ApplyDamage(null, 11f, DamageType.PHYSICAL, DeathReason.MONSTER, false);
			Assert.Equal(81f, fps.hitPoints, 3);
			Assert.True(((ArmorItem)jacket).Durability < 1f);
			player.InventorySlots.RemoveItem(jacket);
			// Taking the jacket off must remove the physical damage modifier it added.
			Assert.False(player.PlayerData.DamageModificators.ContainsKey(DamageType.PHYSICAL));

			// Two skill points are granted so that learning skill 6 succeeds. After that, 11
			// radiation damage takes 8.5. The largest hit stays 10, the biggest of 10, 9 and 8.5.
			GlobalPlayerData.S.SkillPoints = 2;
			Assert.True(player.LearnSkill(PlayerSkills.S.GetSkill(6)));
			fps.ApplyDamage(null, 11f, DamageType.RADIATION, DeathReason.ANOMALY, false);
			Assert.Equal(81f - 8.5f, fps.hitPoints, 3);
			Assert.Equal(10f, player.PlayerStatistics.MaxTakenDamage, 3);
		}

		[Fact]
		public void DebuffsActOverTimeAndEnd()
		{
			Player player = StartStoryGame();
			// The den's wolves would come for a player who stays in place for a minute.
			foreach (BetterAI wolf in Object.FindObjectsOfType<BetterAI>())
				Object.Destroy(wolf.gameObject);
			PlayerData data = player.PlayerData;
			FPSPlayer fps = FPSPlayer.Instance;
			// Description 1 is used as bleeding. The factory builds a debuff of its type, and
			// FromParams fills it in before it is applied.
			AllDebuffParameters bleeding = DebuffsDescriptions.S.Descriptions[1];
			BaseDebuff dot = DebuffsFactory.GetDebuffByType(bleeding.type);
			dot.FromParams(bleeding);
			data.ApplyDebuff(dot);
			Run("wait 5.5");
			// After 5.5 s, five or six ticks of 10 / 1.1 ≈ 9.09 have landed. HP must therefore lie
			// between 100 - 54.55 - 0.1 and 100 - 45.45 + 0.1.
			Assert.InRange(fps.hitPoints, 100f - 6 * 10f / 1.1f - 0.1f, 100f - 5 * 10f / 1.1f + 0.1f);
			Run("wait 5");
			// Five seconds later the bleeding must have ended and left the debuff list.
			Assert.DoesNotContain(dot, data.myDebuffsController.DebuffsList.ToArray());

			float hurt = fps.hitPoints;
			// Using item 306 must succeed and, after 11 s, heal exactly 20 HP, checked to one
			// decimal.
			Assert.True(player.UseItem(ShopsManager.S.GetAnyShopItem(306).Clone()));
			Run("wait 11");
			Assert.Equal(hurt + 20f, fps.hitPoints, 1);

			AllDebuffParameters radiation = DebuffsDescriptions.S.Descriptions[2];
			BaseDebuff rad = DebuffsFactory.GetDebuffByType(radiation.type);
			rad.FromParams(radiation);
			data.ApplyDebuff(rad);
			Run("wait 31");
			// Thirty-one seconds of description 2's radiation must leave a radiation level of 5.
			Assert.Equal(5f, data.RadiationLevel, 1);
			// A map with the virus grades it: past the first grade the player counts as infected.
			new GameObject("Virus").AddComponent<RadiationController>();
			data.ApplyDebuff(new RadiationDamage(30f, null, 0f, 3f, 0f, 0.5f));
			Run("wait 4");
			// Four seconds after the direct RadiationDamage is applied, the grade is 1 and one
			// viral infection has been counted.
			Assert.Equal(1, RadiationDamage.curRadationState);
			Assert.Equal(1, player.PlayerStatistics.TotalViralInfectionsCount);

			// A hundred of item 502 make the player overweight. The check is run directly, and one
			// frame later speed is cut and sprint disabled.
			Item stones = ShopsManager.S.GetAnyShopItem(502).Clone();
			stones.Amount = 100;
			player.Inventory.AddItem(stones);
			fps.ProcessOverweightDebuff();
			Assert.True(fps.IsOverweight());
			Run("wait 1");
			Assert.True(fps.DisfunctionData.SpeedFactor < 1f);
			Assert.True(fps.DisfunctionData.DisableSprint);
		}

		[Fact]
		public void StarvationKillsWithItsReasonAndTheDeadGoToThePurgatory()
		{
			Player player = StartStoryGame();
			// With 2 HP and satiation emptied, 30 s of starvation kill the player. The reward
			// assertion assumes the skill points were 0 before this first death.
			FPSPlayer.Instance.hitPoints = 2f;
			player.PlayerData.ChangeSatiation(-100f);
			Run("wait 30");
			Assert.True(FPSPlayer.Instance.IsDead);
			Assert.Contains("window DeathWindow", Screen());
			Assert.Equal(GameSettings.S.FirstPlayerDeathReward, GlobalPlayerData.S.SkillPoints);
			Assert.Equal(1, GlobalPlayerData.S.DeathsCount);
			Assert.Equal(1, player.PlayerStatistics.TotalDeathsCount);
			Assert.Equal(1, FPSPlayer.Instance.HelperState.DeathsCount);

			// The death window's button leads to the purgatory scene. Its continue button returns
			// to the story map with the player alive and satiation refilled to 100.
			string purgatory = Run("click DeathWindow/ActionButton", "wait 5", "show");
			Assert.StartsWith("scene: purgatory\n", purgatory);
			Assert.Contains("SkillPointsLabel: " + GameSettings.S.FirstPlayerDeathReward, purgatory);

			string island = Run("click Purgatory/ContinueButton", "wait 5", "show");
			Assert.StartsWith("scene: story_map\n", island);
			Assert.False(FPSPlayer.Instance.IsDead);
			Assert.Equal(100f, player.PlayerData.Satiation);
			Assert.Contains("PlayerSatiationLabel: 100\n", island);
		}

		[Fact]
		public void AResurrectionOfferBringsTheDeadBack()
		{
			Player player = StartStoryGame();
			// A resurrection VIP item that expires 1000 s from now makes a lethal 500 damage hit
			// end in an offer to come back instead of a death.
			VIPItem resurrection = new VIPItem(Item.Types.VIP, (int)VIPItem.VIPTypes.Resurrect);
			resurrection.Amount = 1;
			resurrection.ExpirationTime = Time.time + 1000f;
			player.Inventory.AddItem(resurrection);
			FPSPlayer.Instance.ApplyDamage(null, 500f, DamageType.NOTYPE, DeathReason.FALL, false);
			Run("wait 1");
			Assert.Contains("Come back to life?", Screen());

			ClickLabeled("UIMessageBox", "Live");
			Run("wait 1");
			// Choosing Live restores MaxHP × PlayerHitPointsAfterResurrection / 100. No death is
			// counted, and the story map stays loaded.
			Assert.Equal(player.PlayerData.MaxHP * GameSettings.S.PlayerHitPointsAfterResurrection / 100f, FPSPlayer.Instance.hitPoints);
			Assert.Equal(0, GlobalPlayerData.S.DeathsCount);
			Assert.Equal("story_map", Application.loadedLevelName);
		}

		[Fact]
		public void EvacuationTakesThePlayerToThePurgatory()
		{
			Player player = StartStoryGame();
			// Evacuation must be accepted and, four seconds later, the purgatory scene must be
			// loaded.
			Assert.True(player.EvacuatePlayer());
			Run("wait 4");
			Assert.Equal(GameClient.PURGATORY_SCENE, Application.loadedLevelName);
		}

		[Fact]
		public void ASleepingBagPutOnTheBeltFromTheInventorySkipsHoursOnceInAWhile()
		{
			Player player = StartStoryGame();
			PlayerData data = player.PlayerData;
			// As the base's day offer gives it: into the inventory, not onto the belt.
			player.Inventory.AddItem(ShopsManager.S.GetAnyShopItem(203).Clone(), true);
			Run("click InventoryButton", "wait 1");
			// The label "Add item to belt" in the inventory window moves the bag onto the belt.
			// Its belt slot is then tapped as SlotButtonPrefab#3.
			ClickLabeled("InventoryWindow", "Add item to belt");
			Run("click InventoryWindow/CloseButton", "wait 1");
			FPSPlayer.Instance.hitPoints = 50f;
			data.ChangeMorale(-50f);
			float before = DayController.S.CurrentFullTime;

			Run("click SlotButtonPrefab#3");
			// One tap sleeps 8 hours (480 minutes, with one minute of slack). HP goes from 50 to
			// 80 and morale rises 30 after its drop of 50. Satiation ends at 80, and 8 hours are
			// recorded.
			Assert.InRange(DayController.S.CurrentFullTime - before, 8 * 60f, 8 * 60f + 1f);
			Assert.Equal(80f, FPSPlayer.Instance.hitPoints, 1);
			Assert.Equal(70f, data.Morale, 1);
			Assert.Equal(80f, data.Satiation, 1);
			Assert.Equal(8, player.PlayerStatistics.TotalSleepHours);

			Run("wait 3", "click SlotButtonPrefab#3", "wait 1");
			// A second tap three seconds later is refused with a cooldown message of 11 hours and
			// some minutes.
			Assert.Contains("MessageLabel: You can sleep again in 11 h 5", Screen());
		}

		[Fact]
		public void OutburstsComeOnScheduleAndHurtOutsideASanctuary()
		{
			StartStoryGame();
			// At the start the first outburst is 1 d 11 h away. Setting day 2 to one minute before
			// noon brings it within two seconds, and five seconds later HP is below 100.
			Assert.Contains("Anomaly outburst in 1 d 11 h", Screen());
			SetClock(2, 12f - 1f / 60f);
			Run("wait 2");
			Assert.True(OutburstController.S.IsInOutburst);
			Run("wait 3");
			Assert.True(FPSPlayer.Instance.hitPoints < 100f);
			Assert.Contains("Outburst ends in", Screen());

			// One minute past 13 hours the outburst ends, HP stays steady, and the next outburst
			// is shown 1 d 22 h away.
			SetClock(2, 13f + 1f / 60f);
			Run("wait 1");
			float hp = FPSPlayer.Instance.hitPoints;
			Run("wait 3");
			Assert.False(OutburstController.S.IsInOutburst);
			Assert.Equal(hp, FPSPlayer.Instance.hitPoints);
			Assert.Contains("Anomaly outburst in 1 d 22 h", Screen());
		}

		[Fact]
		public void StatisticsCountThePlaythroughAndShowInTheTasksWindow()
		{
			Player player = StartStoryGame();
			float travelled = player.PlayerStatistics.TravelledDistance;
			float played = player.PlayerStatistics.TotalGameTime;
			Vector3 start = FPSPlayer.Instance.CachedTransform.position;
			// Moving by 30 on x and 40 on z is a 3-4-5 triangle, so 50 m are added. A hit of 22
			// takes 20, which sets both the total and the largest taken damage.
			Run("move Player " + (start.x + 30f) + " " + start.y + " " + (start.z + 40f), "wait 1");
			FPSPlayer.Instance.ApplyDamage(null, 22f, DamageType.PHYSICAL, DeathReason.MONSTER, false);
			Assert.Equal(travelled + 50f, player.PlayerStatistics.TravelledDistance, 1);
			Assert.Equal(20f, player.PlayerStatistics.TotalSustainedDamage, 1);

			Assert.Equal(20f, player.PlayerStatistics.MaxTakenDamage, 1);
			Assert.Equal(played + 1f, player.PlayerStatistics.TotalGameTime);

			Run("click GlobalTasksButton", "wait 1");
			ClickLabeled("FilterButtonsGroup", "Statistics");
			string screen = Screen();
			Assert.Contains("NameLabel: Game time\n", screen);
			// The sessions row is expected as the fourth list item (ItemPrefab3) with a value of
			// 1.
			Assert.Contains("NameLabel: Game sessions\nlabel UI Root/Camera/GlobalTasksWindow/StatisticsListView/ItemPrefab3/ValueLabel: 1\n", screen);
		}

		[Fact]
		public void ThePersonaListUnlocksACharacterForSkillPoints()
		{
			Engine.LoadScene(Host.Program.FirstScene);
			Engine.Frame();
			// Twelve points less the unlock cost of 10 leave 2. After the unlock, its button
			// disappears.
			GlobalPlayerData.S.SkillPoints = 12;
			// No menu entry leads here (a new game plays character 0), so the list is opened as its state.
			UIGameMenu.Instance.CurrentState = UIGameMenu.States.PERSONA;
			Engine.Frame();
			Assert.Contains("ItemPrefab1/Label: Soldier\n", Screen());

			string locked = Run("click StatesListView/ItemPrefab1", "show");
			Assert.Contains("TitleLabel: Costs 10 skill points\n", locked);
			Assert.Contains("UnlockButton/OverlayLabel: 10\n", locked);
			Run("click UnlockButton");
			Assert.True(GlobalPlayerData.S.IsCharacterPurchased(1));
			Assert.Equal(2, GlobalPlayerData.S.SkillPoints);
			Assert.DoesNotContain("UnlockButton", Screen());
		}

		[Fact]
		public void ACharacterGivesItsCharacteristicsAndResistances()
		{
			StartStoryGame();
			PlayerData data = GameClient.player.PlayerData;
			Assert.Equal(25f, data.StrengthValue);
			// Switching the story mode's character to 1 and resetting characteristics gives 35
			// strength and 120 max HP. Current HP stays 100. A hit of 23.5 then costs 23.5 × 0.9 /
			// 1.15 ≈ 18.39.
			GlobalPlayerData.S.GetModeData(GameModes.STORY).CurrentCharacterID = 1;
			data.ResetCharacteristics();

			Assert.Equal(35f, data.StrengthValue);
			Assert.Equal(120f, data.MaxHP);
			FPSPlayer.Instance.ApplyDamage(null, 23.5f, DamageType.PHYSICAL, DeathReason.MONSTER, false);
			Assert.Equal(100f - 23.5f * 0.9f / 1.15f, FPSPlayer.Instance.hitPoints, 3);
		}
	}
}
