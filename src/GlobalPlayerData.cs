/*
 * Keeps account-wide player progress in one lazily created shared instance, from language and
 * points to purchases, unlocked modes, completed tasks, tips, per-mode data and settings. The
 * first read of S builds defaults, then loads global.bin through LoadData, Load and the encoded
 * wrapper into LoadDelegate. If loading fails or no file exists, purchased skill points are
 * rebuilt from store balances. Most Register, Unlock and Clear methods change memory only, while
 * RegisterViewedTip and ResetPurchasedForSkillPointsIAPContainers also save. SaveDelegate and
 * LoadDelegate must keep the same field order, with LoadDelegate branching on the stored version
 * for later fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Soomla.Store;
using Shared;

public class GlobalPlayerData : ISerializable
{
	private const string GLOBAL_SAVE_FILE = "global.bin";

	/// <summary>
	/// Each constant is the stored version byte from which a field exists; LoadDelegate compares
	/// the file's byte against these with &gt;= or &lt;.
	/// </summary>
	private const byte VERSION_2_0 = 1;
	private const byte VERSION_3_0 = 2;
	private const byte VERSION_4_0 = 3;
	private const byte VERSION_5_0 = 4;
	private const byte VERSION_7_0 = 6;
	private const byte VERSION_PURCHASED_CHARACTERS = 7;
	private const byte VERSION_8_0 = 8;
	private const byte VERSION_16_0 = 9;
	private const byte VERSION_18_0 = 10;

	public Locale.Languages GameLanguage;
	public GameModes CurrentGameMode;
	public Dictionary<GameModes, GlobalModeData> ModesData = new Dictionary<GameModes, GlobalModeData>();
	public int CurrentMapID;
	public Dictionary<int, List<int>> MapToCharacterIDs = new Dictionary<int, List<int>>();
	public int AdventurePoints;
	public int SkillPoints;
	public int DeathsCount;
	public long TotalSkillPointsSpent;
	public int Story1ModeCheckpointActiveTaskID = -1;
	public int Story1ModeCurrentDeathsCount;
	public int Story2ModeCheckpointActiveTaskID = -1;
	public int Story2ModeCurrentDeathsCount;
	public int MaxSurvivedDaysInStory1Mode;
	public int MaxSurvivedDaysInSurvival1Mode;
	public int MaxSurvivedDaysInStory2Mode;
	public int MaxSurvivedDaysInSurvival2Mode;
	public bool HasPlayerRatedGame;
	public Dictionary<int, int> SynchedIAPContainersMap = new Dictionary<int, int>();
	/// <summary>
	/// Starts with STORY; LoadDelegate adds loaded modes without clearing, so STORY stays unlocked
	/// after any load.
	/// </summary>
	public HashSet<GameModes> AvailableGameModes = new HashSet<GameModes>() { GameModes.STORY };
	public HashSet<int> CompletedAdventureIDs = new HashSet<int>();
	public HashSet<int> CompletedGlobalTaskIDs = new HashSet<int>();
	public HashSet<int> CompletedStoryQuestIDs = new HashSet<int>();
	public HashSet<int> LearnedSkillIDs = new HashSet<int>();
	public HashSet<int> PurchasedCharacterIDs = new HashSet<int>();
	public HashSet<int> PurchasedMaps = new HashSet<int>();
	public HashSet<Tips> ViewedTipTypes = new HashSet<Tips>();
	public PlayerSettingsData Settings = new PlayerSettingsData();

	/// <summary>
	/// Written first by SaveDelegate; 10 equals VERSION_18_0, so a newly written file carries every
	/// optional field.
	/// </summary>
	private byte version = 10;

	#region GLOBAL PLAYER DATA INSTANCE
	static GlobalPlayerData instance = null;

	public static GlobalPlayerData S
	{
		get
		{
			if (instance == null)
			{
				createInstance();
				// LoadFile is given LoadData as its reader callback; the result decides whether
				// defaults replace the instance or store balances are scanned.
				DeserializationResults result = Useful.LoadFile(GLOBAL_SAVE_FILE, instance.LoadData);
				if (result == DeserializationResults.CRITICAL_FAILURE || result == DeserializationResults.VERSIONS_MISMATCH)
				{
					// onFailedToLoadData swaps the static instance for a fresh one, so the value
					// returned below is that new object, not the partly loaded one.
					instance.onFailedToLoadData(result);
				}
				else if(result == DeserializationResults.DATA_NOT_FOUND)
                {
					// With no save file yet, skill points bought earlier are rebuilt from store
					// balances, and the data is saved if any were found.
					instance.recoverPurhasedSkillPoints();
				}
			}

			return instance;
		}
	}

	public static bool DoesSaveExist()
	{
		return Useful.DoesFileExist(GLOBAL_SAVE_FILE);
	}

	private static void createInstance()
	{
		// SaveDelegate and the current-version load walk this dictionary, so every mode must get a
		// block here to be stored at all.
		instance = new GlobalPlayerData();
		instance.ModesData.Add(GameModes.ADVENTURE, new GlobalModeData());
		instance.ModesData.Add(GameModes.STORY, new GlobalModeData());
		instance.ModesData.Add(GameModes.STORY2, new GlobalModeData());
		instance.ModesData.Add(GameModes.SURVIVAL, new GlobalModeData());
		instance.ModesData.Add(GameModes.SURVIVAL2, new GlobalModeData());
		// Device language is the default; files older than VERSION_18_0 carry no language byte and
		// leave this value in place.
		instance.GameLanguage = Locale.GetDeviceLanguage();
	}
	#endregion

	#region GAME MODE SYSTEM
	public bool IsStoryMode()
	{
		return IsStoryMode(CurrentGameMode);
	}

	public bool IsStoryMode(GameModes gameMode)
	{
		return gameMode == GameModes.STORY || gameMode == GameModes.STORY2;
	}

	public bool IsSurvivalMode()
	{
		return IsSurvivalMode(CurrentGameMode);
	}

	public bool IsSurvivalMode(GameModes gameMode)
	{
		return gameMode == GameModes.SURVIVAL || gameMode == GameModes.SURVIVAL2;
	}

	/// <summary>
	/// True for either mode played on the second map, whether story or survival.
	/// </summary>
	public bool IsSecondMapMode()
	{
		return CurrentGameMode == GameModes.STORY2 || CurrentGameMode == GameModes.SURVIVAL2;
	}

	public bool IsGameModeUnlocked(GameModes gameMode)
	{
		return AvailableGameModes.Contains(gameMode);
	}

	/// <summary>
	/// Returns true only when the mode was newly added; nothing is saved here.
	/// </summary>
	public bool UnlockGameMode(GameModes gameMode)
	{
		if(!AvailableGameModes.Contains(gameMode))
        {
			AvailableGameModes.Add(gameMode);
			return true;
        }

		return false;
	}
	#endregion

	#region ADVENTURE
	public bool IsAdventureCompleted(int mapID)
	{
		return CompletedAdventureIDs.Contains(mapID);
	}

	public void RegisterCompletedAdventure(int mapID)
	{
		CompletedAdventureIDs.Add(mapID);
	}
	#endregion

	#region GLOBAL TASK CONTROL
	public bool IsGlobalTaskCompleted(int globalTaskID)
	{
		return CompletedGlobalTaskIDs.Contains(globalTaskID);
	}

	public void RegisterCompletedGlobalTask(int globalTaskID)
	{
		if (IsGlobalTaskCompleted(globalTaskID))
		{
			return;
		}

		CompletedGlobalTaskIDs.Add(globalTaskID);
	}

	/// <summary>
	/// Counts descriptors configured for the mode, not completed ones; a null descriptor list
	/// counts as 0.
	/// </summary>
	public int GetRegisteredGlobalTasks(GameModes gameMode)
	{
		List<GlobalTaskDescriptor> currentModeTasks = GlobalTasksSettings.S.GetDescriptors(gameMode);
		return currentModeTasks != null ? currentModeTasks.Count : 0;
	}

	/// <summary>
	/// Counts completed IDs whose descriptor lists the mode, skipping IDs with no descriptor. A
	/// task that supports two modes counts toward both.
	/// </summary>
	public int GetCompletedGlobalTasksCount(GameModes gameMode)
	{
		int result = 0;
		foreach (var taskID in CompletedGlobalTaskIDs)
		{
			GlobalTaskDescriptor descriptor = GlobalTasksSettings.S.GetDescriptor(taskID);
			if (descriptor != null && descriptor.SupportedGameModesList.Contains(gameMode))
			{
				result++;
			}
		}

		return result;
	}
	#endregion

	#region MODE DATA
	public GlobalModeData GetModeData(GameModes mode)
	{
		GlobalModeData modeData = null;
		// Looks up the static instance's dictionary rather than this object's; an unknown mode
		// logs an error and yields null.
		if (!instance.ModesData.TryGetValue(mode, out modeData))
		{
			Debug.LogError("Global player data logic failure - can't get modes data for mode " + mode);
			return null;
		}

		return modeData;
	}

	/// <summary>
	/// Clears only the given mode's purchase counts and saves immediately.
	/// </summary>
	public void ResetPurchasedForSkillPointsIAPContainers(GameModes mode)
	{
		GlobalModeData modeData = GetModeData(mode);
		if (modeData != null)
		{
			modeData.PurchasedForSkillPointsContainersMap.Clear();
			SaveData();
		}
	}
	#endregion

	public void ClearCompletedGlobalTaskIDs()
	{
		CompletedGlobalTaskIDs.Clear();
	}

	public bool WasStoryQuestEverCompleted(int questTaskID)
	{
		return CompletedStoryQuestIDs.Contains(questTaskID);
	}

	public void RegisterCompletedStoryQuest(int questTaskID)
	{
		CompletedStoryQuestIDs.Add(questTaskID);
	}

	public bool IsSkillLearned(int skillID)
	{
		return LearnedSkillIDs.Contains(skillID);
	}

	public void RegisterSkill(Skill skill)
	{
		LearnedSkillIDs.Add(skill.ID);
	}

	public bool IsCharacterPurchased(int characterID)
	{
		return PurchasedCharacterIDs.Contains(characterID);
	}

	public void RegisterPurchasedCharacter(int characterID)
	{
		PurchasedCharacterIDs.Add(characterID);
	}

	public bool IsMapPurchased(int mapID)
	{
		return PurchasedMaps.Contains(mapID);
	}

	public void RegisterPurchasedMap(int mapID)
	{
		PurchasedMaps.Add(mapID);
	}

	public bool ShouldTipBeShown(Tips tipType)
	{
		return !ViewedTipTypes.Contains(tipType);
	}

	public void RegisterViewedTip(Tips tipType)
	{
		ViewedTipTypes.Add(tipType);
		SaveData();
	}

	/// <summary>
	/// Overwrites rather than adds, so the map holds the last synced balance per container.
	/// </summary>
	public void RegisterGlobalIAPContainerPurchase(int containerID, int actualBalance)
	{
		if(SynchedIAPContainersMap.ContainsKey(containerID))
		{
			SynchedIAPContainersMap[containerID] = actualBalance;
		}
		else
		{
			SynchedIAPContainersMap.Add(containerID, actualBalance);
		}
	}

	/// <summary>
	/// Counts purchases per container for the current mode: the first purchase stores 1, and each
	/// later one adds 1.
	/// </summary>
	public void RegisterIAPContainerPurchasedForSkillPoints(int containerID)
	{
		GlobalModeData modeData = GetModeData(CurrentGameMode);
		if (modeData == null) { return; }
		
		if(modeData.PurchasedForSkillPointsContainersMap.ContainsKey(containerID))
		{
			modeData.PurchasedForSkillPointsContainersMap[containerID]++;
		}
		else
		{
			modeData.PurchasedForSkillPointsContainersMap.Add(containerID, 1);
		}
	}

	#region SERIALIZATION
	public void SaveData()
	{
		Useful.SaveFile(GLOBAL_SAVE_FILE, Save);
	}

	/// <summary>
	/// Always reports success to LoadFile; decoding failures are handled inside Load by resetting
	/// to defaults.
	/// </summary>
	bool LoadData(BinaryReader reader)
	{
		Load(reader);
		return true;
	}

	public void Save(BinaryWriter writer)
	{
		// SaveDelegate writes the fields through the UsefulServer encoding wrapper, and Load must
		// unwrap them with the matching LoadEncodedData.
		UsefulServer.SaveEncodedData(SaveDelegate, writer);
	}

	public void Load(BinaryReader reader)
	{
		// A false return from the decoding wrapper is treated as a corrupted file.
		if(!UsefulServer.LoadEncodedData(LoadDelegate, reader))
        {
			onFailedToLoadData(DeserializationResults.CRITICAL_FAILURE);
        }
	}

	/// <summary>
	/// Replaces the shared instance with defaults and restores purchased skill points. It raises
	/// the report flag for the failure kind and marks the client as checked but not genuine.
	/// </summary>
	void onFailedToLoadData(DeserializationResults result)
    {
		createInstance();
		recoverPurhasedSkillPoints();

		if(result == DeserializationResults.CRITICAL_FAILURE)
        {
			FPSPlayer.ReportCorruptedGlobalSave = true;
		}
        else if (result == DeserializationResults.VERSIONS_MISMATCH)
        {
			FPSPlayer.ReportSaveVersionsMismatch = true;
		}

		GameClient.CouldCheckGenuine = true;
		GameClient.IsGenuine = false;
		Debug.LogError("Could not load global data");
	}
	
	/// <summary>
	/// Rebuilds skill points from store balances. A good counts only if its balance is positive,
	/// its IAP container is ITEM type, and it grants a SPECIAL item of SKILL_POINTS type. For
	/// example, Amount 500 with balance 2 adds 1000 points and records balance 2 in
	/// SynchedIAPContainersMap.
	/// </summary>
	void recoverPurhasedSkillPoints()
	{
		VirtualGood[] items = GameLauncher.SoomlaStoreAssets.GetGoods();
		
		int restoredSum = 0;
		for(int index=0; index < items.Length; index++)
        {
			VirtualGood good = items[index];
			int balance = good.GetBalance();
			if(balance <= 0)
			{
				continue;
			}

			int IAPId = IAPIdentifiers.S.FindIDByValue(good.ItemId);
			IAPContainer container = IAPData.S[IAPId];
			if(container == null || container.Type != IAPContainer.EntityTypes.ITEM)
			{
				continue;
			}

			Item containerItem = ShopsManager.S.GetAnyShopItem(container.EntityID);
			if(containerItem == null || containerItem.Type != Item.Types.SPECIAL)
			{
				continue;
			}

			SpecialItem specItem = (SpecialItem) containerItem;
			if(specItem.SpecialType == SpecialItem.Types.SKILL_POINTS)
			{
				restoredSum += container.Amount * balance;
				// Points go to S, the current shared instance, while the synced balance below is
				// recorded on this object.
				S.SkillPoints += container.Amount * balance;
				RegisterGlobalIAPContainerPurchase(IAPId, balance);
			}
		}

		// Saves only when at least one point was restored.
		if(restoredSum > 0)
        {
			Debug.Log("Reocevered " + restoredSum + " purchased skill points!");
			S.SaveData();
        }
	}

	public int GetCharID()
	{
		// Adventure mode always reports character 0 without consulting its mode data.
		if(CurrentGameMode == GameModes.ADVENTURE)
        {
			return 0;
        }

		GlobalModeData modeData = GetModeData(CurrentGameMode);
		return modeData.CurrentCharacterID;
	}

	void SaveDelegate(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write((byte)GameLanguage);
		writer.Write((byte)CurrentGameMode);
		writer.Write(CurrentMapID);

		// Each map entry is written as its ID, then the character count, then the IDs.
		int mapsCount = MapToCharacterIDs.Count;
		writer.Write(mapsCount);
		foreach (KeyValuePair<int, List<int>> pair in MapToCharacterIDs)
		{
			writer.Write(pair.Key);
			int characterIDsCount = pair.Value.Count;
			writer.Write(characterIDsCount);
			for (int index = 0; index < characterIDsCount; index++)
			{
				writer.Write(pair.Value[index]);
			}
		}

		writer.Write(Story1ModeCheckpointActiveTaskID);
		writer.Write(Story1ModeCurrentDeathsCount);
		writer.Write(Story2ModeCheckpointActiveTaskID);
		writer.Write(Story2ModeCurrentDeathsCount);
		writer.Write(AdventurePoints);
		// Extra points from DataSynchronizerReal are added to the in-memory SkillPoints before
		// writing, so each save changes the live value as well as the file.
		SkillPoints += DataSynchronizerReal.GetExtraPoints();
		writer.Write(SkillPoints);
		writer.Write(DeathsCount);
		writer.Write(MaxSurvivedDaysInStory1Mode);
		writer.Write(MaxSurvivedDaysInSurvival1Mode);
		writer.Write(MaxSurvivedDaysInStory2Mode);
		writer.Write(MaxSurvivedDaysInSurvival2Mode);
		writer.Write(TotalSkillPointsSpent);
		writer.Write(HasPlayerRatedGame);
		
		writer.Write(SynchedIAPContainersMap.Count);
		foreach(var pair in SynchedIAPContainersMap)
        {
			writer.Write(pair.Key);
			writer.Write(pair.Value);
        }

		writer.Write(AvailableGameModes.Count);
		foreach (GameModes mode in AvailableGameModes)
		{
			// Modes, and tip types below, are stored as single bytes, so enum values must stay
			// within 0 to 255 and keep their numbers.
			writer.Write((byte)mode);
		}

		writer.Write(CompletedAdventureIDs.Count);
		foreach (int id in CompletedAdventureIDs)
		{
			writer.Write(id);
		}

		writer.Write(CompletedGlobalTaskIDs.Count);
		foreach (int id in CompletedGlobalTaskIDs)
		{
			writer.Write(id);
		}

		writer.Write(CompletedStoryQuestIDs.Count);
		foreach (int id in CompletedStoryQuestIDs)
		{
			writer.Write(id);
		}

		writer.Write(LearnedSkillIDs.Count);
		foreach (int id in LearnedSkillIDs)
		{
			writer.Write(id);
		}

		writer.Write(PurchasedCharacterIDs.Count);
		foreach (int id in PurchasedCharacterIDs)
		{
			writer.Write(id);
		}

		writer.Write(PurchasedMaps.Count);
		foreach (int id in PurchasedMaps)
		{
			writer.Write(id);
		}

		writer.Write(ViewedTipTypes.Count);
		foreach (Tips tipType in ViewedTipTypes)
		{
			writer.Write((byte)tipType);
		}

		// Mode blocks carry no key; LoadDelegate pairs them with modes only by the enumeration
		// order of ModesData.
		foreach (KeyValuePair<GameModes, GlobalModeData> modeData in ModesData)
		{
			modeData.Value.Save(writer);
		}

		Settings.Save(writer);
	}

	void LoadDelegate(BinaryReader reader)
	{
		// Each version test below must match a field's position in SaveDelegate. For example, a
		// file with byte 6 has no language byte and drops the int after CurrentMapID, since 6 is
		// below VERSION_16_0. It still reads the full map-to-characters table.
		byte loadedVersion = reader.ReadByte();

		if (loadedVersion >= VERSION_18_0)
		{
			GameLanguage = (Locale.Languages)reader.ReadByte();
		}

		CurrentGameMode = (GameModes)reader.ReadByte();
		CurrentMapID = reader.ReadInt32();
		if (loadedVersion < VERSION_16_0)
		{
			// Files before VERSION_16_0 carry an extra int here, which is read and discarded to
			// keep the stream aligned.
			reader.ReadInt32();
		}
		
		MapToCharacterIDs.Clear();
		if (loadedVersion >= VERSION_7_0)
		{
			int mapsCount = reader.ReadInt32();
			for (int mapIndex = 0; mapIndex < mapsCount; mapIndex++)
			{
				int mapID = reader.ReadInt32();
				int charIDsCount = reader.ReadInt32();
				List<int> charIDs = new List<int>();
				for (int charIndex = 0; charIndex < charIDsCount; charIndex++)
				{
					charIDs.Add(reader.ReadInt32());
				}

				MapToCharacterIDs.Add(mapID, charIDs);
			}
		}
		else
		{
			// Files before VERSION_7_0 had no per-map table, so the current map is given character
			// 0.
			List<int> charIDs = new List<int>();
			charIDs.Add(0);
			MapToCharacterIDs.Add(CurrentMapID, charIDs);
		}
		
		Story1ModeCheckpointActiveTaskID = reader.ReadInt32();
		if(loadedVersion >= VERSION_5_0)
		{
			Story1ModeCurrentDeathsCount = reader.ReadInt32();
		}

		if(loadedVersion >= VERSION_7_0)
		{
			Story2ModeCheckpointActiveTaskID = reader.ReadInt32();
			Story2ModeCurrentDeathsCount = reader.ReadInt32();
		}
		
		AdventurePoints = reader.ReadInt32();
		SkillPoints = reader.ReadInt32();
		
		if (loadedVersion >= VERSION_4_0)
		{
			DeathsCount = reader.ReadInt32();
		}
		
		MaxSurvivedDaysInStory1Mode = reader.ReadInt32();
		MaxSurvivedDaysInSurvival1Mode = reader.ReadInt32();

		if(loadedVersion >= VERSION_7_0)
		{
			MaxSurvivedDaysInStory2Mode = reader.ReadInt32();
			MaxSurvivedDaysInSurvival2Mode = reader.ReadInt32();
		}

		if(loadedVersion >= VERSION_2_0)
		{
			TotalSkillPointsSpent = reader.ReadInt64();
		}
		
		HasPlayerRatedGame = reader.ReadBoolean();

		// Files before VERSION_7_0 store an extra boolean here, which is read and dropped.
		if (loadedVersion < VERSION_7_0)
		{
			reader.ReadBoolean();
		}

		if(loadedVersion >= VERSION_3_0)
		{
			// When an ID repeats, the first balance read is kept.
			SynchedIAPContainersMap.Clear();
			int count = reader.ReadInt32();
			for(int index = 0; index < count; index++)
            {
				int ID = reader.ReadInt32();
				int balance = reader.ReadInt32();
				if(!SynchedIAPContainersMap.ContainsKey(ID))
				{
					SynchedIAPContainersMap.Add(ID, balance);
				}
            }
		}
		
		// Not cleared first, so the STORY entry from the initializer and any modes already present
		// remain alongside the loaded ones.
		int loadedAvailableGameModesCount = reader.ReadInt32();
		for (int index = 0; index < loadedAvailableGameModesCount; index++)
		{
			GameModes mode = (GameModes)reader.ReadByte();
			AvailableGameModes.Add(mode);
		}
		
		CompletedAdventureIDs.Clear();
		int completedAdventureIDsCount = reader.ReadInt32();
		for (int index = 0; index < completedAdventureIDsCount; index++)
		{
			int ID = reader.ReadInt32();
			CompletedAdventureIDs.Add(ID);
		}
		
		CompletedGlobalTaskIDs.Clear();
		int completedGlobalTaskIDsCount = reader.ReadInt32();
		for (int index = 0; index < completedGlobalTaskIDsCount; index++)
		{
			int ID = reader.ReadInt32();
			CompletedGlobalTaskIDs.Add(ID);
		}

		CompletedStoryQuestIDs.Clear();
		int completedStoryQuestIDsCount = reader.ReadInt32();
		for (int index = 0; index < completedStoryQuestIDsCount; index++)
		{
			int ID = reader.ReadInt32();
			CompletedStoryQuestIDs.Add(ID);
		}

		LearnedSkillIDs.Clear();
		int learnedSkillIDsCount = reader.ReadInt32();
		for (int index = 0; index < learnedSkillIDsCount; index++)
		{
			int ID = reader.ReadInt32();
			LearnedSkillIDs.Add(ID);
		}

		// For older files, this set and PurchasedMaps keep whatever they held before loading.
		if (loadedVersion >= VERSION_PURCHASED_CHARACTERS)
		{
			PurchasedCharacterIDs.Clear();
			int purchasedCharacteIDsCount = reader.ReadInt32();
			for (int index = 0; index < purchasedCharacteIDsCount; index++)
			{
				int ID = reader.ReadInt32();
				PurchasedCharacterIDs.Add(ID);
			}
		}

		if (loadedVersion >= VERSION_8_0)
		{
			PurchasedMaps.Clear();
			int purchasedMapsCount = reader.ReadInt32();
			for (int index = 0; index < purchasedMapsCount; index++)
			{
				int ID = reader.ReadInt32();
				PurchasedMaps.Add(ID);
			}
		}

		ViewedTipTypes.Clear();
		int viewedTipTypesCount = reader.ReadInt32();
		for (int index = 0; index < viewedTipTypesCount; index++)
		{
			Tips tipType = (Tips)reader.ReadByte();
			ViewedTipTypes.Add(tipType);
		}
		
		if (loadedVersion >= VERSION_7_0)
		{
			foreach (KeyValuePair<GameModes, GlobalModeData> modeData in ModesData)
			{
				modeData.Value.Load(reader);
			}
		}
		else
		{
			// Pre-VERSION_7_0 files hold only three mode blocks, in this fixed order, read through
			// the static instance; STORY2 and SURVIVAL2 keep their defaults.
			instance.ModesData[GameModes.ADVENTURE].Load(reader);
			instance.ModesData[GameModes.STORY].Load(reader);
			instance.ModesData[GameModes.SURVIVAL].Load(reader);
		}
		
		// Settings come last in both directions.
		Settings.Load(reader);
	}
	#endregion

	/// <summary>
	/// Stored as a byte by value, so reordering or inserting members changes what existing saves
	/// mean.
	/// </summary>
	public enum Tips
	{
		CONSTRUCTION_TIP,
		ITEM_DESTRUCTION_CONFIRMATION,
		PREMIUM_ITEM_PURCHASE_CONFIRMATION
	}
}
