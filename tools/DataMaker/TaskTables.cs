/*
 * Builds the task and world data sets. It writes five identifier tables from the Ids name maps,
 * then game settings, maps, locations, quests, global tasks, one challenge, helper messages, help
 * sections, the hermit NPC and the contract generator settings, each saved through Program.Write
 * with its round-trip check. Maps and Locations use the same IDs and scene names for each of the
 * three modes. Items builds the PlayerItemData entries that both of them and the quests use. The
 * story quests form a chain through RequiredQuestIDsList, and the settings' shortcut map points at
 * the first two of them.
 */
using System.Collections.Generic;

namespace DataMaker
{
	/// <summary>
	/// Maps and locations, quests, global tasks, the challenge, the helper's messages, NPCs and the
	/// contracts generator.
	/// </summary>
	public static class TaskTables
	{
		/// <summary>
		/// Sets are written in this order. The first one whose Load does not read back its Save
		/// throws, and no set after it is written in that run.
		/// </summary>
		public static void Write()
		{
			Program.WriteIds<MapIdentifiers>(StorageNames.MapIDs, Ids.Maps);
			Program.WriteIds<QuestTaskIdentifiers>(StorageNames.QuestTaskIDs, Ids.Quests);
			Program.WriteIds<GlobalTaskIdentifiers>(StorageNames.GlobalTaskIDs, Ids.GlobalTasks);
			Program.WriteIds<ChallengeTaskIdentifiers>(StorageNames.ChallengeTaskIDs, Ids.Challenges);
			Program.WriteIds<NPCIdentifiers>(StorageNames.NPCIDs, Ids.NPCs);

			// The settings' defaults stand but for the recipes the HUD's night and outburst hints
			// build, and the story tutorial's craft shortcuts.
			Program.Write(StorageNames.Settings, "Data", new GameSettings
			{
				NightMessageCampfireIdentifier = Ids.CampfireRecipe, OutburstMessageSanctuaryIdentifier = Ids.SanctuaryRecipe,
				RecipeShortcutAlwaysShownInTutorial = Ids.FirewoodRecipe,
				TutorialQuestsNeededToUnblockShortcutsMap = { { Ids.CampfireRecipe, Ids.GatherFirewood }, { Ids.CookedMeatRecipe, Ids.CookMeat }, { Ids.BandageRecipe, Ids.CookMeat } },
			});
			Program.Write(StorageNames.Maps, "Data", Maps());
			// Keyed by the same IDs as Maps, with matching scene names.
			Program.Write(StorageNames.LocationsData, "Data", Locations());
			Program.Write(StorageNames.QuestTasks, "Data", Quests());
			Program.Write(StorageNames.GlobalTasks, "Data", GlobalTasks());
			// A single challenge: kill 5 wolves at difficulty 1 for 2 skill points and 3 raw meat.
			// The item reward names its item by ID; the skill point reward needs no ID.
			Program.Write(StorageNames.ChallengeTasks, "Data", new ChallengeTasksSettings
			{
				Descriptors =
				{
					new ChallengeTaskDescriptor { ChallengeTaskID = Ids.Hunter, TaskType = TaskTypes.KILL_MOB, TargetID = Ids.Wolf, TargetObjectsCount = 5, Difficulty = 1, RewardsList =
					{
						new ChallengeTaskReward { Type = ChallengeTaskReward.RewardTypes.SKILL_POINTS, Amount = 2 },
						new ChallengeTaskReward { Type = ChallengeTaskReward.RewardTypes.ITEM, ID = Ids.RawMeat, Amount = 3 },
					} },
				},
			});
			// Each message sets a different trigger field: a linked quest (1 and 2), a minimum day
			// (3), a minimum death count (4) or an area (5). Message 4 is blocking and sets no
			// Duration, so it keeps the class default.
			Program.Write(StorageNames.HelperData, "Data", new HelperSystem
			{
				UpdateDelay = 1f,
				Messages =
				{
					new Helper { ID = 1, LocalizationKey = "Helper/Welcome", MessageType = Helper.MessageTypes.QUEST, Duration = 6f, LinkedQuestID = Ids.GatherFirewood },
					new Helper { ID = 2, LocalizationKey = "Helper/Campfire", MessageType = Helper.MessageTypes.LIGHTBULB, Duration = 6f, LinkedQuestID = Ids.CookMeat },
					new Helper { ID = 3, LocalizationKey = "Helper/Night", MessageType = Helper.MessageTypes.LIGHTBULB, Duration = 6f, MinDay = 2 },
					new Helper { ID = 4, LocalizationKey = "Helper/Death", MessageType = Helper.MessageTypes.LIGHTBULB, IsBlocking = true, MinDeathsCount = 1 },
					new Helper { ID = 5, LocalizationKey = "Helper/Shore", MessageType = Helper.MessageTypes.LIGHTBULB, Duration = 6f, AreaID = 1 },
				},
			});
			// Three sections. Each title and text key follows Help/Topic/Title and
			// Help/Topic/Text, with a texture named after the same topic.
			Program.Write(StorageNames.HelpData, "Data", new HelpManager
			{
				HelpSections =
				{
					new HelpSectionData { TitleLocalizationKey = "Help/Survival/Title", DescriptionLocalizationKey = "Help/Survival/Text", TextureName = "help_survival" },
					new HelpSectionData { TitleLocalizationKey = "Help/Crafting/Title", DescriptionLocalizationKey = "Help/Crafting/Text", TextureName = "help_crafting" },
					new HelpSectionData { TitleLocalizationKey = "Help/Night/Title", DescriptionLocalizationKey = "Help/Night/Text", TextureName = "help_night" },
				},
			});
			// The hermit is keyed by its own ID, the same ID the CookMeat quest names as its
			// dialog NPC.
			Program.Write(StorageNames.NPCs, "Data", new NPCsManager
			{
				NPCsMap = { { Ids.Hermit, new NPCData { ID = Ids.Hermit, IconName = "hermit" } } },
			});
			// LocationsList holds the survival and story maps, and every template's LocationID is
			// one of them. The survival templates ask for 2 to 5 wolves or 5 to 10 branches. The
			// story map's templates ask for 1 to 3 wolves or 5 to 10 stones, with the same
			// per-object experience and money as survival.
			Program.Write(StorageNames.TaskGeneratorSet, "Data", new TasksGeneratorSettingsReal
			{
				LocationsList = { Ids.SurvivalMap, Ids.StoryMap },
				DeathPenalty = 50, ContractsLimit = 3, OfferLifetime = 3600, ContractTimeLimit = 1800f,
				Templates =
				{
					new TasksGeneratorSettingsReal.ContractTemplate { LocationID = Ids.SurvivalMap, Type = TaskTypes.KILL_MOB, TargetID = Ids.Wolf, MinCount = 2, MaxCount = 5, ExperiencePerObject = 20, MoneyPerObject = 10 },
					new TasksGeneratorSettingsReal.ContractTemplate { LocationID = Ids.SurvivalMap, Type = TaskTypes.FIND_ITEM, TargetID = Ids.Branch, MinCount = 5, MaxCount = 10, ExperiencePerObject = 5, MoneyPerObject = 2 },
					// The story map's board, offered there once its tutorial is over and no quest is taken there.
					new TasksGeneratorSettingsReal.ContractTemplate { LocationID = Ids.StoryMap, Type = TaskTypes.KILL_MOB, TargetID = Ids.Wolf, MinCount = 1, MaxCount = 3, ExperiencePerObject = 20, MoneyPerObject = 10 },
					new TasksGeneratorSettingsReal.ContractTemplate { LocationID = Ids.StoryMap, Type = TaskTypes.FIND_ITEM, TargetID = Ids.Stone, MinCount = 5, MaxCount = 10, ExperiencePerObject = 5, MoneyPerObject = 2 },
				},
			});
		}

		#region Maps and locations: one map a mode, played in the scene of the same-ID location
		/// <summary>
		/// Each map is added under its own ID. The story map sets no CostInSkillPoints; survival
		/// costs 10 and adventure 15. Only adventure sets AdventurePointsReward, a
		/// MinStory1ModeSurvivedDays of 3 and a limit of one moon stone.
		/// </summary>
		static MapsDescriptions Maps()
		{
			MapsDescriptions maps = new MapsDescriptions();
			foreach (MapDescription map in new[]
			{
				new MapDescription { ID = Ids.StoryMap, Mode = GameModes.STORY, SceneName = Ids.StoryScene, Difficulty = 1,
					DefaultPlayerItemsList = { Items(Ids.Knife, 1), Items(Ids.Berries, 3), Items(Ids.Water, 2) } },
				new MapDescription { ID = Ids.SurvivalMap, Mode = GameModes.SURVIVAL, SceneName = Ids.SurvivalScene, Difficulty = 2, CostInSkillPoints = 10,
					DefaultPlayerItemsList = { Items(Ids.Knife, 1), Items(Ids.Berries, 5), Items(Ids.Water, 3), Items(Ids.Bandage, 2), Items(Ids.Firewood, 2) } },
				new MapDescription { ID = Ids.AdventureMap, Mode = GameModes.ADVENTURE, SceneName = Ids.AdventureScene, Difficulty = 2, CostInSkillPoints = 15,
					AdventurePointsReward = 10, MinStory1ModeSurvivedDays = 3,
					DefaultPlayerItemsList = { Items(Ids.Knife, 1), Items(Ids.Pistol, 1), Items(Ids.PistolAmmo, 20), Items(Ids.Bandage, 2) },
					ItemLimitations = { { Ids.MoonStone, 1 } } },
			})
				maps.Descriptions.Add(map.ID, map);
			return maps;
		}

		/// <summary>
		/// Each location lists one backpack as its default item, kept apart from its map's starting
		/// items.
		/// </summary>
		static LocationsManager Locations()
		{
			LocationsManager locations = new LocationsManager();
			foreach (LocationData location in new[]
			{
				new LocationData { ID = Ids.StoryMap, SceneName = Ids.StoryScene, DefaultPlayerItemsList = { Items(Ids.Backpack, 1) } },
				new LocationData { ID = Ids.SurvivalMap, SceneName = Ids.SurvivalScene, DefaultPlayerItemsList = { Items(Ids.Backpack, 1) } },
				new LocationData { ID = Ids.AdventureMap, SceneName = Ids.AdventureScene, DefaultPlayerItemsList = { Items(Ids.Backpack, 1) } },
			})
				locations.LocationsMap.Add(location.ID, location);
			return locations;
		}

		/// <summary>
		/// Maps, locations and quests all use this to build an item-and-amount entry.
		/// </summary>
		public static PlayerItemData Items(int itemID, int amount)
		{
			return new PlayerItemData { ItemID = itemID, Amount = amount };
		}
		#endregion

		#region Quests: the story map's tutorial chain and the adventure's goal
		/// <summary>
		/// GatherFirewood requires nothing, CookMeat requires it, and SurviveDays requires
		/// CookMeat. The story chain therefore runs in that order and ends at the final primary
		/// quest. SalvageBunker, on the adventure map, has no requirement and is also marked final.
		/// The two tutorial quests unlock the recipes that the settings' shortcut map ties to them.
		/// </summary>
		static QuestTasksSettings Quests()
		{
			return new QuestTasksSettings
			{
				Descriptors =
				{
					new QuestTaskDescriptor { ID = Ids.GatherFirewood, MapID = Ids.StoryMap, TaskType = TaskTypes.FIND_ITEM, TargetID = Ids.Firewood, TargetObjectsCount = 2,
						IsPrimaryQuest = true, IsTutorialQuest = true, UnlockedActionType = QuestTaskDescriptor.UnlockedActionTypes.ALLOW_INVENTORY_ACCESS,
						UnlockedRecipeIDsList = { Ids.FirewoodRecipe, Ids.CampfireRecipe }, ExperienceReward = 50, RewardItemsList = { Items(Ids.Bandage, 1), Items(Ids.RawMeat, 1) } },
					new QuestTaskDescriptor { ID = Ids.CookMeat, MapID = Ids.StoryMap, TaskType = TaskTypes.FIND_ITEM, TargetID = Ids.CookedMeat, TargetObjectsCount = 1,
						IsPrimaryQuest = true, IsTutorialQuest = true, DialogNPCID = Ids.Hermit, RequiredQuestIDsList = { Ids.GatherFirewood }, ActivationSoundPath = "Sounds/Quests/Hermit",
						UnlockedRecipeIDsList = { Ids.CookedMeatRecipe, Ids.BandageRecipe }, ExperienceReward = 100, SkillPointsReward = 1,
						RewardItemsList = { Items(Ids.RawMeat, 2) } },
					new QuestTaskDescriptor { ID = Ids.SurviveDays, MapID = Ids.StoryMap, TaskType = TaskTypes.SURVIVE, TargetObjectsCount = 3, Difficulty = 1,
						IsPrimaryQuest = true, IsFinalPrimaryQuest = true, RequiredQuestIDsList = { Ids.CookMeat }, ExperienceReward = 200, SkillPointsReward = 2,
						// Taken once the tutorial is over, when the anvil's grenades can be made.
						UnlockedActionType = QuestTaskDescriptor.UnlockedActionTypes.ALLOW_THROWABLE_WEAPONS },
					new QuestTaskDescriptor { ID = Ids.SalvageBunker, MapID = Ids.AdventureMap, TaskType = TaskTypes.FIND_ITEM, TargetID = Ids.ScrapMetal, TargetObjectsCount = 5,
						Difficulty = 1, IsPrimaryQuest = true, IsFinalPrimaryQuest = true, ExperienceReward = 100 },
				},
			};
		}

		/// <summary>
		/// Each task lists the modes it runs in. CraftBandages is the only one without
		/// RewardItemAmountOverride, so its amount stays at the class default. SalvageScrap
		/// overrides its amount to 50, and CollectBerries is the only task with no Difficulty set.
		/// </summary>
		static GlobalTasksSettings GlobalTasks()
		{
			return new GlobalTasksSettings
			{
				Descriptors =
				{
					new GlobalTaskDescriptor { GlobalTaskID = Ids.CollectBerries, SupportedGameModesList = { GameModes.STORY, GameModes.SURVIVAL }, TaskType = TaskTypes.FIND_ITEM,
						TargetID = Ids.Berries, TargetObjectsCount = 10, RewardItemID = Ids.CookedMeat, RewardItemAmountOverride = 2 },
					new GlobalTaskDescriptor { GlobalTaskID = Ids.SurviveWeek, SupportedGameModesList = { GameModes.SURVIVAL }, TaskType = TaskTypes.SURVIVE,
						TargetObjectsCount = 7, Difficulty = 2, RewardItemID = Ids.Painkillers, RewardItemAmountOverride = 2 },
					new GlobalTaskDescriptor { GlobalTaskID = Ids.CraftBandages, SupportedGameModesList = { GameModes.SURVIVAL, GameModes.ADVENTURE }, TaskType = TaskTypes.FIND_ITEM,
						TargetID = Ids.Bandage, TargetObjectsCount = 3, Difficulty = 1, RewardItemID = Ids.Jacket },
					new GlobalTaskDescriptor { GlobalTaskID = Ids.SalvageScrap, SupportedGameModesList = { GameModes.STORY, GameModes.SURVIVAL }, TaskType = TaskTypes.FIND_ITEM,
						TargetID = Ids.ScrapMetal, TargetObjectsCount = 5, Difficulty = 1, RewardItemID = Ids.Plasm, RewardItemAmountOverride = 50 },
				},
			};
		}
		#endregion
	}
}
