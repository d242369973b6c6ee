/*
 * Pairs every cross-referenced ID constant with a dictionary that maps the ID to its name in that
 * identifier table, with one dictionary per table. The data builders use the constants wherever
 * one record points at another, such as a recipe's resulting item or a loot variant's entity. Only
 * the dictionaries are handed to the identifier-table writers. Numbering is per table, so the same
 * number, such as 1, means different things in recipes, loot groups and blueprints. Adding an ID
 * needs both a constant and a dictionary entry, or the record exists without a named identifier.
 */
using System.Collections.Generic;

namespace DataMaker
{
	/// <summary>
	/// The ID plan: every ID that one data set gives and another refers to, with the name its
	/// identifiers table holds (the locale keys are built from these names: "Items/BERRIES" ...).
	/// </summary>
	public static class Ids
	{
		#region Maps (MapIdentifiers) and their locations: one location per map scene, same ID; the story map is 0, the menu's default
		/// <summary>
		/// Const values are copied into the code that uses them when that code is compiled, so
		/// changing any constant in this class requires rebuilding every project that reads it.
		/// </summary>
		public const int StoryMap = 0, SurvivalMap = 1, AdventureMap = 2;
		/// <summary>
		/// The scene names are plain strings and appear in no dictionary here.
		/// </summary>
		public const string StoryScene = "story_map", SurvivalScene = "survival_map", AdventureScene = "adventure_map";
		/// <summary>
		/// A collection initializer calls Add, so a repeated key would throw when the class is
		/// first initialized and every later use of Ids would fail; the same holds for each
		/// dictionary below.
		/// </summary>
		public static readonly Dictionary<int, string> Maps = new Dictionary<int, string>
		{
			{ StoryMap, "ISLAND" }, { SurvivalMap, "WASTELAND" }, { AdventureMap, "BUNKER" },
		};
		#endregion

		#region Characters (CharactersIdentifiers): a new game and every adventure play character 0
		public const int Survivor = 0, Soldier = 1;
		public static readonly Dictionary<int, string> Characters = new Dictionary<int, string>
		{
			{ Survivor, "SURVIVOR" }, { Soldier, "SOLDIER" },
		};
		#endregion

		#region Items (ItemIdentifiers): weapons 1xx, wear 2xx, consumables 3xx, constructions 4xx, resources 5xx, books and blueprints 6xx, artifacts 7xx, special 9xx
		/// <summary>
		/// The silencer, 107, is numbered among the weapons, although ItemTables builds it as a
		/// weapon modifier.
		/// </summary>
		public const int Knife = 101, Pistol = 102, PistolAmmo = 103, Axe = 104, FishingRod = 105, Grenade = 106;
		public const int PistolSilencer = 107;
		public const int Jacket = 201, Backpack = 202, SleepingBag = 203;
		public const int Berries = 301, RawMeat = 302, CookedMeat = 303, Water = 304, Bandage = 305, Painkillers = 306, RawFish = 307;
		/// <summary>
		/// Construction items run from 401 to 415; ItemTables builds the stove and the fireplace
		/// with the campfire's item class.
		/// </summary>
		public const int Campfire = 401, Firewood = 402, Sanctuary = 403;
		/// <summary>
		/// Each of these stations and buildings has a same-named recipe in Recipes, numbered 8 to
		/// 19 there.
		/// </summary>
		public const int Workbench = 404, Anvil = 405, MetalWorkbench = 406, PotStill = 407, Fumatory = 408, Stove = 409, Fireplace = 410,
			Turret = 411, Trap = 412, Warehouse = 413, Tent = 414, Garden = 415;
		public const int Branch = 501, Stone = 502, ScrapMetal = 503, Cloth = 504;
		public const int SurvivalGuide = 601, PistolScheme = 602;
		public const int MoonStone = 701;
		/// <summary>
		/// Skill points and the specials 902 to 905 are bank items in ItemTables, and each one is
		/// marked unsellable there.
		/// </summary>
		public const int SkillPoints = 901;
		public const int Evacuation = 902, Resurrection = 903, Plasm = 904, Crystals = 905;
		/// <summary>
		/// Most names repeat the constant's name in upper case, but Evacuation and Resurrection are
		/// named VIP_EVACUATION and VIP_RESURRECTION, so their names must be looked up here, not
		/// derived from the constants.
		/// </summary>
		public static readonly Dictionary<int, string> Items = new Dictionary<int, string>
		{
			{ Knife, "KNIFE" }, { Pistol, "PISTOL" }, { PistolAmmo, "PISTOL_AMMO" }, { Axe, "AXE" }, { FishingRod, "FISHING_ROD" }, { Grenade, "GRENADE" },
			{ PistolSilencer, "PISTOL_SILENCER" },
			{ Jacket, "JACKET" }, { Backpack, "BACKPACK" }, { SleepingBag, "SLEEPING_BAG" },
			{ Berries, "BERRIES" }, { RawMeat, "RAW_MEAT" }, { CookedMeat, "COOKED_MEAT" }, { Water, "WATER" }, { Bandage, "BANDAGE" }, { Painkillers, "PAINKILLERS" }, { RawFish, "RAW_FISH" },
			{ Campfire, "CAMPFIRE" }, { Firewood, "FIREWOOD" }, { Sanctuary, "SANCTUARY" },
			{ Workbench, "WORKBENCH" }, { Anvil, "ANVIL" }, { MetalWorkbench, "METAL_WORKBENCH" }, { PotStill, "POT_STILL" }, { Fumatory, "FUMATORY" },
			{ Stove, "STOVE" }, { Fireplace, "FIREPLACE" }, { Turret, "TURRET" }, { Trap, "TRAP" }, { Warehouse, "WAREHOUSE" }, { Tent, "TENT" }, { Garden, "GARDEN" },
			{ Branch, "BRANCH" }, { Stone, "STONE" }, { ScrapMetal, "SCRAP_METAL" }, { Cloth, "CLOTH" },
			{ SurvivalGuide, "SURVIVAL_GUIDE" }, { PistolScheme, "PISTOL_SCHEME" },
			{ MoonStone, "MOON_STONE" },
			{ SkillPoints, "SKILL_POINTS" },
			{ Evacuation, "VIP_EVACUATION" }, { Resurrection, "VIP_RESURRECTION" }, { Plasm, "PLASM" }, { Crystals, "CRYSTALS" },
		};
		#endregion

		#region Shops (ShopIdentifiers): a shop's ID is its ShopData.Categories value
		/// <summary>
		/// Casting the ShopData.Categories values makes each shop's ID equal to its category value,
		/// so renumbering that enum changes these IDs as well.
		/// </summary>
		public const int EquipmentShop = (int)ShopData.Categories.EQUIPMENT, WeaponsShop = (int)ShopData.Categories.WEAPONS, Bank = (int)ShopData.Categories.BANK;
		public static readonly Dictionary<int, string> Shops = new Dictionary<int, string>
		{
			{ EquipmentShop, "EQUIPMENT" }, { WeaponsShop, "WEAPONS" }, { Bank, "BANK" },
		};
		#endregion

		#region Recipes (RecipeIdentifiers), blueprints (BlueprintIdentifiers), item templates
		/// <summary>
		/// Recipe IDs are their own sequence starting at 1. Most recipe names equal the produced
		/// item's name; for example, AmmoRecipe is named "PISTOL_AMMO" and SilencerRecipe
		/// "PISTOL_SILENCER".
		/// </summary>
		public const int FirewoodRecipe = 1, CampfireRecipe = 2, BandageRecipe = 3, CookedMeatRecipe = 4, AmmoRecipe = 5, SanctuaryRecipe = 6, PistolRecipe = 7;
		public const int WorkbenchRecipe = 8, AnvilRecipe = 9, MetalWorkbenchRecipe = 10, PotStillRecipe = 11, FumatoryRecipe = 12, StoveRecipe = 13, FireplaceRecipe = 14,
			TurretRecipe = 15, TrapRecipe = 16, WarehouseRecipe = 17, TentRecipe = 18, GardenRecipe = 19;
		/// <summary>
		/// These four follow the construction recipes 8 to 19; three are made at a station and the
		/// sleeping bag from the default type.
		/// </summary>
		public const int JacketRecipe = 20, GrenadeRecipe = 21, SilencerRecipe = 22, SleepingBagRecipe = 23;
		public static readonly Dictionary<int, string> Recipes = new Dictionary<int, string>
		{
			{ FirewoodRecipe, "FIREWOOD" }, { CampfireRecipe, "CAMPFIRE" }, { BandageRecipe, "BANDAGE" }, { CookedMeatRecipe, "COOKED_MEAT" }, { AmmoRecipe, "PISTOL_AMMO" }, { SanctuaryRecipe, "SANCTUARY" }, { PistolRecipe, "PISTOL" },
			{ WorkbenchRecipe, "WORKBENCH" }, { AnvilRecipe, "ANVIL" }, { MetalWorkbenchRecipe, "METAL_WORKBENCH" }, { PotStillRecipe, "POT_STILL" }, { FumatoryRecipe, "FUMATORY" },
			{ StoveRecipe, "STOVE" }, { FireplaceRecipe, "FIREPLACE" }, { TurretRecipe, "TURRET" }, { TrapRecipe, "TRAP" }, { WarehouseRecipe, "WAREHOUSE" }, { TentRecipe, "TENT" }, { GardenRecipe, "GARDEN" },
			{ JacketRecipe, "JACKET" }, { GrenadeRecipe, "GRENADE" }, { SilencerRecipe, "PISTOL_SILENCER" }, { SleepingBagRecipe, "SLEEPING_BAG" },
		};
		/// <summary>
		/// In ItemTables this blueprint points at PistolRecipe and requires one PistolScheme item
		/// and three scrap metal.
		/// </summary>
		public const int PistolBlueprint = 1;
		public static readonly Dictionary<int, string> Blueprints = new Dictionary<int, string> { { PistolBlueprint, "PISTOL" } };
		/// <summary>
		/// This is a template ID, not an item ID: the worn jacket template is 1 in the template
		/// table, while the jacket item it describes is 201. It has no name dictionary.
		/// </summary>
		public const int WornJacketTemplate = 1;
		#endregion

		#region Loot: drop lists (DropListIdentifiers) of loot groups (LootGroupIdentifiers)
		/// <summary>
		/// In ItemTables the trap item also uses SupplyChest as its DropListID.
		/// </summary>
		public const int SupplyChest = 1, TreeDrop = 2, BushDrop = 3;
		public const int AnomalyCache = 4;
		public static readonly Dictionary<int, string> DropLists = new Dictionary<int, string> { { SupplyChest, "SUPPLY_CHEST" }, { TreeDrop, "TREE" }, { BushDrop, "BUSH" }, { AnomalyCache, "ANOMALY_CACHE" } };
		/// <summary>
		/// The drop lists in ItemTables use these groups: SupplyChest draws from 1, 2 and 3, the
		/// tree from 4, the bush from 5 and the anomaly cache from 6 and 7.
		/// </summary>
		public const int FoodLoot = 1, ResourceLoot = 2, RareLoot = 3, WoodLoot = 4, BerryLoot = 5;
		public const int PlasmLoot = 6, ModifierLoot = 7;
		public static readonly Dictionary<int, string> LootGroups = new Dictionary<int, string>
		{
			{ FoodLoot, "FOOD" }, { ResourceLoot, "RESOURCES" }, { RareLoot, "RARE" }, { WoodLoot, "WOOD" }, { BerryLoot, "BERRIES" },
			{ PlasmLoot, "PLASM" }, { ModifierLoot, "MODIFIERS" },
		};
		#endregion

		#region In-app purchase containers (IAPIdentifiers: the store's good IDs)
		/// <summary>
		/// These are container IDs, not item IDs. SkillPointsPack gives item 901 and the passes
		/// give items 902 and 903.
		/// </summary>
		public const int SkillPointsPack = 1, StarterKit = 2, EvacuationPass = 3, ResurrectionPass = 4;
		public const int CrystalsPack = 5;
		/// <summary>
		/// The names are lower-case store-style identifiers, unlike the upper-case names in the
		/// other tables; "skill_points_10" matches the 10 skill points that container gives.
		/// </summary>
		public static readonly Dictionary<int, string> IAP = new Dictionary<int, string>
		{
			{ SkillPointsPack, "skill_points_10" }, { StarterKit, "starter_kit" },
			{ EvacuationPass, "vip_evacuation" }, { ResurrectionPass, "vip_resurrection" },
			{ CrystalsPack, "crystals" },
		};
		#endregion

		#region Tasks: quests (QuestTaskIdentifiers), global tasks, challenges, helper messages, NPCs
		/// <summary>
		/// The quest IDs need not be contiguous: they jump from 3 to 11.
		/// </summary>
		public const int GatherFirewood = 1, CookMeat = 2, SurviveDays = 3, SalvageBunker = 11;
		public static readonly Dictionary<int, string> Quests = new Dictionary<int, string>
		{
			{ GatherFirewood, "GATHER_FIREWOOD" }, { CookMeat, "COOK_MEAT" }, { SurviveDays, "SURVIVE_DAYS" }, { SalvageBunker, "SALVAGE_BUNKER" },
		};
		/// <summary>
		/// Global tasks form a separate table from quests, so CollectBerries = 1 does not clash
		/// with GatherFirewood = 1.
		/// </summary>
		public const int CollectBerries = 1, SurviveWeek = 2, CraftBandages = 3, SalvageScrap = 4;
		public static readonly Dictionary<int, string> GlobalTasks = new Dictionary<int, string>
		{
			{ CollectBerries, "COLLECT_BERRIES" }, { SurviveWeek, "SURVIVE_WEEK" }, { CraftBandages, "CRAFT_BANDAGES" },
			{ SalvageScrap, "SALVAGE_SCRAP" },
		};
		/// <summary>
		/// Hunter and Hermit are both 1, each in its own table.
		/// </summary>
		public const int Hunter = 1;
		public static readonly Dictionary<int, string> Challenges = new Dictionary<int, string> { { Hunter, "HUNTER" } };
		public const int Hermit = 1;
		public static readonly Dictionary<int, string> NPCs = new Dictionary<int, string> { { Hermit, "HERMIT" } };
		#endregion

		#region Creatures (MobIdentifiers, MobTypeIdentifiers)
		/// <summary>
		/// Mobs, mob types and mob groups are three separate tables: Animal is the only type, and
		/// each group shares its number with its mob, wolf 1 and boar 2.
		/// </summary>
		public const int Wolf = 1, Boar = 2;
		public static readonly Dictionary<int, string> Mobs = new Dictionary<int, string> { { Wolf, "WOLF" }, { Boar, "BOAR" } };
		public const int Animal = 1;
		public static readonly Dictionary<int, string> MobTypes = new Dictionary<int, string> { { Animal, "ANIMAL" } };
		public const int WolfPack = 1, Boars = 2;
		public static readonly Dictionary<int, string> MobGroups = new Dictionary<int, string> { { WolfPack, "WOLF_PACK" }, { Boars, "BOARS" } };
		#endregion

		#region Spawn zones (SpawnZoneIdentifiers) that a map's spawners name; anomaly fields (AnomalyIdentifiers) and their properties
		/// <summary>
		/// AnomalyField is a spawn-zone ID, 3, and is unrelated to RadiationField, which is anomaly
		/// 1 in its own table below.
		/// </summary>
		public const int ForestLoot = 1, WolfDen = 2, AnomalyField = 3;
		public const int Quarry = 4;
		public static readonly Dictionary<int, string> SpawnZones = new Dictionary<int, string>
		{
			{ ForestLoot, "FOREST_LOOT" }, { WolfDen, "WOLF_DEN" }, { AnomalyField, "ANOMALY_FIELD" },
			{ Quarry, "QUARRY" },
		};
		public const int RadiationField = 1;
		public static readonly Dictionary<int, string> Anomalies = new Dictionary<int, string> { { RadiationField, "RADIATION_FIELD" } };
		/// <summary>
		/// Anomaly properties are a separate table, so RadiationCore and RadiationField are both 1
		/// without clashing.
		/// </summary>
		public const int RadiationCore = 1, PulsingGrowth = 2;
		public static readonly Dictionary<int, string> AnomalyProperties = new Dictionary<int, string>
		{
			{ RadiationCore, "RADIATION_CORE" }, { PulsingGrowth, "PULSING_GROWTH" },
		};
		#endregion

		#region Player state: day bonuses (DayBonusIdentifiers; DayData looks up "SKILL_POINTS"), debuffs (DebuffIdentifiers)
		/// <summary>
		/// This day bonus has the same name, SKILL_POINTS, as item 901; names only need to be
		/// unique within their own table.
		/// </summary>
		public const int DaySkillPoints = 1;
		public static readonly Dictionary<int, string> DayBonuses = new Dictionary<int, string> { { DaySkillPoints, "SKILL_POINTS" } };
		/// <summary>
		/// ItemTables builds consumable effects from the DebuffType enum, not from these IDs.
		/// </summary>
		public const int Bleeding = 1, Radiation = 2, Poisoning = 3;
		public static readonly Dictionary<int, string> Debuffs = new Dictionary<int, string>
		{
			{ Bleeding, "BLEEDING" }, { Radiation, "RADIATION" }, { Poisoning, "POISONING" },
		};
		#endregion
	}
}
