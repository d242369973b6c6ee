/*
 * Builds the player data sets and passes each to Program.Write. That method saves the set, checks
 * that a fresh instance loads back every byte and saves the same bytes again, and only then writes
 * FOLDER/Data.bytes. The three identifier tables come from the Ids name maps; the other sets are
 * built inline or by DayOffers and Skills. A set that fails this round trip throws, so no set
 * after it is written in that run.
 */
using System.Collections.Generic;
using Debuffs;

namespace DataMaker
{
	/// <summary>
	/// Characters, skills, levels, day bonuses and debuff descriptions.
	/// </summary>
	public static class PlayerTables
	{
		public static void Write()
		{
			Program.WriteIds<CharactersIdentifiers>(StorageNames.CharacterIDs, Ids.Characters);
			Program.WriteIds<DayBonusIdentifiers>(StorageNames.DayBonusIDs, Ids.DayBonuses);
			Program.WriteIds<DebuffIdentifiers>(StorageNames.DebuffIDs, Ids.Debuffs);

			// Survivor leaves CostInSkillPoints at its class default. Soldier costs 10 skill
			// points and carries one damage type with one modifier of 0.9.
			Program.Write(StorageNames.Characters, "Data", new CharactersDescriptions
			{
				Descriptions =
				{
					{ Ids.Survivor, new CharacterDescription { ID = Ids.Survivor, Strength = 25f, Vitality = 10f, Stamina = 10f, MaxHealth = 100f } },
					{ Ids.Soldier, new CharacterDescription { ID = Ids.Soldier, Strength = 35f, Vitality = 15f, Stamina = 12f, MaxHealth = 120f, CostInSkillPoints = 10,
						DamageTypes = { DamageType.PHYSICAL }, DamageMods = { 0.9f } } },
				},
			});
			Program.Write(StorageNames.SkillsData, "Data", Skills());
			// There are four entries, so by the rule below the table runs from level 1 to level 5.
			// Levels[0] holds 100 experience and two bandages.
			Program.Write(StorageNames.Levelup, "Data", new LevelupData
			{
				// Levels[n] takes the player from level n + 1 to n + 2.
				Levels =
				{
					new LevelupData.Level { Experience = 100, ItemRewards = { { Ids.Bandage, 2 } } },
					new LevelupData.Level { Experience = 300, ItemRewards = { { Ids.Painkillers, 1 } } },
					new LevelupData.Level { Experience = 600, ItemRewards = { { Ids.PistolAmmo, 10 } } },
					new LevelupData.Level { Experience = 1000, ItemRewards = { { Ids.Jacket, 1 } } },
				},
			});
			// One entry per day, keyed 1 to 7. Each day gives one skill point except day 7, which
			// gives 3, so a full week yields 9.
			DayBonusesData days = new DayBonusesData();
			for (int day = 1; day <= 7; day++)
				days.Days.Add(day, new DayData { Bonuses = { { Ids.DaySkillPoints, day == 7 ? 3 : 1 } }, ShopOffers = DayOffers(day) });
			Program.Write(StorageNames.DayBonuses, "Data", days);
			// Only Radiation sets a Period and only Poisoning a Probability (0.5); every field
			// left unset keeps its class default.
			Program.Write(StorageNames.Debuffs, "Data", new DebuffsDescriptions
			{
				Descriptions =
				{
					{ Ids.Bleeding, new AllDebuffParameters { type = DebuffType.DOTDAMAGE, DamageType = DamageType.PHYSICAL, Damage = 10f, Duration = 10f } },
					{ Ids.Radiation, new AllDebuffParameters { type = DebuffType.RADIATION, DamageType = DamageType.RADIATION, Damage = 5f, Duration = 30f, Period = 2f } },
					{ Ids.Poisoning, new AllDebuffParameters { type = DebuffType.DOTDAMAGE, DamageType = DamageType.BIO, Damage = 15f, Duration = 15f, Probability = 0.5f } },
				},
			});
		}

		/// <summary>
		/// The purgatory's offers for skill points on a day: food and bandages, a recipe's item, and
		/// from the third day a VIP service.
		/// </summary>
		static List<DayShopData> DayOffers(int day)
		{
			// Every day gets these three offers. The recipe offer alternates: the grenade recipe
			// on even days, the sleeping bag recipe on odd days. It sets no Amount.
			List<DayShopData> offers = new List<DayShopData>
			{
				new DayShopData { EntityID = Ids.CookedMeat, Amount = 2, CostInSkillPoints = 1 },
				new DayShopData { EntityID = Ids.Bandage, Amount = 3, CostInSkillPoints = 1 },
				new DayShopData { Type = DayShopData.EntityTypes.RECIPE, EntityID = day % 2 == 0 ? Ids.GrenadeRecipe : Ids.SleepingBagRecipe, CostInSkillPoints = 2 },
			};
			// Days 1 and 2 get three offers. From day 3 a fourth, costing 4 points, is added:
			// Resurrection on odd days (3, 5, 7) and Evacuation on even days (4, 6).
			if (day >= 3)
				offers.Add(new DayShopData { EntityID = day % 2 == 0 ? Ids.Evacuation : Ids.Resurrection, CostInSkillPoints = 4 });
			return offers;
		}

		/// <summary>
		/// Two ranks of the main groups and one of the rest; a rank stays locked until the one below is learned.
		/// </summary>
		static PlayerSkills Skills()
		{
			PlayerSkills skills = new PlayerSkills();
			// IDs run 1 to 6 without gaps. Taking both strength ranks costs 1 + 3 = 4 points.
			// Craft and radiation have a single rank each at 2 points.
			skills.SkillsList.AddRange(new[]
			{
				new Skill(Skill.Groups.STRENGTH) { ID = 1, Rank = 1, BoostPercent = 10f, SkillPointsCost = 1, IconName = "strength" },
				new Skill(Skill.Groups.STRENGTH) { ID = 2, Rank = 2, BoostPercent = 20f, SkillPointsCost = 3, IconName = "strength" },
				new Skill(Skill.Groups.HEALTH) { ID = 3, Rank = 1, BoostPercent = 10f, SkillPointsCost = 1, IconName = "health" },
				new Skill(Skill.Groups.HEALTH) { ID = 4, Rank = 2, BoostPercent = 20f, SkillPointsCost = 3, IconName = "health" },
				new Skill(Skill.Groups.CRAFT_MASTERY) { ID = 5, Rank = 1, BoostPercent = 15f, SkillPointsCost = 2, IconName = "craft" },
				new Skill(Skill.Groups.RADIATION_PROTECTION) { ID = 6, Rank = 1, BoostPercent = 15f, SkillPointsCost = 2, IconName = "radiation" },
			});
			return skills;
		}
	}
}
