/*
 * Holds every tunable of the game in one lazily created instance, filled from a binary data set
 * when Useful.LoadUpdatableData finds one. Field initializers supply the values that stand until
 * then. Save and Load both go through transfer, one ordered list of io calls: each call writes
 * when a writer is given and otherwise reads, so the byte layout is the order of that list. The io
 * overloads cover scalars, ModeDependentValue, sets and int maps. Reload refills the existing
 * instance, so code that kept a reference to S or to one of its collections sees the reloaded
 * values.
 */
using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// The game's tunables, held as a lazy singleton and loaded from the settings data set when it
/// exists; otherwise these defaults stand. Times are in seconds, percentages out of 100, IDs refer
/// to the data sets (-1: none).
/// </summary>
public class GameSettings : ISerializable
{
	private const string DATA_FILE = "Data";

	/// <summary>
	/// Save writes this as the first byte of the record. Nothing here assigns it, so it stays 0.
	/// </summary>
	byte version;

	/// <summary>
	/// A tunable that may differ by game mode: one value for each GameModes entry, in its order;
	/// a mode without its own value takes the first.
	/// </summary>
	public class ModeDependentValue
	{
		/// <summary>
		/// Indexed by the int value of GameModes. With five entries, STORY2 (3) reads Values[3].
		/// Loading replaces this array with one of the length stored in the data.
		/// </summary>
		public float[] Values;

		/// <summary>
		/// The params form allows short defaults such as new ModeDependentValue(1f), which gives
		/// every mode the same value.
		/// </summary>
		public ModeDependentValue(params float[] values)
		{
			Values = values;
		}

		public float CurValue
		{
			get
			{
				int mode = (int)GlobalPlayerData.S.CurrentGameMode;
				// Modes beyond the array fall back to entry 0. With Values = {20f}, SURVIVAL (1)
				// fails 1 < 1 and reads Values[0] = 20. Values must therefore hold at least one
				// entry.
				return mode < Values.Length ? Values[mode] : Values[0];
			}
		}
	}

	#region Modes and rewards
	public int SurvivalModeUnlockDay = 5;
	public int AdventureModeUnlockDay = 10;
	public int RatingWindowDay = 3;
	public int FirstPlayerDeathReward = 3;
	public int SecondPlayerDeathReward = 2;
	public int ThirdPlayerDeathReward = 1;
	public string AppID = string.Empty;
	#endregion

	#region Devices and build
	/// <summary>GPU names, lowercased and trimmed, as PlayerSettingsData compares them.</summary>
	public HashSet<string> AndroidHiEndDevicesGPUNamesSet = new HashSet<string>();
	public HashSet<string> AndroidLowEndDevicesGPUNamesSet = new HashSet<string>();
	public HashSet<string> AndroidAbsoluteGarbageDevicesGPUNamesSet = new HashSet<string>();
	/// <summary>Hashes of the release package and store names; none is known to this build.</summary>
	public string AndroidReleasePackageNameHashCode = string.Empty;
	public string AndroidGooglePlayStoreHashCode = string.Empty;
	public string AndroidAmazonStoreHashCode = string.Empty;
	public int DefaultVisibilityDistance = 80;
	public int iPad3VisibilityDistance = 50;
	#endregion

	#region Survival
	/// <summary>
	/// Each default below has a single value, so every mode shares it until the data set supplies
	/// per-mode values.
	/// </summary>
	public ModeDependentValue SatiationReductionPercent = new ModeDependentValue(1f);
	public ModeDependentValue SatiationReductionPeriod = new ModeDependentValue(20f);
	public ModeDependentValue MoraleReductionPercent = new ModeDependentValue(1f);
	public ModeDependentValue MoraleReductionPeriod = new ModeDependentValue(30f);
	/// <summary>Multiplies the morale period at night: below 1 morale falls faster.</summary>
	public ModeDependentValue NightTimeMoraleReductionPeriodMultiplier = new ModeDependentValue(0.5f);
	public ModeDependentValue CriticalMoraleDamage = new ModeDependentValue(1f);
	public ModeDependentValue CriticalMoraleDamagePeriod = new ModeDependentValue(5f);
	public ModeDependentValue CriticalMoralePercentToApplyDamage = new ModeDependentValue(10f);
	public ModeDependentValue CriticalMoralePercentToCauseInsanity = new ModeDependentValue(20f);
	/// <summary>A negative percent turns the effect off.</summary>
	public ModeDependentValue CriticalMoralePercentToIncreaseSatiationReductionSpeed = new ModeDependentValue(25f);
	public ModeDependentValue CriticalMoraleSatiationPeriodMultiplier = new ModeDependentValue(0.5f);
	public ModeDependentValue CriticalSatiationDamage = new ModeDependentValue(1f);
	public ModeDependentValue CriticalSatiationDamagePeriod = new ModeDependentValue(5f);
	public ModeDependentValue CriticalSatiationPercent = new ModeDependentValue(10f);
	public ModeDependentValue CriticalSatiationPercentToIncreaseMoraleReductionSpeed = new ModeDependentValue(25f);
	public ModeDependentValue CriticalSatiationMoralePeriodMultiplier = new ModeDependentValue(0.5f);
	public float InsanityWarpProbability = 20f;
	public float InsanityMinMoraleAfterSeizure = 20f;
	public float InsanityMaxMoraleAfterSeizure = 40f;
	public float InsanityMinHitPointsAfterSeizure = 10f;
	public float InsanityHealthReductionAfterSeizure = 20f;
	public float InsanitySatiationReductionAfterSeizure = 10f;
	public float InsanityKnockdownRecoveryPeriod = 5f;
	public bool STORY2IsMoraleHidden = true;
	#endregion

	#region Player
	public float PlayerInvulnerabilityDuration = 3f;
	public float PlayerBattleModeDuration = 10f;
	public float PlayerHitPointsAfterResurrection = 50f;
	public int PlayerBagRecoveryTime = 3600;
	public float PlayerSirenSpawnDistance = 3f;
	public float PlayerOutOfBoundsCheckPeriod = 1f;
	public float PlayerOutOfBoundsCheckRayDistance = 100f;
	public float PlayerOutOfBoundsCheckTimeLimit = 5f;
	public float ObserverModeDuration = 30f;
	public float ObserverModeFadeTime = 3f;
	/// <summary>Game hours between two sleeps in a sleeping bag.</summary>
	public int SleepingBagMinSleepDelay = 12;
	public float ArmorDurabilityThreshold = 20f;
	public int DefaultPlasmMax = 1000;
	public float DefaultPlasmMultiplier = 1f;
	public float WaterMaxDepth = 2f;
	public float WaterMinSpeedModifierFactor = 0.3f;
	public float InteractiveObjectMaxDistance = 3f;
	public float ItemPickupSoundDelayTime = 0.3f;
	public float FishingInitialFishingSliderTime = 2f;
	public float FishingSpeedReductionMultiplier = 0.1f;
	#endregion

	#region Crafting and quests
	public float CraftTargetTime = 10f;
	/// <summary>
	/// Keyed by item ID. This map is serialized by transferReplacements, because its values carry
	/// their own Save and Load.
	/// </summary>
	public Dictionary<int, CraftReplacementData> CraftIngredientsReplacementMap = new Dictionary<int, CraftReplacementData>();
	/// <summary>Item ID to the resource ID it turns into at an acid or water puddle.</summary>
	public Dictionary<int, int> AcidPuddleExchangeMap = new Dictionary<int, int>();
	public Dictionary<int, int> WaterPuddleExhchangeMap = new Dictionary<int, int>();
	/// <summary>Recipe ID to the quest that must be active for its shortcut in the tutorial.</summary>
	public Dictionary<int, int> TutorialQuestsNeededToUnblockShortcutsMap = new Dictionary<int, int>();
	/// <summary>
	/// GetUnlockedRecipeIDsSet returns this same set object.
	/// </summary>
	public HashSet<int> UnlockedRecipeIDs = new HashSet<int>();
	public int RecipeShortcutAlwaysShownInTutorial = -1;
	public int StoryModeQuestRequiredToUnlockRecipes = -1;
	public int STORY2OptionalQuestsHouseRequiredQuest = -1;
	public float STORY2OptionalQuestsHouseMessageTimeout = 30f;
	public int STORY2OptionalQuestsSparksRequiredQuest = -1;
	public float STORY2OptionalQuestsSparksMessageTimeout = 30f;
	public float QuestSphereRadius = 5f;
	public float GlobalTaskCompletionMessageAutoClosurePeriod = 4f;
	#endregion

	#region QTE
	public int QTEButtonMashingGoal = 10;
	public int QTEButtonMashingFailuresLimit = 3;
	public float QTEButtonMashingInitialDelay = 1f;
	public float QTEButtonMashingDelay = 0.5f;
	public float QTEButtonMashingButtonVisibilityTime = 1f;
	public int QTEAdvancedButtonMashingGoal = 15;
	public int QTEAdvancedButtonMashingFailuresLimit = 3;
	public float QTEAdvancedButtonMashingInitialDelay = 1f;
	public float QTEAdvancedButtonMashingDelay = 0.5f;
	public float QTEAdvancedButtonMashingButtonVisibilityTime = 0.7f;
	public int QTESwipeGesturesGoal = 5;
	public int QTESwipeGesturesFailuresLimit = 2;
	public float QTESwipeGesturesInitialDelay = 1f;
	public float QTESwipeGesturesDelay = 0.7f;
	public float QTESwipeGesturesSwipeTimeLimit = 1.2f;
	/// <summary>Screen points a swipe must cover.</summary>
	public float QTESwipeGesturesSwipeLength = 150f;
	#endregion

	#region HUD and interface
	public float HUDCriticalPlayerHealthValue = 20f;
	public float HUDLowPlayerHealthValue = 40f;
	public float HUDCriticalPlayerMoraleValue = 15f;
	public float HUDLowPlayerMoraleValue = 30f;
	public float HUDNightDangerousMoraleValue = 50f;
	public float HUDCriticalPlayerSatiationValue = 15f;
	public float HUDLowPlayerSatiationValue = 30f;
	public float HUDBeltInfoShowDelay = 0.5f;
	public float HUDCheckpointIndicatorShowTime = 3f;
	public float HUDConstructorIndicatorMinDistance = 3f;
	public float HUDConstructorIndicatorMaxDistance = 50f;
	public float HUDMobIndicatorMinDistance = 2f;
	public float HUDMobIndicatorMaxDistance = 30f;
	public float HUDRangedMobIndicatorFadeDuration = 0.5f;
	public float HUDCraftShortcutVanishingAnimationTime = 0.5f;
	public int HUDDesiredCraftShortcutsLimit = 3;
	public float HUDCrosshairStretchingDuration = 0.1f;
	public float HUDCrosshairShrinkingDuration = 0.3f;
	public float HUDCrosshairSwitchDuration = 0.2f;
	public float HUDMaxCrosshairScaleFactor = 2f;
	public float HUDDamageMarksFadeDuration = 1f;
	public float HUDNightMessageDuration = 5f;
	public float HUDNightMessageInterval = 30f;
	public float HUDTaskDetailsDisplayDuration = 5f;
	public float HUDThrowablesCooldownPeriod = 1f;
	public float HUDThrowablesListShowDelay = 0.4f;
	public float HUDWeaponsListShowDelay = 0.4f;
	public float HUDWeaponsListAutoClosureTime = 3f;
	public float SqrHUDHealthBarMaxTargetDistance = 400f;
	public float SqrMaxOutlineVisibilityDistance = 100f;
	public float SqrTotalOutlineVisibilityDistance = 400f;
	public float InteractiveEntitiesProgressBarHidingTime = 2f;
	public float InventoryOverweightIndicationPeriod = 2f;
	public float ManualPickupButtonHeightOffset = 0.5f;
	public float PlasmaDisplayDuration = 3f;
	public float UIInventoryExchangeAnimationDuration = 0.4f;
	public float UIShopPurchaseAnimationDuration = 0.5f;
	/// <summary>Night hints show from NightMessageMinHour to NightMessageMaxHour (past midnight).</summary>
	public int NightMessageMinHour = 20;
	public int NightMessageMaxHour = 6;
	public int NightMessageLastDay = 3;
	public int NightMessageCampfireIdentifier = 0;
	public int OutburstMessageSanctuaryIdentifier = 0;
	/// <summary>Game hours before an outburst when its hint starts.</summary>
	public int OutburstMessageTimeTillOutburst = 2;
	#endregion

	#region INSTANCE
	/// <summary>
	/// Created on first access to S, never at type load.
	/// </summary>
	static GameSettings instance = null;

	public static GameSettings S
	{
		get
		{
			if (instance == null)
			{
				// Construction and the first load happen inside the getter, so the first reader of
				// S pays for reading the data set.
				createInstance();
			}

			return instance;
		}
	}

	/// <summary>
	/// Reloads in place when loaded, so existing references to S see the new values.
	/// </summary>
	public static void Reload()
	{
		// An existing instance is refilled rather than replaced, which keeps references already
		// taken from S valid.
		if (instance != null)
		{
			instance.LoadData();
		}
		else
		{
			// Without an instance, Reload does the same as the first access to S.
			createInstance();
		}
	}

	static void createInstance()
	{
		// The object already holds its initializer defaults before LoadData runs. LoadData's
		// result is not checked, so those defaults stay when nothing is loaded.
		instance = new GameSettings();
		instance.LoadData();
	}
	#endregion

	/// <summary>
	/// The recipes every new game starts with learned.
	/// </summary>
	public HashSet<int> GetUnlockedRecipeIDsSet()
	{
		// The live set is returned, not a copy. Changes by a caller alter the settings, and a
		// Reload clears and refills this very object.
		return UnlockedRecipeIDs;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		// The settings storage and the "Data" name identify the data set. The bool result comes
		// straight from Useful.LoadUpdatableData.
		return Useful.LoadUpdatableData(StorageNames.Settings, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		// A null reader together with a writer selects the writing path of every io call.
		transfer(null, writer);
	}

	public void Load(BinaryReader reader)
	{
		// The version byte is consumed first so the reader stands at the first value that transfer
		// expects.
		byte loadedVersion = reader.ReadByte();
		// A null writer selects the reading path, which assigns each field through its ref or
		// refills its collection in place.
		transfer(reader, null);
	}

	/// <summary>
	/// Writes every value when writer is given, else reads them in the same order, so Save and
	/// Load cannot drift apart.
	/// </summary>
	void transfer(BinaryReader r, BinaryWriter w)
	{
		// This order is the data format. Inserting, removing or moving a line changes where every
		// later value is read from, so existing data sets must be written again in the new order.
		io(r, w, ref SurvivalModeUnlockDay);
		io(r, w, ref AdventureModeUnlockDay);
		io(r, w, ref RatingWindowDay);
		io(r, w, ref FirstPlayerDeathReward);
		io(r, w, ref SecondPlayerDeathReward);
		io(r, w, ref ThirdPlayerDeathReward);
		io(r, w, ref AppID);
		// Each set is stored as a count followed by its strings. Reading clears the set first, so
		// entries left from an earlier load do not survive a Reload.
		io(r, w, AndroidHiEndDevicesGPUNamesSet);
		io(r, w, AndroidLowEndDevicesGPUNamesSet);
		io(r, w, AndroidAbsoluteGarbageDevicesGPUNamesSet);
		io(r, w, ref AndroidReleasePackageNameHashCode);
		io(r, w, ref AndroidGooglePlayStoreHashCode);
		io(r, w, ref AndroidAmazonStoreHashCode);
		io(r, w, ref DefaultVisibilityDistance);
		io(r, w, ref iPad3VisibilityDistance);

		// Each of these is stored as a float count followed by the floats. That count decides how
		// many modes get their own value after loading.
		io(r, w, SatiationReductionPercent);
		io(r, w, SatiationReductionPeriod);
		io(r, w, MoraleReductionPercent);
		io(r, w, MoraleReductionPeriod);
		io(r, w, NightTimeMoraleReductionPeriodMultiplier);
		io(r, w, CriticalMoraleDamage);
		io(r, w, CriticalMoraleDamagePeriod);
		io(r, w, CriticalMoralePercentToApplyDamage);
		io(r, w, CriticalMoralePercentToCauseInsanity);
		io(r, w, CriticalMoralePercentToIncreaseSatiationReductionSpeed);
		io(r, w, CriticalMoraleSatiationPeriodMultiplier);
		io(r, w, CriticalSatiationDamage);
		io(r, w, CriticalSatiationDamagePeriod);
		io(r, w, CriticalSatiationPercent);
		io(r, w, CriticalSatiationPercentToIncreaseMoraleReductionSpeed);
		io(r, w, CriticalSatiationMoralePeriodMultiplier);
		io(r, w, ref InsanityWarpProbability);
		io(r, w, ref InsanityMinMoraleAfterSeizure);
		io(r, w, ref InsanityMaxMoraleAfterSeizure);
		io(r, w, ref InsanityMinHitPointsAfterSeizure);
		io(r, w, ref InsanityHealthReductionAfterSeizure);
		io(r, w, ref InsanitySatiationReductionAfterSeizure);
		io(r, w, ref InsanityKnockdownRecoveryPeriod);
		// A bool takes one byte in the stream, unlike the four bytes of the ints and floats around
		// it.
		io(r, w, ref STORY2IsMoraleHidden);

		io(r, w, ref PlayerInvulnerabilityDuration);
		io(r, w, ref PlayerBattleModeDuration);
		io(r, w, ref PlayerHitPointsAfterResurrection);
		io(r, w, ref PlayerBagRecoveryTime);
		io(r, w, ref PlayerSirenSpawnDistance);
		io(r, w, ref PlayerOutOfBoundsCheckPeriod);
		io(r, w, ref PlayerOutOfBoundsCheckRayDistance);
		io(r, w, ref PlayerOutOfBoundsCheckTimeLimit);
		io(r, w, ref ObserverModeDuration);
		io(r, w, ref ObserverModeFadeTime);
		io(r, w, ref SleepingBagMinSleepDelay);
		io(r, w, ref ArmorDurabilityThreshold);
		io(r, w, ref DefaultPlasmMax);
		io(r, w, ref DefaultPlasmMultiplier);
		io(r, w, ref WaterMaxDepth);
		io(r, w, ref WaterMinSpeedModifierFactor);
		io(r, w, ref InteractiveObjectMaxDistance);
		io(r, w, ref ItemPickupSoundDelayTime);
		io(r, w, ref FishingInitialFishingSliderTime);
		io(r, w, ref FishingSpeedReductionMultiplier);

		io(r, w, ref CraftTargetTime);
		// The replacement map sits between CraftTargetTime and the acid puddle map in the stream.
		// It needs its own routine because each value is a CraftReplacementData record.
		transferReplacements(r, w);
		io(r, w, AcidPuddleExchangeMap);
		io(r, w, WaterPuddleExhchangeMap);
		io(r, w, TutorialQuestsNeededToUnblockShortcutsMap);
		io(r, w, UnlockedRecipeIDs);
		io(r, w, ref RecipeShortcutAlwaysShownInTutorial);
		io(r, w, ref StoryModeQuestRequiredToUnlockRecipes);
		io(r, w, ref STORY2OptionalQuestsHouseRequiredQuest);
		io(r, w, ref STORY2OptionalQuestsHouseMessageTimeout);
		io(r, w, ref STORY2OptionalQuestsSparksRequiredQuest);
		io(r, w, ref STORY2OptionalQuestsSparksMessageTimeout);
		io(r, w, ref QuestSphereRadius);
		io(r, w, ref GlobalTaskCompletionMessageAutoClosurePeriod);

		io(r, w, ref QTEButtonMashingGoal);
		io(r, w, ref QTEButtonMashingFailuresLimit);
		io(r, w, ref QTEButtonMashingInitialDelay);
		io(r, w, ref QTEButtonMashingDelay);
		io(r, w, ref QTEButtonMashingButtonVisibilityTime);
		io(r, w, ref QTEAdvancedButtonMashingGoal);
		io(r, w, ref QTEAdvancedButtonMashingFailuresLimit);
		io(r, w, ref QTEAdvancedButtonMashingInitialDelay);
		io(r, w, ref QTEAdvancedButtonMashingDelay);
		io(r, w, ref QTEAdvancedButtonMashingButtonVisibilityTime);
		io(r, w, ref QTESwipeGesturesGoal);
		io(r, w, ref QTESwipeGesturesFailuresLimit);
		io(r, w, ref QTESwipeGesturesInitialDelay);
		io(r, w, ref QTESwipeGesturesDelay);
		io(r, w, ref QTESwipeGesturesSwipeTimeLimit);
		io(r, w, ref QTESwipeGesturesSwipeLength);

		io(r, w, ref HUDCriticalPlayerHealthValue);
		io(r, w, ref HUDLowPlayerHealthValue);
		io(r, w, ref HUDCriticalPlayerMoraleValue);
		io(r, w, ref HUDLowPlayerMoraleValue);
		io(r, w, ref HUDNightDangerousMoraleValue);
		io(r, w, ref HUDCriticalPlayerSatiationValue);
		io(r, w, ref HUDLowPlayerSatiationValue);
		io(r, w, ref HUDBeltInfoShowDelay);
		io(r, w, ref HUDCheckpointIndicatorShowTime);
		io(r, w, ref HUDConstructorIndicatorMinDistance);
		io(r, w, ref HUDConstructorIndicatorMaxDistance);
		io(r, w, ref HUDMobIndicatorMinDistance);
		io(r, w, ref HUDMobIndicatorMaxDistance);
		io(r, w, ref HUDRangedMobIndicatorFadeDuration);
		io(r, w, ref HUDCraftShortcutVanishingAnimationTime);
		io(r, w, ref HUDDesiredCraftShortcutsLimit);
		io(r, w, ref HUDCrosshairStretchingDuration);
		io(r, w, ref HUDCrosshairShrinkingDuration);
		io(r, w, ref HUDCrosshairSwitchDuration);
		io(r, w, ref HUDMaxCrosshairScaleFactor);
		io(r, w, ref HUDDamageMarksFadeDuration);
		io(r, w, ref HUDNightMessageDuration);
		io(r, w, ref HUDNightMessageInterval);
		io(r, w, ref HUDTaskDetailsDisplayDuration);
		io(r, w, ref HUDThrowablesCooldownPeriod);
		io(r, w, ref HUDThrowablesListShowDelay);
		io(r, w, ref HUDWeaponsListShowDelay);
		io(r, w, ref HUDWeaponsListAutoClosureTime);
		io(r, w, ref SqrHUDHealthBarMaxTargetDistance);
		io(r, w, ref SqrMaxOutlineVisibilityDistance);
		io(r, w, ref SqrTotalOutlineVisibilityDistance);
		io(r, w, ref InteractiveEntitiesProgressBarHidingTime);
		io(r, w, ref InventoryOverweightIndicationPeriod);
		io(r, w, ref ManualPickupButtonHeightOffset);
		io(r, w, ref PlasmaDisplayDuration);
		io(r, w, ref UIInventoryExchangeAnimationDuration);
		io(r, w, ref UIShopPurchaseAnimationDuration);
		io(r, w, ref NightMessageMinHour);
		io(r, w, ref NightMessageMaxHour);
		io(r, w, ref NightMessageLastDay);
		io(r, w, ref NightMessageCampfireIdentifier);
		io(r, w, ref OutburstMessageSanctuaryIdentifier);
		io(r, w, ref OutburstMessageTimeTillOutburst);
	}

	void transferReplacements(BinaryReader r, BinaryWriter w)
	{
		// Writing path: the entry count, then for each entry its key followed by the record that
		// CraftReplacementData.Save writes.
		if (w != null)
		{
			w.Write(CraftIngredientsReplacementMap.Count);
			foreach (KeyValuePair<int, CraftReplacementData> pair in CraftIngredientsReplacementMap)
			{
				w.Write(pair.Key);
				pair.Value.Save(w);
			}
			return;
		}

		// Reading path: the map is emptied first, so after a Reload it holds exactly the entries
		// found in the data.
		CraftIngredientsReplacementMap.Clear();
		int count = r.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			int itemID = r.ReadInt32();
			CraftReplacementData data = new CraftReplacementData();
			data.Load(r);
			// The indexer is used instead of Add, so a duplicated key keeps the record read last
			// instead of throwing.
			CraftIngredientsReplacementMap[itemID] = data;
		}
	}

	static void io(BinaryReader r, BinaryWriter w, ref int value)
	{
		// Exactly one of r and w is expected. A writer takes priority when both are given, and
		// with neither given the read goes to a null reader.
		if (w != null) { w.Write(value); } else { value = r.ReadInt32(); }
	}

	static void io(BinaryReader r, BinaryWriter w, ref float value)
	{
		if (w != null) { w.Write(value); } else { value = r.ReadSingle(); }
	}

	static void io(BinaryReader r, BinaryWriter w, ref bool value)
	{
		if (w != null) { w.Write(value); } else { value = r.ReadBoolean(); }
	}

	static void io(BinaryReader r, BinaryWriter w, ref string value)
	{
		// BinaryWriter stores a string with a length prefix and throws on null, which is one
		// reason the string fields default to string.Empty.
		if (w != null) { w.Write(value); } else { value = r.ReadString(); }
	}

	static void io(BinaryReader r, BinaryWriter w, ModeDependentValue value)
	{
		if (w != null)
		{
			// The length is written before the values, so the reader can size the new array.
			w.Write(value.Values.Length);
			foreach (float v in value.Values) { w.Write(v); }
			return;
		}
		// A new array replaces Values rather than overwriting it in place, so its length follows
		// the data, not the defaults.
		value.Values = new float[r.ReadInt32()];
		for (int index = 0; index < value.Values.Length; index++) { value.Values[index] = r.ReadSingle(); }
	}

	static void io(BinaryReader r, BinaryWriter w, HashSet<string> set)
	{
		if (w != null)
		{
			w.Write(set.Count);
			foreach (string v in set) { w.Write(v); }
			return;
		}
		set.Clear();
		int count = r.ReadInt32();
		// HashSet.Add ignores a repeated string, so the loaded set can hold fewer entries than the
		// stored count.
		for (int index = 0; index < count; index++) { set.Add(r.ReadString()); }
	}

	static void io(BinaryReader r, BinaryWriter w, HashSet<int> set)
	{
		if (w != null)
		{
			w.Write(set.Count);
			foreach (int v in set) { w.Write(v); }
			return;
		}
		set.Clear();
		int count = r.ReadInt32();
		// Integer IDs follow the same pattern as the string sets: clear, read the count, then add
		// each ID, with repeats collapsing.
		for (int index = 0; index < count; index++) { set.Add(r.ReadInt32()); }
	}

	static void io(BinaryReader r, BinaryWriter w, Dictionary<int, int> map)
	{
		if (w != null)
		{
			w.Write(map.Count);
			foreach (KeyValuePair<int, int> pair in map) { w.Write(pair.Key); w.Write(pair.Value); }
			return;
		}
		map.Clear();
		int count = r.ReadInt32();
		// The key is read before its value. Assigning through the indexer means a repeated key
		// keeps the value read last.
		for (int index = 0; index < count; index++) { int key = r.ReadInt32(); map[key] = r.ReadInt32(); }
	}
	#endregion
}
