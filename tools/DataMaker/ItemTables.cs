/*
 * Builds the item-side game data and writes it through Program. It first writes seven identifier
 * tables taken from Ids. It then writes one data set each for shops and their items, artifacts and
 * their stat maxima, recipes, blueprints, item templates, item limits, drop lists, loot groups and
 * in-app purchase containers. Records refer to each other only through the constants in Ids, so
 * each recipe result, blueprint component or loot entity must be an ID that another set defines.
 * Each item is created once, in Shops, where Shop gives it an amount of 1 and a shop-terms object.
 */
using System.Collections.Generic;
using Debuffs;
using UnityEngine;

namespace DataMaker
{
	/// <summary>
	/// Items, shops, artifacts, recipes, blueprints, loot and in-app purchase containers.
	/// </summary>
	public static class ItemTables
	{
		public static void Write()
		{
			// Only the item-side identifier tables are written here; the map, character, quest,
			// mob and other tables in Ids are not passed from this class.
			Program.WriteIds<ItemIdentifiers>(StorageNames.ItemIDs, Ids.Items);
			Program.WriteIds<ShopIdentifiers>(StorageNames.ShopIDs, Ids.Shops);
			Program.WriteIds<RecipeIdentifiers>(StorageNames.RecipeIDs, Ids.Recipes);
			Program.WriteIds<BlueprintIdentifiers>(StorageNames.BlueprintIDs, Ids.Blueprints);
			Program.WriteIds<DropListIdentifiers>(StorageNames.DropListIDs, Ids.DropLists);
			Program.WriteIds<LootGroupIdentifiers>(StorageNames.LootGroupIDs, Ids.LootGroups);
			Program.WriteIds<IAPIdentifiers>(StorageNames.IAPIDs, Ids.IAP);

			// Shops, and the artifacts after them, hold the item definitions that every later set
			// names by ID.
			Program.Write(StorageNames.ShopsData, "Data", Shops());
			Program.Write(StorageNames.Artifacts, "Data", Artifacts());
			// These maxima, 20 stamina and 50 radiation resistance, sit above the Moon stone's own
			// 5 and 10.
			Program.Write(StorageNames.ArtifactStats, "Data", new AllArtifactsStats
			{
				MaxValues = { { ArtifactStatName.STAMINA, 20f }, { ArtifactStatName.RESISTRADIATION, 50f } },
			});
			Program.Write(StorageNames.RecipesData, "Data", Recipes());
			// The blueprint points at PistolRecipe through EntityID and needs one pistol scheme
			// and three scrap metal, while PistolRecipe itself is not available by default.
			Program.Write(StorageNames.BlueprintsData, "Data", new BlueprintsManager
			{
				BlueprintsMap =
				{
					{ Ids.PistolBlueprint, new BlueprintData { ID = Ids.PistolBlueprint, EntityID = Ids.PistolRecipe, IconName = "pistol",
						RequiredComponentsMap = { { Ids.PistolScheme, 1 }, { Ids.ScrapMetal, 3 } }, SupportedGameModes = AllModes() } },
				},
			});
			// The worn jacket template gives item 201 percent ranges, 2 to 8 physical and 5 to 15
			// thermal, where the shop jacket has fixed values of 10 and 15.
			Program.Write(StorageNames.ItemTemplates, "Data", new ItemTemplatesManager
			{
				TemplatesMap =
				{
					{ Ids.WornJacketTemplate, new ItemTemplate { ID = Ids.WornJacketTemplate, ItemID = Ids.Jacket, Resistances =
						{
							new ResistanceTemplate { Type = DamageType.PHYSICAL, PercentRange = new[] { 2, 8 } },
							new ResistanceTemplate { Type = DamageType.TERMAL, PercentRange = new[] { 5, 15 } },
						} } },
				},
			});
			// Pistol ammo has a daily limit of 20 with source SHOPS; the rare loot group reaches
			// this entry through a LIMITS variant with the same item ID.
			Program.Write(StorageNames.ItemLimits, "Data", new ItemLimitDescriptions
			{
				LimitsMap = { { Ids.PistolAmmo, new ItemLimitDescription { ID = Ids.PistolAmmo, Source = LootGroupVariant.SourceTypes.SHOPS, DailyLimit = 20 } } },
			});
			// Each drop list is a list of loot-group IDs, and each of those IDs is defined in
			// LootGroups.
			Program.Write(StorageNames.DropLists, "Data", new DropListsManager
			{
				DropListsMap = { { Ids.SupplyChest, new List<int> { Ids.FoodLoot, Ids.ResourceLoot, Ids.RareLoot } },
					{ Ids.TreeDrop, new List<int> { Ids.WoodLoot } }, { Ids.BushDrop, new List<int> { Ids.BerryLoot } },
					// What the anomaly field gives besides its artifact: plasm and a weapon modifier.
					{ Ids.AnomalyCache, new List<int> { Ids.PlasmLoot, Ids.ModifierLoot } } },
			});
			Program.Write(StorageNames.LootGroups, "Data", LootGroups());
			// StarterKit's set items refer to item IDs defined in Shops, so those items must exist
			// there.
			Program.Write(StorageNames.IAP, "Data", Containers());
		}

		#region Shops and their items
		/// <summary>
		/// Holds the three shops and every item except the artifact. The constructor's type
		/// argument sets an item's Item.Types, and one class can serve several types, such as
		/// CampfireItem for the campfire, stove and fireplace.
		/// </summary>
		static ShopsManager Shops()
		{
			// Bank items have no PrefabName and are marked unsellable. The pistol is the only item
			// given its own ShopInfo, a required level of 2, which Shop keeps. Raw meat and the
			// VIP items are the rows that expire.
			return Manager(
				Shop(Ids.WeaponsShop,
					new WeaponItem(Item.Types.WEAPON) { ID = Ids.Knife, IconName = "knife", PrefabName = "Weapons/Knife", EquipmentType = Item.EquipmentTypes.KNIFE,
						Weight = 300, BasePrice = 20, BaseCost = 1, WeaponType = WeaponItem.Types.MELEE, DurabilityPerAttack = 0.002f },
					new WeaponItem(Item.Types.WEAPON) { ID = Ids.Pistol, IconName = "pistol", PrefabName = "Weapons/Pistol", EquipmentType = Item.EquipmentTypes.LIGHT_WEAPON,
						ShopInfo = new ShopInfo { RequiredLevel = 2 }, Weight = 900, BasePrice = 150, BaseCost = 3, WeaponType = WeaponItem.Types.FIREARM, DurabilityPerAttack = 0.001f },
					new WeaponItem(Item.Types.WEAPON) { ID = Ids.Axe, IconName = "axe", PrefabName = "Weapons/Axe", EquipmentType = Item.EquipmentTypes.FARMING_TOOLS,
						Weight = 1200, BasePrice = 30, BaseCost = 1, WeaponType = WeaponItem.Types.AXE, DurabilityPerAttack = 0.002f },
					new WeaponItem(Item.Types.WEAPON) { ID = Ids.FishingRod, IconName = "fishing_rod", PrefabName = "Weapons/FishingRod", EquipmentType = Item.EquipmentTypes.HEAVY_WEAPON,
						Weight = 800, BasePrice = 25, BaseCost = 1, WeaponType = WeaponItem.Types.FISHING_ROD, DurabilityPerAttack = 0.01f },
					new ThrowableItem(Item.Types.THROWABLE) { ID = Ids.Grenade, IconName = "grenade", PrefabName = "Throwables/Grenade", Weight = 400, BasePrice = 30,
						IsStackable = true, AlwaysStacks = true, ExplosionRadius = 6f, ExplosionDamage = 80f, Range = 15f },
					new AmmoItem(Item.Types.AMMO) { ID = Ids.PistolAmmo, IconName = "pistol_ammo", PrefabName = "Pickups/PistolAmmo", Weight = 10, BasePrice = 1, IsStackable = true, AlwaysStacks = true },
					new WeaponModifierItem(Item.Types.WEAPON_MODIFIER) { ID = Ids.PistolSilencer, IconName = "pistol_silencer", PrefabName = "Pickups/PistolSilencer", Weight = 150, BasePrice = 40,
						ModifierType = WeaponModifierItem.Types.SILENCER }),
				Shop(Ids.EquipmentShop,
					new ArmorItem(Item.Types.ARMOR) { ID = Ids.Jacket, IconName = "jacket", EquipmentType = Item.EquipmentTypes.VEST, Weight = 1500, BasePrice = 60, BaseCost = 2,
						DurabilityPerTakenDamage = 0.01f, Resistances = { new Resistance(DamageType.PHYSICAL, 10), new Resistance(DamageType.TERMAL, 15) } },
					new BackpackItem(Item.Types.BACKPACK) { ID = Ids.Backpack, IconName = "backpack", EquipmentType = Item.EquipmentTypes.BACKPACK, Weight = 500, BasePrice = 40,
						WeightLimit = 10000, IsDefault = true },
					new SleepingBagItem(Item.Types.SLEEPING_BAG) { ID = Ids.SleepingBag, IconName = "sleeping_bag", EquipmentType = Item.EquipmentTypes.BELT_ITEM, Weight = 1200, BasePrice = 30, DurabilityPerUse = 0.1f,
						SleepingHours = 8, HitPointsRecovery = 30f, MaxHitPointsRecovery = 100f, MoraleRecovery = 20f, SatiationReduction = 20f, MinSatiationReduction = 10f },
					new FoodItem(Item.Types.FOOD) { ID = Ids.Berries, IconName = "berries", PrefabName = "Pickups/Berries", EquipmentType = Item.EquipmentTypes.BELT_ITEM, Weight = 100, BasePrice = 2, IsStackable = true, AlwaysStacks = true,
						MyEffects = Effects(Effect(DebuffType.SATIATION, -8f, 4f)) },
					new FoodItem(Item.Types.FOOD) { ID = Ids.RawMeat, IconName = "raw_meat", PrefabName = "Pickups/RawMeat", EquipmentType = Item.EquipmentTypes.BELT_ITEM, Weight = 400, BasePrice = 4, IsStackable = true, AlwaysStacks = true,
						Expires = true, ExpirationDuration = 600f,
						MyEffects = Effects(Effect(DebuffType.SATIATION, -10f, 5f), Effect(DebuffType.MORALE, 5f, 5f)) },
					new FoodItem(Item.Types.FOOD) { ID = Ids.RawFish, IconName = "raw_fish", PrefabName = "Pickups/RawFish", EquipmentType = Item.EquipmentTypes.BELT_ITEM, Weight = 300, BasePrice = 3, IsStackable = true, AlwaysStacks = true,
						MyEffects = Effects(Effect(DebuffType.SATIATION, -8f, 5f)) },
					new FoodItem(Item.Types.FOOD) { ID = Ids.CookedMeat, IconName = "cooked_meat", PrefabName = "Pickups/CookedMeat", EquipmentType = Item.EquipmentTypes.BELT_ITEM, Weight = 350, BasePrice = 8, IsStackable = true, AlwaysStacks = true,
						MyEffects = Effects(Effect(DebuffType.SATIATION, -30f, 5f)) },
					new DrinkItem(Item.Types.DRINK) { ID = Ids.Water, IconName = "water", PrefabName = "Pickups/Water", EquipmentType = Item.EquipmentTypes.BELT_ITEM, Weight = 500, BasePrice = 3, IsStackable = true, AlwaysStacks = true,
						MyEffects = Effects(Effect(DebuffType.SATIATION, -5f, 2f), Effect(DebuffType.MORALE, -5f, 2f)) },
					new HealthKitItem(Item.Types.HEALTH_KIT) { ID = Ids.Bandage, IconName = "bandage", PrefabName = "Pickups/Bandage", EquipmentType = Item.EquipmentTypes.BELT_ITEM,
						Weight = 50, BasePrice = 10, HealAmount = 25f },
					new RemedyItem(Item.Types.REMEDY) { ID = Ids.Painkillers, IconName = "painkillers", PrefabName = "Pickups/Painkillers", EquipmentType = Item.EquipmentTypes.BELT_ITEM,
						Weight = 30, BasePrice = 15, CooldownTime = 30f, MyEffects = Effects(Effect(DebuffType.DOTHEAL, 20f, 10f)) },
					new CampfireItem(Item.Types.CAMPFIRE) { ID = Ids.Campfire, IconName = "campfire", PrefabName = "Constructions/Campfire", Weight = 2000, BasePrice = 10,
						MaxLifetime = 300f, LifeLoss = 1f, LifeRegenMod = 0.5f, MoralePerSecond = 0.05f },
					new WarehouseItem(Item.Types.WAREHOUSE) { ID = Ids.Warehouse, IconName = "warehouse", PrefabName = "Constructions/Warehouse", Weight = 8000, BasePrice = 50,
						WeightLimit = 20000, ExpirationRateMultiplicator = 1f },
					new SanctuaryItem(Item.Types.SANCTUARY) { ID = Ids.Sanctuary, IconName = "sanctuary", PrefabName = "Constructions/Sanctuary", Weight = 5000, BasePrice = 80 },
					new WorkbenchItem(Item.Types.WORKBENCH) { ID = Ids.Workbench, IconName = "workbench", PrefabName = "Constructions/Workbench", Weight = 5000, BasePrice = 40 },
					new AnvilItem(Item.Types.ANVIL) { ID = Ids.Anvil, IconName = "anvil", PrefabName = "Constructions/Anvil", Weight = 8000, BasePrice = 60 },
					new MetalWorkbenchItem(Item.Types.METAL_WORKBENCH) { ID = Ids.MetalWorkbench, IconName = "metal_workbench", PrefabName = "Constructions/MetalWorkbench", Weight = 9000, BasePrice = 90 },
					new PotStillItem(Item.Types.POT_STILL) { ID = Ids.PotStill, IconName = "pot_still", PrefabName = "Constructions/PotStill", Weight = 4000, BasePrice = 50 },
					new FumatoryItem(Item.Types.FUMATORY) { ID = Ids.Fumatory, IconName = "fumatory", PrefabName = "Constructions/Fumatory", Weight = 4000, BasePrice = 50 },
					new CampfireItem(Item.Types.STOVE) { ID = Ids.Stove, IconName = "stove", PrefabName = "Constructions/Stove", Weight = 6000, BasePrice = 70,
						MaxLifetime = 600f, LifeLoss = 1f, LifeRegenMod = 0.5f, MoralePerSecond = 0.05f },
					new CampfireItem(Item.Types.FIREPLACE) { ID = Ids.Fireplace, IconName = "fireplace", PrefabName = "Constructions/Fireplace", Weight = 6000, BasePrice = 60,
						MaxLifetime = 600f, LifeLoss = 1f, LifeRegenMod = 0.5f, MoralePerSecond = 0.05f },
					new TurretItem(Item.Types.TURRET) { ID = Ids.Turret, IconName = "turret", PrefabName = "Constructions/Turret", Weight = 7000, BasePrice = 120 },
					new TrapItem(Item.Types.TRAP) { ID = Ids.Trap, IconName = "trap", PrefabName = "Constructions/Trap", Weight = 1500, BasePrice = 25,
						CatchPeriod = 60f, DropListID = Ids.SupplyChest, DurabilityLossPerCatch = 50 },
					new SimpleConstructionItem(Item.Types.SIMPLE_CONSTRUCTION) { ID = Ids.Tent, IconName = "tent", PrefabName = "Constructions/Tent", Weight = 3000, BasePrice = 30 },
					new SpawnConstructItem(Item.Types.SPAWN_CONSTRUCT) { ID = Ids.Garden, IconName = "garden", PrefabName = "Constructions/Garden", Weight = 3000, BasePrice = 30 },
					new FirewoodItem(Item.Types.FIREWOOD) { ID = Ids.Firewood, IconName = "firewood", PrefabName = "Pickups/Firewood", Weight = 500, BasePrice = 2, IsStackable = true, AlwaysStacks = true,
						ThermalPower = 60f },
					new CollectibleItem(Item.Types.COLLECTIBLE) { ID = Ids.Branch, IconName = "branch", PrefabName = "Pickups/Branch", Weight = 200, BasePrice = 1, IsStackable = true, AlwaysStacks = true },
					new CollectibleItem(Item.Types.COLLECTIBLE) { ID = Ids.Stone, IconName = "stone", PrefabName = "Pickups/Stone", Weight = 300, BasePrice = 1, IsStackable = true, AlwaysStacks = true },
					new CollectibleItem(Item.Types.COLLECTIBLE) { ID = Ids.ScrapMetal, IconName = "scrap_metal", PrefabName = "Pickups/ScrapMetal", Weight = 400, BasePrice = 3, IsStackable = true, AlwaysStacks = true },
					new CollectibleItem(Item.Types.COLLECTIBLE) { ID = Ids.Cloth, IconName = "cloth", PrefabName = "Pickups/Cloth", Weight = 100, BasePrice = 2, IsStackable = true, AlwaysStacks = true },
					new BookItem(Item.Types.BOOK) { ID = Ids.SurvivalGuide, IconName = "book", PrefabName = "Pickups/Book", Weight = 300, BasePrice = 25,
						SkillPoints = 1, LinkedRecipeIDs = { Ids.AmmoRecipe } },
					new BlueprintItem(Item.Types.BLUEPRINT) { ID = Ids.PistolScheme, IconName = "scheme", PrefabName = "Pickups/Scheme", Weight = 10, BasePrice = 30 }),
				Shop(Ids.Bank,
					new SpecialItem(Item.Types.SPECIAL) { ID = Ids.SkillPoints, IconName = "skill_points", SpecialType = SpecialItem.Types.SKILL_POINTS, IsSellable = false },
					new SpecialItem(Item.Types.SPECIAL) { ID = Ids.Plasm, IconName = "plasm", SpecialType = SpecialItem.Types.PLASM, IsSellable = false },
					// A VIP service lasts 24 hours of play from the moment it is had (an expiring item starts expiring as it is stored);
					// the evacuation is used from the belt.
					new VIPItem(Item.Types.VIP, (int)VIPItem.VIPTypes.Evacuate) { ID = Ids.Evacuation, IconName = "vip_evacuation", EquipmentType = Item.EquipmentTypes.BELT_ITEM,
						IsSellable = false, Expires = true, ExpirationDuration = 86400f },
					new VIPItem(Item.Types.VIP, (int)VIPItem.VIPTypes.Resurrect) { ID = Ids.Resurrection, IconName = "vip_resurrection", IsSellable = false, Expires = true, ExpirationDuration = 86400f },
					new SpecialItem(Item.Types.SPECIAL) { ID = Ids.Crystals, IconName = "crystals", SpecialType = SpecialItem.Types.HARD_CURRENCY, IsSellable = false }));
		}

		/// <summary>
		/// Keys each shop by its ID, which Ids makes equal to its ShopData.Categories value.
		/// </summary>
		static ShopsManager Manager(params ShopData[] shops)
		{
			ShopsManager manager = new ShopsManager();
			foreach (ShopData shop in shops)
				manager.ShopsMap.Add(shop.ID, shop);
			return manager;
		}

		/// <summary>
		/// A shop's items are units (Amount 1, which a new game's default items and the loot multiply)
		/// and carry their shop terms: none (level 0, no collectibles) unless the row gives them.
		/// </summary>
		static ShopData Shop(int id, params Item[] items)
		{
			ShopData shop = new ShopData { ID = id };
			foreach (Item item in items)
			{
				// Overwrites Amount for every item, so any amount written in a row would be
				// replaced.
				item.Amount = 1;
				// Keeps a row's own ShopInfo, such as the pistol's level 2, and gives every other
				// item a new, empty one.
				item.ShopInfo = item.ShopInfo ?? new ShopInfo();
				shop.ItemsList.Add(item);
			}
			return shop;
		}

		/// <summary>A Moon stone's activation (20) and a transmutation of two (their BasePrice, 40) are paid by the anomaly field's plasm.</summary>
		static ArtifactsDescriptions Artifacts()
		{
			// The artifact is built outside Shop, so Amount = 1 is set here and it gets no
			// ShopInfo.
			ArtifactItem moonStone = new ArtifactItem(Item.Types.ARTIFACT) { ID = Ids.MoonStone, IconName = "moon_stone", PrefabName = "MoonStone",
				EquipmentType = Item.EquipmentTypes.ARTIFACT, Weight = 200, BasePrice = 20, BaseCost = 5, Amount = 1, ActivationPeriod = 600f, ActivationCost = 20,
				Stats = { { ArtifactStatName.STAMINA, 5f }, { ArtifactStatName.RESISTRADIATION, 10f } } };
			// The artifact map is keyed by the item ID, 701.
			return new ArtifactsDescriptions { ArtifactsMap = { { moonStone.ID, moonStone } } };
		}
		#endregion

		#region Effects of consumables: a debuff's amount is its Damage (a negative SATIATION damage feeds)
		static ItemEffects Effects(params AllDebuffCurvyParameters[] effects)
		{
			// Keeps the effects in the order given; calling it with none gives an empty
			// ItemEffects.
			ItemEffects result = new ItemEffects();
			result.Parameters.AddRange(effects);
			return result;
		}

		static AllDebuffCurvyParameters Effect(DebuffType type, float amount, float duration)
		{
			// Damage and duration are both flat curves; for example, Effect(SATIATION, -8, 4)
			// gives a damage curve of -8 and a duration curve of 4.
			return new AllDebuffCurvyParameters { Type = type, Damage = Flat(amount), Duration = Flat(duration) };
		}

		public static AnimationCurve Flat(float value)
		{
			// Both keys hold the same value, so the straight line between them evaluates to that
			// value anywhere from 0 to 1.
			return AnimationCurve.Linear(0f, value, 1f, value);
		}
		#endregion

		#region Recipes
		static RecipesManager Recipes()
		{
			RecipesManager manager = new RecipesManager();
			// The ammo and pistol recipes start unavailable: the survival guide links the ammo
			// recipe, and the pistol blueprint points at the pistol recipe. The ammo recipe sets
			// Amount to 5 against one scrap metal.
			foreach (RecipeData recipe in new[]
			{
				new RecipeData { ID = Ids.FirewoodRecipe, Type = RecipeData.Types.DEFAULT, ResultingItemID = Ids.Firewood, BaseCraftTime = 5f,
					RequiredIngredientsMap = { { Ids.Branch, 3 } } },
				new RecipeData { ID = Ids.CampfireRecipe, Type = RecipeData.Types.CONSTRUCTION, ResultingItemID = Ids.Campfire, BaseCraftTime = 10f,
					RequiredIngredientsMap = { { Ids.Firewood, 2 }, { Ids.Stone, 3 } } },
				new RecipeData { ID = Ids.BandageRecipe, Type = RecipeData.Types.DEFAULT, ResultingItemID = Ids.Bandage, BaseCraftTime = 3f,
					RequiredIngredientsMap = { { Ids.Cloth, 2 } } },
				new RecipeData { ID = Ids.CookedMeatRecipe, Type = RecipeData.Types.CAMPFIRE, ResultingItemID = Ids.CookedMeat, BaseCraftTime = 20f,
					RequiredIngredientsMap = { { Ids.RawMeat, 1 } } },
				new RecipeData { ID = Ids.SanctuaryRecipe, Type = RecipeData.Types.CONSTRUCTION, ResultingItemID = Ids.Sanctuary, BaseCraftTime = 30f,
					RequiredIngredientsMap = { { Ids.Stone, 10 }, { Ids.ScrapMetal, 5 } } },
				new RecipeData { ID = Ids.AmmoRecipe, Type = RecipeData.Types.DEFAULT, ResultingItemID = Ids.PistolAmmo, Amount = 5, BaseCraftTime = 5f,
					IsAvailableByDefault = false, IsHidden = true, RequiredIngredientsMap = { { Ids.ScrapMetal, 1 } } },
				new RecipeData { ID = Ids.PistolRecipe, Type = RecipeData.Types.DEFAULT, ResultingItemID = Ids.Pistol, BaseCraftTime = 10f,
					IsAvailableByDefault = false, RequiredIngredientsMap = { { Ids.ScrapMetal, 4 } } },
				// A construction recipe for each construction item: placed from the construction tab, built at its placeholder.
				Construction(Ids.WorkbenchRecipe, Ids.Workbench, Ids.Branch, 6, Ids.Stone, 2),
				Construction(Ids.AnvilRecipe, Ids.Anvil, Ids.Stone, 6, Ids.ScrapMetal, 3),
				Construction(Ids.MetalWorkbenchRecipe, Ids.MetalWorkbench, Ids.ScrapMetal, 6, Ids.Stone, 3),
				Construction(Ids.PotStillRecipe, Ids.PotStill, Ids.ScrapMetal, 4, Ids.Stone, 2),
				Construction(Ids.FumatoryRecipe, Ids.Fumatory, Ids.Branch, 4, Ids.Stone, 4),
				Construction(Ids.StoveRecipe, Ids.Stove, Ids.Stone, 6, Ids.ScrapMetal, 4),
				Construction(Ids.FireplaceRecipe, Ids.Fireplace, Ids.Stone, 8, Ids.Firewood, 2),
				Construction(Ids.TurretRecipe, Ids.Turret, Ids.ScrapMetal, 8, Ids.Stone, 4),
				Construction(Ids.TrapRecipe, Ids.Trap, Ids.Branch, 3, Ids.ScrapMetal, 1),
				Construction(Ids.WarehouseRecipe, Ids.Warehouse, Ids.Branch, 8, Ids.Stone, 4),
				Construction(Ids.TentRecipe, Ids.Tent, Ids.Branch, 4, Ids.Cloth, 4),
				Construction(Ids.GardenRecipe, Ids.Garden, Ids.Branch, 3, Ids.Stone, 2),
				// Made at the stations: a jacket at the workbench, a grenade (by quick-time hammering) and a silencer at the anvil.
				new RecipeData { ID = Ids.JacketRecipe, Type = RecipeData.Types.WORKBENCH, ResultingItemID = Ids.Jacket, BaseCraftTime = 15f,
					RequiredIngredientsMap = { { Ids.Cloth, 4 } } },
				new RecipeData { ID = Ids.GrenadeRecipe, Type = RecipeData.Types.ANVIL, ResultingItemID = Ids.Grenade, BaseCraftTime = 20f, IsQTESupported = true,
					RequiredIngredientsMap = { { Ids.ScrapMetal, 2 }, { Ids.Stone, 1 } } },
				new RecipeData { ID = Ids.SilencerRecipe, Type = RecipeData.Types.ANVIL, ResultingItemID = Ids.PistolSilencer, BaseCraftTime = 15f,
					RequiredIngredientsMap = { { Ids.ScrapMetal, 2 }, { Ids.Cloth, 1 } } },
				// Three quarters of what a cancelled sleeping bag took come back.
				new RecipeData { ID = Ids.SleepingBagRecipe, Type = RecipeData.Types.DEFAULT, ResultingItemID = Ids.SleepingBag, BaseCraftTime = 15f, IngredientsRecoveryProbability = 75,
					RequiredIngredientsMap = { { Ids.Cloth, 3 }, { Ids.Branch, 2 } } },
			})
			{
				// AllModes is called once per recipe, so each recipe gets its own set and changing
				// one recipe's modes leaves the others unchanged.
				recipe.SupportedGameModes = AllModes();
				// Keyed by recipe ID; each ID appears once in the array above.
				manager.RecipesMap.Add(recipe.ID, recipe);
			}
			return manager;
		}

		/// <summary>A construction recipe of two ingredients, built in ten seconds.</summary>
		static RecipeData Construction(int id, int itemID, int firstID, int firstAmount, int secondID, int secondAmount)
		{
			// For example, Construction(WorkbenchRecipe, Workbench, Branch, 6, Stone, 2) needs six
			// branches and two stones.
			return new RecipeData { ID = id, Type = RecipeData.Types.CONSTRUCTION, ResultingItemID = itemID, BaseCraftTime = 10f,
				RequiredIngredientsMap = { { firstID, firstAmount }, { secondID, secondAmount } } };
		}

		public static HashSet<GameModes> AllModes()
		{
			// Builds a new set on each call, listing five modes, including the second story and
			// survival modes.
			return new HashSet<GameModes> { GameModes.STORY, GameModes.SURVIVAL, GameModes.ADVENTURE, GameModes.STORY2, GameModes.SURVIVAL2 };
		}
		#endregion

		#region Loot: a chest's drop list names loot groups, each drawing DropAmountRange variants by weight
		static LootGroupsManager LootGroups()
		{
			LootGroupsManager manager = new LootGroupsManager();
			// DropAmountRange and each variant's amount range are [min, max] pairs. The food
			// group's berries have a weight of 3 out of the group's total of 7 (3 + 2 + 2). The
			// rare group's range starts at 0.
			foreach (LootGroup group in new[]
			{
				new LootGroup { ID = Ids.FoodLoot, DropAmountRange = new[] { 1, 2 }, Variants =
				{
					Variant(Ids.Berries, 2, 4, 3), Variant(Ids.RawMeat, 1, 2, 2), Variant(Ids.Water, 1, 2, 2),
				} },
				new LootGroup { ID = Ids.ResourceLoot, DropAmountRange = new[] { 1, 3 }, Variants =
				{
					Variant(Ids.Branch, 2, 5, 3), Variant(Ids.Stone, 1, 3, 2), Variant(Ids.ScrapMetal, 1, 2, 1), Variant(Ids.Cloth, 1, 2, 2),
				} },
				new LootGroup { ID = Ids.RareLoot, DropAmountRange = new[] { 0, 1 }, Variants =
				{
					Variant(Ids.MoonStone, 1, 1, 1, LootGroupVariant.SourceTypes.ARTIFACTS),
					Variant(Ids.WornJacketTemplate, 1, 1, 1, LootGroupVariant.SourceTypes.TEMPLATES),
					Variant(Ids.PistolAmmo, 5, 10, 2, LootGroupVariant.SourceTypes.LIMITS),
					Variant(Ids.PistolScheme, 1, 1, 1), Variant(Ids.SurvivalGuide, 1, 1, 1),
				} },
				new LootGroup { ID = Ids.WoodLoot, DropAmountRange = new[] { 1, 1 }, Variants = { Variant(Ids.Branch, 3, 5, 1) } },
				new LootGroup { ID = Ids.BerryLoot, DropAmountRange = new[] { 1, 1 }, Variants = { Variant(Ids.Berries, 1, 3, 1) } },
				new LootGroup { ID = Ids.PlasmLoot, DropAmountRange = new[] { 1, 1 }, Variants = { Variant(Ids.Plasm, 60, 80, 1) } },
				new LootGroup { ID = Ids.ModifierLoot, DropAmountRange = new[] { 1, 1 }, Variants = { Variant(Ids.PistolSilencer, 1, 1, 1) } },
			})
				manager.LootGroupsMap.Add(group.ID, group);
			// The rare group's SourceType says which table each EntityID belongs to: 701 comes
			// from artifacts, 1 from templates (the worn jacket template, not an item), and pistol
			// ammo comes through the item limits.
			return manager;
		}

		static LootGroupVariant Variant(int entityID, int min, int max, int weight, LootGroupVariant.SourceTypes source = LootGroupVariant.SourceTypes.SHOPS)
		{
			// Min and max become the EntityAmountRange pair. The source defaults to SHOPS, so only
			// variants that name another table need it.
			return new LootGroupVariant { SourceType = source, EntityID = entityID, EntityAmountRange = new[] { min, max }, Weight = weight };
		}
		#endregion

		#region In-app purchase containers: one for real money (the store lists it), the others for skill points
		static IAPData Containers()
		{
			// The real-money pack carries a ProductID and a Price, while the skill-point
			// containers carry CostInSkillPoints. StarterKit has the type SET; its SetItems give
			// only an entity and an amount: three cooked meat, two bandages and twenty pistol
			// ammo.
			return new IAPData
			{
				ContainersMap =
				{
					{ Ids.SkillPointsPack, new IAPContainer { ID = Ids.SkillPointsPack, EntityID = Ids.SkillPoints, Amount = 10, CurrencyType = IAPContainer.CurrencyTypes.REAL_MONEY,
						ProductID = "com.survival.skill_points_10", Price = 0.99, IconName = "skill_points", SupportedGameModes = AllModes() } },
					{ Ids.StarterKit, new IAPContainer { ID = Ids.StarterKit, Type = IAPContainer.EntityTypes.SET, CurrencyType = IAPContainer.CurrencyTypes.SKILL_POINTS,
						CostInSkillPoints = 5, IconName = "starter_kit", SupportedGameModes = AllModes(), SetItems =
						{
							new IAPContainer { EntityID = Ids.CookedMeat, Amount = 3 }, new IAPContainer { EntityID = Ids.Bandage, Amount = 2 },
							new IAPContainer { EntityID = Ids.PistolAmmo, Amount = 20 },
						} } },
					{ Ids.EvacuationPass, new IAPContainer { ID = Ids.EvacuationPass, EntityID = Ids.Evacuation, Amount = 1, CurrencyType = IAPContainer.CurrencyTypes.SKILL_POINTS,
						CostInSkillPoints = 2, IconName = "vip_evacuation", SupportedGameModes = AllModes() } },
					{ Ids.ResurrectionPass, new IAPContainer { ID = Ids.ResurrectionPass, EntityID = Ids.Resurrection, Amount = 1, CurrencyType = IAPContainer.CurrencyTypes.SKILL_POINTS,
						CostInSkillPoints = 4, IconName = "vip_resurrection", SupportedGameModes = AllModes() } },
					// Crystals, which speed up an artifact's activation in the laboratory.
					{ Ids.CrystalsPack, new IAPContainer { ID = Ids.CrystalsPack, EntityID = Ids.Crystals, Amount = 50, CurrencyType = IAPContainer.CurrencyTypes.SKILL_POINTS,
						CostInSkillPoints = 2, IconName = "crystals", SupportedGameModes = AllModes() } },
				},
			};
		}
		#endregion
	}
}
