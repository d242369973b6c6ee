using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Soomla.Store;
using Debuffs;
using Shared;

/// <summary>
/// The player's state in the current playthrough: survival (health through FPSPlayer, morale,
/// satiation, radiation), characteristics from the character and the learned skills, day and
/// clock, money, experience and skill points, plasm, debuffs, what the player has learned, seen and
/// completed, and what the nearby constructions allow. Saved with the player.
/// </summary>
public class PlayerData : ISerializable
{
	/// <summary>
	/// Multipliers from the learned skills; each is 1 without skills.
	/// </summary>
	public class BoostFactors
	{
		public float CraftMasteryFactor = 1f;
		public float WeaponDamageFactor = 1f;
		public float MovementNoiseFactor = 1f;
		public float MoraleDecreaseSpeedFactor = 1f;
		public float HealingMedicineEfficiencyFactor = 1f;
		public float BioProtectionFactor = 1f;
		public float ChemicalProtectionFactor = 1f;
		public float PoisonDamageFactor = 1f;
		public float ElectricalProtectionFactor = 1f;
		public float PsiProtectionFactor = 1f;
		public float RadiationProtectionFactor = 1f;
		public float ThermalProtectionFactor = 1f;
	}

	private const float MAX_STAT = 100f;

	private byte version = 0;
	private Player player;

	public DebuffsController myDebuffsController;

	#region CHARACTERISTICS
	public BoostFactors Boosts = new BoostFactors();
	public float StrengthValue = 10f;
	public float VitalityValue = 10f;
	public float MaxHealth = 100f;
	/// <summary>
	/// Damage multipliers of the character, by damage type.
	/// </summary>
	public Dictionary<DamageType, float> DamageModificators = new Dictionary<DamageType, float>();
	public float FullResistance = 1f;
	public float ArmorDurabMultiplier = 1f;
	/// <summary>
	/// Experience rewards are given at this percent.
	/// </summary>
	public float ExperienceMultiplier = 100f;
	#endregion

	#region SURVIVAL
	public float Morale = MAX_STAT;
	public float Satiation = MAX_STAT;
	public float RadiationLevel;
	/// <summary>
	/// Multiplier on the radiation taken; below 1 while sheltered.
	/// </summary>
	public float RadiationModificator = 1f;
	/// <summary>
	/// Blackout blinks run at this factor of their normal length.
	/// </summary>
	public float BlackoutSpeedFactor = 1f;
	/// <summary>
	/// Hit points kept while no player object exists; -1 leaves FPSPlayer its own.
	/// </summary>
	public float SavedHitPoints = -1f;
	public bool DisableRadar;
	public float FogVisibilityDistance;
	public int MovementBlocksCount;
	public float ObserverModeEndTime = -1f;
	private Dictionary<int, float> itemCooldownEndTimes = new Dictionary<int, float>();
	#endregion

	#region DAYS
	public int Day = 1;
	/// <summary>
	/// The game clock in game minutes (DayController); -1 until the first map starts it.
	/// </summary>
	public float GameTime = -1f;
	/// <summary>
	/// Game time (DayController.CurrentFullTime) from which sleeping is possible again.
	/// </summary>
	public float NextSleepTime;
	public bool ReportDaySurvival;
	public bool DaySurvivalReportLoadedFromGameSave;
	public bool ReportLevelUp;
	public List<Item> ItemRewards;
	public int LastPlaythroughSkillsPoints;
	public int LastPlaythroughSurvivedDays;
	/// <summary>
	/// Items of limited kinds spawned today: amount by item ID.
	/// </summary>
	public Dictionary<int, int> DailyItemsSpawns = new Dictionary<int, int>();
	private Dictionary<int, List<DeathDescription>> deaths = new Dictionary<int, List<DeathDescription>>();
	#endregion

	#region PLAYTHROUGH STATE
	public bool IsFirstGameStart = true;
	public bool IsInPurgatory;
	public bool HasPlayerSeenIntro;
	public int PooledSkillPoints;
	public int CurrentPlasm;
	public int MaxPlasm;
	public float PlasmMultiplier = 1f;
	public int DefaultBackpackID = -1;
	public int WeaponIndex;
	public int SelectedThrowableItemID = -1;
	public int SelectedQuestID = -1;
	public float STORY2HouseQuestsReportTime;
	public float STORY2SparksQuestsReportTime;
	public HashSet<int> CompletedQuestTaskIDs = new HashSet<int>();
	public HashSet<int> FavouriteRecipeIDs = new HashSet<int>();
	public HashSet<string> VisitedMapObjectNames = new HashSet<string>();
	public BetterList<LogEntry> LogEntriesList = new BetterList<LogEntry>();
	private HashSet<int> learnedRecipeIDs = new HashSet<int>();
	private HashSet<int> viewedRecipeIDs = new HashSet<int>();
	private HashSet<int> viewedItemIDs = new HashSet<int>();
	private HashSet<int> tutorialRecipeIDs = new HashSet<int>();
	private HashSet<int> reportedRecipeIDs = new HashSet<int>();
	private HashSet<int> assembledBlueprintIDs = new HashSet<int>();
	private HashSet<int> installedExtensionIDs = new HashSet<int>();
	private Dictionary<int, int> knownBookParts = new Dictionary<int, int>();
	private Dictionary<int, int> containersPurchasedForSkillPoints = new Dictionary<int, int>();
	private long placeholderTriggersCounter;
	#endregion

	#region NEARBY CONSTRUCTIONS
	public bool IsNearAnvil;
	public bool IsNearFireplace;
	public bool IsNearFumatory;
	public bool IsNearMetalWorkbench;
	public bool IsNearPotStill;
	public bool IsNearSanctuary;
	public bool IsNearStove;
	public bool IsNearWorkbench;
	private List<ICampfireConstruction> camps = new List<ICampfireConstruction>();
	#endregion

	public PlayerData(Player player)
	{
		this.player = player;
		myDebuffsController = new DebuffsController(this);
		MaxPlasm = GameSettings.S.DefaultPlasmMax;
		PlasmMultiplier = GameSettings.S.DefaultPlasmMultiplier;
		ResetCharacteristics();
	}

	/// <summary>
	/// Starts a new playthrough; what the player carries over (last playthrough, purgatory, the
	/// intro, viewed and favourite things) is kept.
	/// </summary>
	public void Reset()
	{
		myDebuffsController.ClearDebuffs();
		Morale = MAX_STAT;
		Satiation = MAX_STAT;
		RadiationLevel = 0f;
		SavedHitPoints = -1f;
		MovementBlocksCount = 0;
		ObserverModeEndTime = -1f;
		itemCooldownEndTimes.Clear();
		Day = 1;
		GameTime = -1f;
		NextSleepTime = 0f;
		ReportDaySurvival = false;
		DaySurvivalReportLoadedFromGameSave = false;
		ReportLevelUp = false;
		ItemRewards = null;
		DailyItemsSpawns.Clear();
		IsFirstGameStart = true;
		PooledSkillPoints = 0;
		CurrentPlasm = 0;
		MaxPlasm = GameSettings.S.DefaultPlasmMax;
		PlasmMultiplier = GameSettings.S.DefaultPlasmMultiplier;
		DefaultBackpackID = -1;
		WeaponIndex = 0;
		SelectedThrowableItemID = -1;
		SelectedQuestID = -1;
		CompletedQuestTaskIDs.Clear();
		VisitedMapObjectNames.Clear();
		LogEntriesList.Clear();
		learnedRecipeIDs.Clear();
		tutorialRecipeIDs.Clear();
		reportedRecipeIDs.Clear();
		assembledBlueprintIDs.Clear();
		installedExtensionIDs.Clear();
		knownBookParts.Clear();
		containersPurchasedForSkillPoints.Clear();
		camps.Clear();
		ResetCharacteristics();
	}

	/// <summary>
	/// Characteristics of the current character, with the worn armour and every learned skill applied.
	/// </summary>
	public void ResetCharacteristics()
	{
		Boosts = new BoostFactors();
		DamageModificators.Clear();
		StrengthValue = 10f;
		VitalityValue = 10f;
		MaxHealth = 100f;
		CharacterDescription character = CharactersDescriptions.S.GetCharByID(GlobalPlayerData.S.GetCharID());
		if (character != null)
		{
			StrengthValue = character.Strength;
			VitalityValue = character.Vitality;
			MaxHealth = character.MaxHealth;
			for (int i = 0; i < character.DamageTypes.Count; i++)
			{
				DamageModificators[character.DamageTypes[i]] = character.DamageMods[i];
			}
		}

		// Worn armour takes its resistances' percents off the damage of their types, less its wear.
		for (int i = 0; i < player.Inventory.ItemsCount; i++)
		{
			ArmorItem armor = player.Inventory[i] as ArmorItem;
			if (armor == null || armor.SlotID <= 0)
			{
				continue;
			}
			foreach (Resistance resistance in armor.Resistances)
			{
				float modificator;
				if (!DamageModificators.TryGetValue(resistance.Type, out modificator))
				{
					modificator = 1f;
				}
				DamageModificators[resistance.Type] = modificator * (1f - resistance.Percent / 100f * (1f - armor.ResistancesDecreaseFactor));
			}
		}

		foreach (int skillID in GlobalPlayerData.S.LearnedSkillIDs)
		{
			Skill skill = PlayerSkills.S.GetSkill(skillID);
			if (skill != null)
			{
				skill.ApplySkill(this);
			}
		}
	}

	#region HEALTH AND SURVIVAL
	public float HP
	{
		get
		{
			// A dead body's health is not the next life's.
			if (FPSPlayer.Instance != null && !FPSPlayer.Instance.IsDead)
			{
				return FPSPlayer.Instance.hitPoints;
			}
			return SavedHitPoints >= 0f ? SavedHitPoints : MaxHP;
		}
	}

	public float MaxHP
	{
		get { return MaxHealth; }
	}

	/// <summary>
	/// Damages the player (a negative amount heals). With bDirectional the attack angle's sign tells
	/// the side hit (negative: left); a transparent pain colour shows no pain effect.
	/// </summary>
	public void ApplyDamage(Transform attacker, float damage, DamageType damageType, bool bFromDebuff, DeathReason reason,
		bool bRangedAttack = false, bool bDirectional = false, float attackAngle = 0f, Color? painColor = null)
	{
		if (FPSPlayer.Instance == null)
		{
			return;
		}
		CharacterDamage.DamageDirection direction = !bDirectional || attackAngle == 0f ? CharacterDamage.DamageDirection.UNKNOWN_SIDE :
			(attackAngle < 0f ? CharacterDamage.DamageDirection.LEFT_SIDE : CharacterDamage.DamageDirection.RIGHT_SIDE);
		FPSPlayer.Instance.ApplyDamage(attacker, damage, damageType, reason, bFromDebuff, direction, bRangedAttack, painColor);
	}

	/// <summary>
	/// Puts a debuff on the player and pops its name up unless it is hidden.
	/// </summary>
	public void ApplyDebuff(BaseDebuff debuff)
	{
		myDebuffsController.ApplyDebuff(debuff);
		if (!debuff.IsHidden && FPSPlayer.Instance != null)
		{
			FPSPlayer.Instance.ShowPopupDebuff(debuff);
		}
	}

	/// <summary>
	/// Changes morale within 0..100; the reason is the cause charged for the change.
	/// </summary>
	public void ChangeMorale(float amount, DeathReason reason = DeathReason.UNKNOWN)
	{
		Morale = Mathf.Clamp(Morale + amount, 0f, MAX_STAT);
		if (HUD.Instance != null)
		{
			HUD.Instance.UpdateMorale(Mathf.RoundToInt(Morale));
		}
	}

	public void ChangeSatiation(float amount, DeathReason reason = DeathReason.UNKNOWN)
	{
		Satiation = Mathf.Clamp(Satiation + amount, 0f, MAX_STAT);
		if (HUD.Instance != null)
		{
			HUD.Instance.UpdateSatiation(Mathf.RoundToInt(Satiation));
		}
	}

	/// <summary>
	/// Puts an item kind on cooldown for cooldownTime seconds.
	/// </summary>
	public void RegisterItemCooldown(int itemID, float cooldownTime)
	{
		itemCooldownEndTimes[itemID] = Time.time + cooldownTime;
	}

	/// <summary>
	/// The Time.time when the item's cooldown ends, or -1 when it has none.
	/// </summary>
	public float GetItemCooldownEndTime(int itemID)
	{
		float endTime;
		return itemCooldownEndTimes.TryGetValue(itemID, out endTime) && endTime > Time.time ? endTime : -1f;
	}

	public void UpdateCooldowns()
	{
		if (itemCooldownEndTimes.Count == 0)
		{
			return;
		}
		List<int> finished = new List<int>();
		foreach (KeyValuePair<int, float> pair in itemCooldownEndTimes)
		{
			if (pair.Value <= Time.time)
			{
				finished.Add(pair.Key);
			}
		}
		for (int i = 0; i < finished.Count; i++)
		{
			itemCooldownEndTimes.Remove(finished[i]);
		}
	}

	public bool IsSleepPossible(out TimeSpan nextSleepPossibleAfter)
	{
		float now = DayController.S != null ? DayController.S.CurrentFullTime : NextSleepTime;
		nextSleepPossibleAfter = now >= NextSleepTime ? TimeSpan.Zero : TimeSpan.FromMinutes(NextSleepTime - now);
		return now >= NextSleepTime;
	}

	public void AddDeath(int locationID, DeathDescription death)
	{
		List<DeathDescription> locationDeaths;
		if (!deaths.TryGetValue(locationID, out locationDeaths))
		{
			locationDeaths = new List<DeathDescription>();
			deaths.Add(locationID, locationDeaths);
		}
		locationDeaths.Add(death);
	}

	/// <summary>
	/// Counts a finished building in the statistics; other completions need nothing here.
	/// </summary>
	public void CompleteSomething(CompletionType type, DeathReason reason = DeathReason.UNKNOWN)
	{
		if (type == CompletionType.Building)
		{
			player.PlayerStatistics.ConstructionsBuiltPerDay++;
			player.PlayerStatistics.CurrentPlaythroughConstructionsBuilt++;
			player.PlayerStatistics.TotalConstructionsBuilt++;
		}
	}
	#endregion

	#region CAMPS
	/// <summary>
	/// True while the player is at a burning camp (campfire, fireplace or stove).
	/// </summary>
	public bool IsAroundCamp
	{
		get { return camps.Count > 0; }
	}

	public void AddCamp(ICampfireConstruction camp)
	{
		if (!camps.Contains(camp))
		{
			camps.Add(camp);
		}
	}

	public void RemoveCamp(ICampfireConstruction camp)
	{
		camps.Remove(camp);
	}

	/// <summary>
	/// The nearest campfire; the distance comes out squared.
	/// </summary>
	public ICampfireConstruction GetClosestCampfire(Vector3 position, bool bCheckPlayerVisibility, out float sqrDistance)
	{
		return Campfire.GetNearest(position, bCheckPlayerVisibility, out sqrDistance);
	}

	public ICampfireConstruction GetClosestFireplace(Vector3 position, bool bCheckPlayerVisibility, out float sqrDistance)
	{
		return Fireplace.GetNearest(position, bCheckPlayerVisibility, out sqrDistance);
	}
	#endregion

	#region MONEY, EXPERIENCE AND SKILL POINTS
	public int Level
	{
		get { return player.Account.Level; }
	}

	public bool CanAffordPrice(Item.CurrencyTypes currencyType, long price)
	{
		return (currencyType == Item.CurrencyTypes.Real ? player.Account.Crystals : player.Account.Gold) >= price;
	}

	public void AddMoney(Item.CurrencyTypes currencyType, long amount)
	{
		if (currencyType == Item.CurrencyTypes.Real)
		{
			player.Account.Crystals += amount;
		}
		else
		{
			player.Account.Gold += amount;
		}
		if (UIStatusBar.Instance != null)
		{
			UIStatusBar.Instance.UpdateSoftCurrency();
			UIStatusBar.Instance.UpdateHardCurrency();
		}
	}

	/// <summary>
	/// Adds experience at ExperienceMultiplier percent; each level reached gives its item rewards,
	/// which the level-up window then shows.
	/// </summary>
	public void AddExperience(long amount)
	{
		AccountData account = player.Account;
		account.Experience += (long)(amount * ExperienceMultiplier / 100f);
		LevelupData.Level next;
		while ((next = LevelupData.S.GetNextLevel(account.Level)) != null && account.Experience >= next.Experience)
		{
			account.Level++;
			if (ItemRewards == null)
			{
				ItemRewards = new List<Item>();
			}
			foreach (KeyValuePair<int, int> reward in next.ItemRewards)
			{
				Item template = ShopsManager.S.GetAnyShopItem(reward.Key);
				if (template != null)
				{
					Item item = template.Clone();
					item.Amount = reward.Value;
					player.Inventory.AddItem(item);
					ItemRewards.Add(item);
				}
			}
			ReportLevelUp = true;
		}
	}

	/// <summary>
	/// Adds skill points at once, or to the pool given when the day (or adventure) is over.
	/// </summary>
	public void AddSkillPoints(int amount, bool bPooled = false, bool bChangeStatistics = false)
	{
		if (bPooled)
		{
			PooledSkillPoints += amount;
		}
		else
		{
			GlobalPlayerData.S.SkillPoints += amount;
		}
		if (bChangeStatistics)
		{
			player.PlayerStatistics.CollectedSkillPointsPerDay += amount;
			player.PlayerStatistics.CurrentPlaythroughSkillsPoints += amount;
			player.PlayerStatistics.TotalCollectedSkillPoints += amount;
		}
	}

	public void AddPooledSkillPoints()
	{
		GlobalPlayerData.S.SkillPoints += PooledSkillPoints;
		PooledSkillPoints = 0;
		GlobalPlayerData.S.SaveData();
	}

	public void RegisterIAPContainerPurchasedForSkillPoints(IAPContainer container)
	{
		int count;
		containersPurchasedForSkillPoints.TryGetValue(container.ID, out count);
		containersPurchasedForSkillPoints[container.ID] = count + 1;
	}

	/// <summary>
	/// Gives the store purchases not given yet and takes back the refunded ones, by comparing the
	/// store balances with the balances already synchronized.
	/// </summary>
	public void SynchronizeIAP()
	{
		VirtualGood[] goods = GameLauncher.SoomlaStoreAssets.GetGoods();
		GlobalPlayerData globalData = GlobalPlayerData.S;
		bool bChanged = false;
		for (int index = 0; index < goods.Length; index++)
		{
			int containerID = IAPIdentifiers.S.FindIDByValue(goods[index].ItemId);
			IAPContainer container = IAPData.S[containerID];
			if (container == null)
			{
				continue;
			}
			int balance = goods[index].GetBalance();
			int synched;
			globalData.SynchedIAPContainersMap.TryGetValue(containerID, out synched);
			for (int i = synched; i < balance; i++)
			{
				player.ProcessIAPItemPurchase(container, true, true, true, true);
			}
			for (int i = balance; i < synched; i++)
			{
				player.ProcessIAPItemRefund(container);
			}
			if (balance != synched)
			{
				globalData.RegisterGlobalIAPContainerPurchase(containerID, balance);
				bChanged = true;
			}
		}
		if (bChanged)
		{
			player.ShowAgregatedIAPPopupMessages();
			globalData.SaveData();
		}
	}
	#endregion

	#region PLASM
	public int PlasmaToExperienceExchangeValue
	{
		get { return CurrentPlasm; }
	}

	public int PlasmaToSoftCurrencyExchangeValue
	{
		get { return CurrentPlasm; }
	}

	/// <summary>
	/// Plasm that an amount gives: multiplied, and no more than the collector still holds.
	/// </summary>
	public int HowManyPlasmaPointsWillBeActuallyAdded(int amount)
	{
		return Mathf.Clamp(Mathf.RoundToInt(amount * PlasmMultiplier), 0, Mathf.Max(0, MaxPlasm - CurrentPlasm));
	}

	public void AddPlasm(int amount)
	{
		CurrentPlasm += HowManyPlasmaPointsWillBeActuallyAdded(amount);
		if (HUD.Instance != null)
		{
			HUD.Instance.OnPlasmaAmountChange(CurrentPlasm);
		}
	}

	/// <summary>
	/// Death takes half the plasm.
	/// </summary>
	public void ReducePlasmaAfterDeath()
	{
		CurrentPlasm /= 2;
	}
	#endregion

	#region QUESTS
	public bool IsQuestTaskCompleted(int questTaskID)
	{
		return CompletedQuestTaskIDs.Contains(questTaskID);
	}

	public bool IsQuestActive(int questTaskID)
	{
		return player.tasksManager.IsQuestTaskActive(questTaskID);
	}

	public bool IsQuestTakenOrCompleted(int questTaskID)
	{
		if (IsQuestTaskCompleted(questTaskID))
		{
			return true;
		}
		foreach (QuestTaskData quest in player.tasksManager.QuestTasks)
		{
			if (quest.ID == questTaskID && quest.IsTaken)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts the quests of the current map, primary or secondary, not the completed ones.
	/// </summary>
	public int GetRegisteredQuestTasks(bool bPrimary)
	{
		int result = 0;
		List<QuestTaskDescriptor> descriptors = QuestTasksSettings.S.GetDescriptors(GlobalPlayerData.S.CurrentMapID);
		if (descriptors != null)
		{
			for (int i = 0; i < descriptors.Count; i++)
			{
				if (descriptors[i].IsPrimaryQuest == bPrimary)
				{
					result++;
				}
			}
		}
		return result;
	}

	public int GetCompletedQuestTasksCount(bool bPrimary)
	{
		int result = 0;
		foreach (int questTaskID in CompletedQuestTaskIDs)
		{
			QuestTaskDescriptor descriptor = QuestTasksSettings.S.GetQuestDescriptor(questTaskID);
			if (descriptor != null && descriptor.IsPrimaryQuest == bPrimary)
			{
				result++;
			}
		}
		return result;
	}

	/// <summary>
	/// True once every tutorial quest of the game mode is completed.
	/// </summary>
	public bool IsTutorialOver
	{
		get
		{
			// Completed quests leave the current ones, so they are counted by their descriptions.
			int completed = 0;
			foreach (int questID in CompletedQuestTaskIDs)
			{
				QuestTaskDescriptor quest = QuestTasksSettings.S.GetQuestDescriptor(questID);
				MapDescription map = quest != null ? MapsDescriptions.S.GetMapByID(quest.MapID) : null;
				if (quest != null && quest.IsTutorialQuest && map != null && map.Mode == GlobalPlayerData.S.CurrentGameMode)
				{
					completed++;
				}
			}
			return completed >= QuestTasksSettings.S.GetTutorialQuestsCount(GlobalPlayerData.S.CurrentGameMode);
		}
	}

	public bool IsInventoryAvailable
	{
		get { return isActionUnlocked(QuestTaskDescriptor.UnlockedActionTypes.ALLOW_INVENTORY_ACCESS); }
	}

	public bool IsWeaponThrowingAvailable
	{
		get { return isActionUnlocked(QuestTaskDescriptor.UnlockedActionTypes.ALLOW_THROWABLE_WEAPONS); }
	}

	/// <summary>
	/// A game function is unlocked from the moment the quest that brings it is taken.
	/// </summary>
	private bool isActionUnlocked(QuestTaskDescriptor.UnlockedActionTypes actionType)
	{
		foreach (QuestTaskData quest in player.tasksManager.QuestTasks)
		{
			QuestTaskDescriptor descriptor = quest.IsTaken ? QuestTasksSettings.S.GetQuestDescriptor(quest.ID) : null;
			if (descriptor != null && descriptor.UnlockedActionType == actionType)
			{
				return true;
			}
		}
		foreach (int questTaskID in CompletedQuestTaskIDs)
		{
			QuestTaskDescriptor descriptor = QuestTasksSettings.S.GetQuestDescriptor(questTaskID);
			if (descriptor != null && descriptor.UnlockedActionType == actionType)
			{
				return true;
			}
		}
		return false;
	}
	#endregion

	#region RECIPES, BLUEPRINTS, BOOKS, EXTENSIONS
	public void LearnRecipe(int recipeID)
	{
		learnedRecipeIDs.Add(recipeID);
	}

	public void ForgetRecipe(int recipeID)
	{
		learnedRecipeIDs.Remove(recipeID);
	}

	public bool IsRecipeLearned(int recipeID)
	{
		return learnedRecipeIDs.Contains(recipeID);
	}

	public int GetLearnedRecipesCount()
	{
		return learnedRecipeIDs.Count;
	}

	public bool IsRecipeNew(int recipeID)
	{
		return !viewedRecipeIDs.Contains(recipeID);
	}

	public void MarkRecipeAsViewed(int recipeID)
	{
		viewedRecipeIDs.Add(recipeID);
	}

	public bool IsRecipeBeingFavourite(int recipeID)
	{
		return FavouriteRecipeIDs.Contains(recipeID);
	}

	public void ChangeRecipeState(int recipeID, bool bFavourite)
	{
		if (bFavourite)
		{
			FavouriteRecipeIDs.Add(recipeID);
		}
		else
		{
			FavouriteRecipeIDs.Remove(recipeID);
		}
	}

	public void RegisterUnlockedRecipeInTutorial(int recipeID)
	{
		tutorialRecipeIDs.Add(recipeID);
	}

	public bool IsRecipeUnlockedInTutorial(int recipeID)
	{
		return tutorialRecipeIDs.Contains(recipeID);
	}

	public void RegisterAvailableRecipeReport(int recipeID)
	{
		reportedRecipeIDs.Add(recipeID);
	}

	public void RemoveAvailableRecipeReport(int recipeID)
	{
		reportedRecipeIDs.Remove(recipeID);
	}

	public bool WasAvailableRecipeReported(int recipeID)
	{
		return reportedRecipeIDs.Contains(recipeID);
	}

	/// <summary>
	/// Uses up the blueprint's components and learns the recipe it stands for.
	/// </summary>
	public void AssembleBlueprint(int blueprintID)
	{
		BlueprintData blueprint = BlueprintsManager.S.BlueprintsMap[blueprintID];
		BetterList<Item> takenItems = new BetterList<Item>();
		foreach (KeyValuePair<int, int> component in blueprint.RequiredComponentsMap)
		{
			int amount = component.Value;
			player.TakePlayerItems(component.Key, ref takenItems, ref amount);
		}
		LearnRecipe(blueprint.EntityID);
		assembledBlueprintIDs.Add(blueprintID);
	}

	public bool IsBlueprintAssembled(int blueprintID)
	{
		return assembledBlueprintIDs.Contains(blueprintID);
	}

	public int GetAssembledBlueprintsCount()
	{
		return assembledBlueprintIDs.Count;
	}

	public void RegisterInstalledExtension(int itemID)
	{
		installedExtensionIDs.Add(itemID);
	}

	public bool IsExtensionInstalled(int itemID)
	{
		return installedExtensionIDs.Contains(itemID);
	}

	/// <summary>
	/// Records a read part of a book series.
	/// </summary>
	public void RegisterKnownBookPart(int bookID, int partIndex)
	{
		if (partIndex > GetLastKnownBookPart(bookID))
		{
			knownBookParts[bookID] = partIndex;
		}
	}

	/// <summary>
	/// The last known part of a book series, or -1 when none is known.
	/// </summary>
	public int GetLastKnownBookPart(int bookID)
	{
		int partIndex;
		return knownBookParts.TryGetValue(bookID, out partIndex) ? partIndex : -1;
	}

	public int GetNextKnownBookPart(int bookID)
	{
		return GetLastKnownBookPart(bookID) + 1;
	}

	/// <summary>
	/// The amount of a limited item that may still spawn today, counted as spawned.
	/// </summary>
	public int CheckItemLimit(int itemID, int amount, ItemLimitDescription limit)
	{
		int spawned;
		DailyItemsSpawns.TryGetValue(itemID, out spawned);
		int allowed = Mathf.Clamp(limit.DailyLimit - spawned, 0, amount);
		DailyItemsSpawns[itemID] = spawned + allowed;
		return allowed;
	}
	#endregion

	#region VIEWED THINGS AND LOG
	public bool IsItemNew(int itemID)
	{
		return !viewedItemIDs.Contains(itemID);
	}

	public void MarkItemAsViewed(int itemID)
	{
		viewedItemIDs.Add(itemID);
	}

	public long GetNextPlaceholdeTriggerUniqueIdentifier()
	{
		return ++placeholderTriggersCounter;
	}

	public void RegisterLogEntry(Helper.MessageTypes messageType, LogEntry.EntryTypes entryType, int id)
	{
		registerLogEntry(messageType, entryType, id, string.Empty);
	}

	public void RegisterLogEntry(Helper.MessageTypes messageType, LogEntry.EntryTypes entryType, string messageLocalizationKey)
	{
		registerLogEntry(messageType, entryType, -1, messageLocalizationKey);
	}

	/// <summary>
	/// An entry already logged is not logged twice.
	/// </summary>
	private void registerLogEntry(Helper.MessageTypes messageType, LogEntry.EntryTypes entryType, int id, string key)
	{
		for (int i = 0; i < LogEntriesList.size; i++)
		{
			LogEntry entry = LogEntriesList.buffer[i];
			if (entry.EntryType == entryType && entry.ID == id && entry.MessageLocalizationKey == key)
			{
				return;
			}
		}
		LogEntry newEntry = new LogEntry();
		newEntry.MessageType = messageType;
		newEntry.EntryType = entryType;
		newEntry.ID = id;
		newEntry.MessageLocalizationKey = key;
		newEntry.IsNew = true;
		LogEntriesList.Add(newEntry);
	}

	public void MarkLogEntryAsViewed(LogEntry entry)
	{
		entry.IsNew = false;
	}
	#endregion

	#region SERIALIZATION
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);

		writer.Write(Morale);
		writer.Write(Satiation);
		writer.Write(RadiationLevel);
		SavedHitPoints = HP;
		writer.Write(SavedHitPoints);
		writer.Write(Day);
		writer.Write(GameTime);
		writer.Write(NextSleepTime);
		writer.Write(ReportDaySurvival);
		writer.Write(LastPlaythroughSkillsPoints);
		writer.Write(LastPlaythroughSurvivedDays);
		writer.Write(IsInPurgatory);
		writer.Write(HasPlayerSeenIntro);
		writer.Write(PooledSkillPoints);
		writer.Write(CurrentPlasm);
		writer.Write(MaxPlasm);
		writer.Write(PlasmMultiplier);
		writer.Write(DefaultBackpackID);
		writer.Write(WeaponIndex);
		writer.Write(SelectedThrowableItemID);
		writer.Write(SelectedQuestID);
		writer.Write(placeholderTriggersCounter);

		saveSet(writer, CompletedQuestTaskIDs);
		saveSet(writer, FavouriteRecipeIDs);
		saveSet(writer, learnedRecipeIDs);
		saveSet(writer, viewedRecipeIDs);
		saveSet(writer, viewedItemIDs);
		saveSet(writer, tutorialRecipeIDs);
		saveSet(writer, reportedRecipeIDs);
		saveSet(writer, assembledBlueprintIDs);
		saveSet(writer, installedExtensionIDs);
		saveMap(writer, knownBookParts);
		saveMap(writer, containersPurchasedForSkillPoints);
		saveMap(writer, DailyItemsSpawns);

		writer.Write(VisitedMapObjectNames.Count);
		foreach (string name in VisitedMapObjectNames)
		{
			writer.Write(name);
		}

		writer.Write(deaths.Count);
		foreach (KeyValuePair<int, List<DeathDescription>> pair in deaths)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value.Count);
			for (int i = 0; i < pair.Value.Count; i++)
			{
				pair.Value[i].Save(writer);
			}
		}

		writer.Write(LogEntriesList.size);
		for (int i = 0; i < LogEntriesList.size; i++)
		{
			LogEntry entry = LogEntriesList.buffer[i];
			writer.Write((byte)entry.MessageType);
			writer.Write((byte)entry.EntryType);
			writer.Write(entry.ID);
			writer.Write(entry.MessageLocalizationKey ?? string.Empty);
			writer.Write(entry.IsNew);
		}
	}

	/// <summary>
	/// Reads what Save writes; a loaded game is not a first start, and a day report that was
	/// pending is marked as coming from the save.
	/// </summary>
	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		Morale = reader.ReadSingle();
		Satiation = reader.ReadSingle();
		RadiationLevel = reader.ReadSingle();
		SavedHitPoints = reader.ReadSingle();
		Day = reader.ReadInt32();
		GameTime = reader.ReadSingle();
		NextSleepTime = reader.ReadSingle();
		ReportDaySurvival = reader.ReadBoolean();
		DaySurvivalReportLoadedFromGameSave = ReportDaySurvival;
		LastPlaythroughSkillsPoints = reader.ReadInt32();
		LastPlaythroughSurvivedDays = reader.ReadInt32();
		IsInPurgatory = reader.ReadBoolean();
		HasPlayerSeenIntro = reader.ReadBoolean();
		PooledSkillPoints = reader.ReadInt32();
		CurrentPlasm = reader.ReadInt32();
		MaxPlasm = reader.ReadInt32();
		PlasmMultiplier = reader.ReadSingle();
		DefaultBackpackID = reader.ReadInt32();
		WeaponIndex = reader.ReadInt32();
		SelectedThrowableItemID = reader.ReadInt32();
		SelectedQuestID = reader.ReadInt32();
		placeholderTriggersCounter = reader.ReadInt64();

		loadSet(reader, CompletedQuestTaskIDs);
		loadSet(reader, FavouriteRecipeIDs);
		loadSet(reader, learnedRecipeIDs);
		loadSet(reader, viewedRecipeIDs);
		loadSet(reader, viewedItemIDs);
		loadSet(reader, tutorialRecipeIDs);
		loadSet(reader, reportedRecipeIDs);
		loadSet(reader, assembledBlueprintIDs);
		loadSet(reader, installedExtensionIDs);
		loadMap(reader, knownBookParts);
		loadMap(reader, containersPurchasedForSkillPoints);
		loadMap(reader, DailyItemsSpawns);

		VisitedMapObjectNames.Clear();
		int namesCount = reader.ReadInt32();
		for (int i = 0; i < namesCount; i++)
		{
			VisitedMapObjectNames.Add(reader.ReadString());
		}

		deaths.Clear();
		int locationsCount = reader.ReadInt32();
		for (int i = 0; i < locationsCount; i++)
		{
			int locationID = reader.ReadInt32();
			int deathsCount = reader.ReadInt32();
			List<DeathDescription> locationDeaths = new List<DeathDescription>(deathsCount);
			for (int d = 0; d < deathsCount; d++)
			{
				DeathDescription death = new DeathDescription();
				death.Load(reader);
				locationDeaths.Add(death);
			}
			deaths[locationID] = locationDeaths;
		}

		LogEntriesList.Clear();
		int entriesCount = reader.ReadInt32();
		for (int i = 0; i < entriesCount; i++)
		{
			LogEntry entry = new LogEntry();
			entry.MessageType = (Helper.MessageTypes)reader.ReadByte();
			entry.EntryType = (LogEntry.EntryTypes)reader.ReadByte();
			entry.ID = reader.ReadInt32();
			entry.MessageLocalizationKey = reader.ReadString();
			entry.IsNew = reader.ReadBoolean();
			LogEntriesList.Add(entry);
		}

		IsFirstGameStart = false;
		ResetCharacteristics();
	}

	private static void saveSet(BinaryWriter writer, HashSet<int> set)
	{
		writer.Write(set.Count);
		foreach (int value in set)
		{
			writer.Write(value);
		}
	}

	private static void loadSet(BinaryReader reader, HashSet<int> set)
	{
		set.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			set.Add(reader.ReadInt32());
		}
	}

	private static void saveMap(BinaryWriter writer, Dictionary<int, int> map)
	{
		writer.Write(map.Count);
		foreach (KeyValuePair<int, int> pair in map)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}
	}

	private static void loadMap(BinaryReader reader, Dictionary<int, int> map)
	{
		map.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			int key = reader.ReadInt32();
			map[key] = reader.ReadInt32();
		}
	}
	#endregion
}
