/*
 * Holds string keys that name stored data sets, plus AllLoaders, a table that maps many of those
 * keys to the static Reload call of the class that loads that data. A caller can look up a key in
 * AllLoaders and invoke its Action to reload only that set. Keys come in pairs for many kinds of
 * data, one for an identifier set and one for the data itself, and most of these pairs have
 * separate reloaders.
 */
using System.Collections.Generic;
using System;

public static class StorageNames
{
    #region TASKS

    /// <summary>
    /// These are const fields, so C# copies their values into the compiled code of every assembly
    /// that uses them. Changing a value means rebuilding those assemblies as well. Lookups see only
    /// the string value, never the constant's name.
    /// </summary>
    public const string HelperAreasIDs = "HelperAreasIDs";
    public const string HelperData = "HelperData";

    #region OLD VERSION 1.6

    /// <summary>
    /// The stored key is the value "ChallengerTaskIDs". Anything that stores or reads by this
    /// constant uses that exact string.
    /// </summary>
    public const string ChallengeTaskIDs = "ChallengerTaskIDs";
    public const string ChallengeTasks = "ChallengeTasks";

    public const string GlobalTaskIDs = "GlobalTaskIDs";
    public const string GlobalTasks = "GlobalTasks";

    public const string QuestTaskIDs = "QuestTaskIDs";
    public const string QuestTasks = "QuestTasks";

    public const string QuestZoneIDs = "QuestZoneIDs";
    public const string QuestTemplates = "QuestTemplates";

    #endregion

    #endregion

    public const string Settings = "Settings";
    public const string ItemTemplates = "ItemTemplates";
    public const string Levelup = "Levelup";

    /// <summary>
    /// Some values differ from their names: DayBonuses holds "Bonuses", HelpData holds "Help", and
    /// LocationsData holds "Locations". Data is found by these values.
    /// </summary>
    public const string DayBonuses = "Bonuses";
    public const string HelpData = "Help";

    public const string LocationsData = "Locations";

    public const string LootGroups = "LootGroups";
    public const string ShopsData = "ShopsData";
    public const string SkillsData = "Skills";
    public const string ItemIDs = "ItemIDs";
    public const string ItemPropertyIDs = "ItemPropertyIDs";
    public const string BlueprintIDs = "BlueprintIDs";
    public const string BlueprintsData = "Blueprints";
    public const string RecipeIDs = "RecipeIDs";
    public const string RecipesData = "Recipes";
    public const string MapsData = "MapsData";
    public const string MobIDs = "MobIDs";
    public const string MobTypeIDs = "MobTypeIDs";
    public const string Monsters = "Monsters";
    public const string NPCIDs = "NPCIDs";
    public const string NPCs = "NPCs";
    public const string IAP = "IAP";
    public const string IAPIDs = "IAPIDs";
    public const string MapIDs = "MapIDs";
    public const string Maps = "Maps";
    public const string DayBonusIDs = "DayBonusIDs";
    public const string LootGroupIDs = "LootGroupIDs";
    public const string ShopIDs = "ShopIDs";
    public const string DropListIDs = "DropListIDs";
    public const string DropLists = "DropLists";
    public const string ObjectVisibilityTriggerIDs = "ObjectVisibilityTriggerIDs";
    public const string PrefabGroupIDs = "PrefabGroupIDs";
    public const string PrefabGroups = "PrefabGroups";
    public const string MobGroupIDs = "MobGroupIDs";
    public const string MobGroups = "MobGroups";
    public const string SpawnZoneIDs = "SpawnZoneIDs";
    public const string SpawnZones = "SpawnZones";
    public const string DebuffIDs = "DebuffIDs";
    public const string Debuffs = "Debuffs";
    public const string ArtifactStats = "ArtifactStats";
    public const string Artifacts = "Artifacts";
    public const string AnomalyIDs = "AnomalyIDs";
    public const string AnomalyPropertyIDs = "AnomalyPropertyIDs";
    public const string AnomalyProperties = "AnomalyProperties";
    public const string AnomalyAggression = "AnomalyAggresion";
    public const string AnomalyCraftProperties = "AnomalyCraftProperties";
    public const string AnomalyGraphs = "AnomalyGraphs";
    /// <summary>
    /// Inside this class the bare name Anomalies resolves to this constant. AllLoaders therefore
    /// reaches the namespace of the same name through global::.
    /// </summary>
    public const string Anomalies = "Anomalies";
    public const string LevelTargetsIDs = "LevelTargetsIDs";
    /// <summary>
    /// ContractsBoard reads TasksGeneratorSettingsReal.S.LocationsList to build its locations only
    /// in its constructor, while ContractsBoard.Load checks its saved cursor against whatever that
    /// list holds at load time.
    /// </summary>
    public const string TaskGeneratorSet = "TaskGeneratorSet";

    /// <summary>
    /// These three values end with a slash, unlike the keys above, and none of them is a key in
    /// AllLoaders.
    /// </summary>
    public const string AnomalyGraphsFolder = "Graphs/";
    public const string SpawnZonesFolder = "SpawnZones/";
    public const string LevelTargetsFolder = "LevelTargets/";

    public const string CharacterIDs = "CharacterIDs";
    public const string Characters = "Characters";
    public const string ItemLimits = "ItemLimits";

    public const string GrassData = "Grass";

    /// <summary>
    /// The collection initializer calls Add for each entry, so a repeated key value would throw
    /// while the static class initializes, and any use of AllLoaders would then fail. Each lambda
    /// defers its Reload call until it is invoked, so building the table loads nothing. Dictionary
    /// does not promise an enumeration order, so a caller that reloads everything cannot rely on
    /// identifier sets reloading before their data. The field is readonly, but the dictionary it
    /// holds can still be changed.
    /// </summary>
    public static readonly Dictionary<string, Action> AllLoaders = new Dictionary<string, Action>
    {
        { Anomalies, () => AnomaliesDescriptions.Reload() },
        { AnomalyCraftProperties, () => global::Anomalies.AnomalyCraftSystemProperties.Reload() },
        { AnomalyGraphs, () => global::Anomalies.AnomalyGraphsList.Reload() },
        { AnomalyIDs, () => AnomalyIdentifiers.Reload() },
        { AnomalyProperties, () => global::Anomalies.PossibleAnomalyProperties.Reload() },
        { AnomalyPropertyIDs, () => AnomalyPropertiesIndentirifers.Reload() },
        { Artifacts, () => ArtifactsDescriptions.Reload() },
        { ArtifactStats, () => AllArtifactsStats.Reload() },
        { BlueprintIDs, () => BlueprintIdentifiers.Reload() },
        { BlueprintsData, () => BlueprintsManager.Reload() },
        { ChallengeTaskIDs, () => ChallengeTaskIdentifiers.Reload() },
        { ChallengeTasks, () => ChallengeTasksSettings.Reload() },
        { CharacterIDs, () => CharactersIdentifiers.Reload() },
        { Characters, () => CharactersDescriptions.Reload() },
        { DayBonuses, () => DayBonusesData.Reload() },
        { DayBonusIDs, () => DayBonusIdentifiers.Reload() },
        { DebuffIDs, () => DebuffIdentifiers.Reload() },
        { Debuffs, () => DebuffsDescriptions.Reload() },
        { DropListIDs, () => DropListIdentifiers.Reload() },
        { DropLists, () => DropListsManager.Reload() },
        { GlobalTaskIDs, () => GlobalTaskIdentifiers.Reload() },
        { GlobalTasks, () => GlobalTasksSettings.Reload() },
        { GrassData, () => GrassManager.Reload() },
        { HelpData, () => HelpManager.Reload() },
        { HelperAreasIDs, () => HelperAreasIdentifiers.Reload() },
        { HelperData, () => HelperSystem.Reload() },
        { IAP, () => IAPData.Reload() },
        { IAPIDs, () => IAPIdentifiers.Reload() },
        { ItemIDs, () => ItemIdentifiers.Reload() },
        { ItemLimits, () => ItemLimitDescriptions.Reload() },
        { ItemPropertyIDs, () => ItemPropertyIdentifiers.Reload() },
        { ItemTemplates, () => ItemTemplatesManager.Reload() },
        { LevelTargetsIDs, () => LevelTargetsIdentifiers.Reload() },
        { Levelup, () => LevelupData.Reload() },
        { LocationsData, () => LocationsManager.Reload() },
        { LootGroups, () => LootGroupsManager.Reload() },
        { LootGroupIDs, () => LootGroupIdentifiers.Reload() },
        { MapsData, () => MapDataManager.Reload() },
        { MapIDs, () => MapIdentifiers.Reload() },
        { Maps, () => MapsDescriptions.Reload() },
        { MobGroupIDs, () => MobGroupIndentifiers.Reload() },
        { MobGroups, () => MobGroupsDescriptions.Reload() },
        { MobIDs, () => MobIdentifiers.Reload() },
        { MobTypeIDs, () => MobTypeIdentifiers.Reload() },
        { Monsters, () => MonstersDescriptions.Reload() },
        { NPCIDs, () => NPCIdentifiers.Reload() },
        { NPCs, () => NPCsManager.Reload() },
        { ObjectVisibilityTriggerIDs, () => ObjectVisibilityTriggerIdentifiers.Reload() },
        { PrefabGroupIDs, () => PrefabGroupIndentifiers.Reload() },
        { PrefabGroups, () => PrefabGroupsDescriptions.Reload() },
        { RecipeIDs, () => RecipeIdentifiers.Reload() },
        { RecipesData, () => RecipesManager.Reload() },
        { QuestTaskIDs, () => QuestTaskIdentifiers.Reload() },
        { QuestTasks, () => QuestTasksSettings.Reload() },
        { QuestZoneIDs, () => QuestZoneIdentifiers.Reload() },
        { Settings, () => GameSettings.Reload() },
        { ShopIDs, () => ShopIdentifiers.Reload() },
        { ShopsData, () => ShopsManager.Reload() },
        { SkillsData, () => PlayerSkills.Reload() },
        { SpawnZoneIDs, () => SpawnZoneIdentifiers.Reload() },
        { SpawnZones, () => SpawnZonesDescriptions.Reload() },
        { TaskGeneratorSet, () => TasksGeneratorSettingsReal.Reload() },
    };
}
