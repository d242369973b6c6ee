using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The one client object, kept across scenes: it owns the current game's player, saves and loads
/// the player's state with Useful's files (a game save and a checkpoint per game), and loads
/// scenes. This build plays offline.
/// </summary>
public class GameClient : MonoBehaviour
{
	public const string PURGATORY_SCENE = "purgatory";
	private const string CHECKPOINT_FILE = "checkpoint.bin";
	private const byte VERSION = 1;

	public static GameClient S { get; private set; }

	/// <summary>The current game's player (the mode and map of GlobalPlayerData).</summary>
	public static Player player;

	/// <summary>
	/// The loaded save's special objects (Player.SaveSpecialObjects' record), kept until the map's
	/// world exists to hold them (LoadSpecialObjects).
	/// </summary>
	private byte[] specialObjectsData;

	public static bool HasPlayer
	{
		get { return player != null; }
	}

	/// <summary>
	/// The genuineness check's outcome: CouldCheckGenuine tells whether it ran at all. This build
	/// has no check, so the flags stay false unless the game's own code sets them.
	/// </summary>
	public static bool IsGenuine;
	public static bool CouldCheckGenuine;

	/// <summary>The device's id; UsefulServer derives the global save's key from it.</summary>
	public static string OUDID
	{
		get { return SystemInfo.deviceUniqueIdentifier; }
	}

	/// <summary>
	/// The key table of UsefulServer's encoded saves: four rows of 32 bytes.
	/// </summary>
	public static readonly byte[] Salt =
	{
		0xDE, 0x8C, 0x1E, 0x05, 0x13, 0x39, 0xEB, 0xBB, 0x1F, 0xC5, 0x3F, 0x3A, 0x1E, 0x15, 0x13, 0xAD,
		0x47, 0x78, 0xD2, 0x75, 0x2F, 0xC4, 0xC0, 0xCB, 0xFF, 0x1F, 0x2A, 0xD6, 0x35, 0xD4, 0x41, 0x5A,
		0x9E, 0x6E, 0x91, 0xC2, 0x7B, 0x39, 0x88, 0xDB, 0x44, 0x1E, 0x50, 0x0E, 0x42, 0x61, 0x5F, 0xB4,
		0x6E, 0x59, 0xC2, 0x66, 0xD3, 0xEF, 0xDC, 0xFB, 0x7A, 0xEB, 0xD2, 0x93, 0xDC, 0x25, 0x5E, 0x58,
		0xF1, 0x24, 0xE8, 0x23, 0x8C, 0x8A, 0x8A, 0x99, 0x28, 0x95, 0xFE, 0x00, 0x27, 0x17, 0xA1, 0x2A,
		0xDF, 0x09, 0x94, 0xB7, 0x6A, 0x4F, 0x9D, 0x30, 0x20, 0xEE, 0x7E, 0x52, 0x08, 0xE3, 0x94, 0xFB,
		0x65, 0xD4, 0xE0, 0xE3, 0x8E, 0x31, 0x18, 0xFB, 0x9E, 0x6D, 0x31, 0x59, 0xB7, 0xEC, 0xA2, 0xC0,
		0x6E, 0x1D, 0x70, 0x5D, 0x2B, 0x17, 0x90, 0x3D, 0xD2, 0x6D, 0xCE, 0xF0, 0x57, 0x2E, 0xEE, 0x31,
	};

	public static bool IsGameCenterAvailable
	{
		get { return Social.localUser.authenticated; }
	}

	/// <summary>Whether the loaded scene is played as the player's base.</summary>
	public bool IsAtBase
	{
		get { return BaseModeController.Instance != null; }
	}

	public int CurrentLocationID
	{
		get { return player.LoadedLocationID; }
	}

	/// <summary>There is no game server: every game is played offline.</summary>
	public bool IsOfflineMode()
	{
		return true;
	}

	/// <summary>
	/// Creates the client (at launch); its Awake loads the current game's player.
	/// </summary>
	public static GameClient Create()
	{
		return new GameObject("GameClient").AddComponent<GameClient>();
	}

	private void Awake()
	{
		S = this;
		DontDestroyOnLoad(gameObject);
		CompleteReset(null);
	}

	private void OnDestroy()
	{
		if (S == this)
		{
			S = null;
		}
	}

	/// <summary>
	/// Quitting while on a map keeps the game being played, so it can be continued.
	/// </summary>
	private void OnApplicationQuit()
	{
		if (FPSPlayer.Instance != null)
		{
			saveData();
		}
	}

	#region Game state
	/// <summary>
	/// Replaces the player with the current game's: loaded from its save, else from its checkpoint
	/// when the save is broken (reported to the player), else a new game on the game's map with
	/// its default items. Then calls onComplete.
	/// </summary>
	public void CompleteReset(Action onComplete)
	{
		player = new Player();
		DeserializationResults result = Useful.LoadFile(gameSaveName(), loadPlayer);
		if (result == DeserializationResults.CRITICAL_FAILURE)
		{
			player = new Player();
			FPSPlayer.ReportCorruptedSave = true;
			FPSPlayer.ReportCorruptedSaveCheckpointRecovery = Useful.LoadFile(checkpointName(), loadPlayer) == DeserializationResults.LOADED_DATA;
			if (!FPSPlayer.ReportCorruptedSaveCheckpointRecovery)
			{
				player = new Player();
				startNewGame();
			}
		}
		else if (result == DeserializationResults.VERSIONS_MISMATCH)
		{
			FPSPlayer.ReportSaveVersionsMismatch = true;
			player = new Player();
			startNewGame();
		}
		else if (result == DeserializationResults.DATA_NOT_FOUND)
		{
			startNewGame();
		}

		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Writes the player's state to the current game's save.
	/// </summary>
	public void saveData()
	{
		Useful.SaveFile(gameSaveName(), savePlayer);
	}

	/// <summary>
	/// Writes the player's state to the current game's checkpoint. With bStoreActiveTask a story
	/// game also records its selected quest as the checkpoint's; with bSaveGlobalData the global
	/// save is written too.
	/// </summary>
	public void SaveCheckpoint(bool bStoreActiveTask, bool bSaveGlobalData)
	{
		Useful.SaveFile(checkpointName(), savePlayer);

		GlobalPlayerData globalData = GlobalPlayerData.S;
		if (bStoreActiveTask)
		{
			if (globalData.CurrentGameMode == GameModes.STORY)
			{
				globalData.Story1ModeCheckpointActiveTaskID = player.PlayerData.SelectedQuestID;
			}
			else if (globalData.CurrentGameMode == GameModes.STORY2)
			{
				globalData.Story2ModeCheckpointActiveTaskID = player.PlayerData.SelectedQuestID;
			}
		}

		if (bSaveGlobalData)
		{
			globalData.SaveData();
		}
	}

	/// <summary>
	/// Loads a scene, saving the player's state first unless bSaveData is false.
	/// </summary>
	public void LoadScene(string sceneName, bool bSaveData = true)
	{
		if (bSaveData)
		{
			saveData();
		}
		Application.LoadLevelAsync(sceneName);
	}

	private string gameSaveName()
	{
		return Useful.GetGameSaveName(GlobalPlayerData.S.CurrentGameMode, GlobalPlayerData.S.CurrentMapID);
	}

	private string checkpointName()
	{
		return Useful.GetGameSaveFolder(GlobalPlayerData.S.CurrentGameMode, GlobalPlayerData.S.CurrentMapID) + CHECKPOINT_FILE;
	}

	/// <summary>
	/// A new game starts on its map's scene with the default items of its location and map.
	/// </summary>
	private void startNewGame()
	{
		MapDescription map = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
		if (map != null)
		{
			player.CurrentMap = map.SceneName;
		}
		player.GivePlayerDefaultItems(player.LoadedLocationID);
		specialObjectsData = null;
	}

	/// <summary>
	/// Puts the loaded save's special objects in the map's world; the spawner calls it once the
	/// world exists.
	/// </summary>
	public void LoadSpecialObjects()
	{
		if (specialObjectsData != null)
		{
			player.LoadSpecialObjects(new BinaryReader(new MemoryStream(specialObjectsData)));
			specialObjectsData = null;
		}
	}
	#endregion

	#region Serialization
	private void savePlayer(BinaryWriter writer)
	{
		writer.Write(VERSION);
		writer.Write(player.CurrentMap);
		player.Account.Save(writer);
		player.PlayerData.Save(writer);
		player.PlayerStatistics.Save(writer);
		player.Inventory.Save(writer);
		player.Warehouse.Save(writer);
		player.tasksManager.Save(writer);

		writer.Write(player.CraftedItemsMap.Count);
		foreach (KeyValuePair<int, BetterList<CraftedItemData>> pair in player.CraftedItemsMap)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value.size);
			for (int index = 0; index < pair.Value.size; index++)
			{
				pair.Value[index].Save(writer);
			}
		}

		writer.Write(player.DroppedStorages.Count);
		foreach (KeyValuePair<int, Vector3> pair in player.DroppedStorages)
		{
			writer.Write(pair.Key);
			UsefulServer.SerializeVector3(writer, pair.Value);
		}

		if (specialObjectsData != null)
		{
			writer.Write(specialObjectsData);
		}
		else
		{
			player.SaveSpecialObjects(writer);
		}
	}

	private bool loadPlayer(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		player.CurrentMap = reader.ReadString();
		player.Account.Load(reader);
		player.PlayerData.Load(reader);
		player.PlayerStatistics.Load(reader);
		player.Inventory.Load(reader);
		player.Warehouse.Load(reader);
		player.InventorySlots.ReEquipItems();
		player.tasksManager.Load(reader);

		player.CraftedItemsMap.Clear();
		int recipesCount = reader.ReadInt32();
		for (int recipeIndex = 0; recipeIndex < recipesCount; recipeIndex++)
		{
			int recipeID = reader.ReadInt32();
			int count = reader.ReadInt32();
			BetterList<CraftedItemData> crafts = new BetterList<CraftedItemData>();
			for (int index = 0; index < count; index++)
			{
				CraftedItemData data = new CraftedItemData();
				data.Load(reader);
				crafts.Add(data);
			}
			player.CraftedItemsMap.Add(recipeID, crafts);
		}

		player.DroppedStorages.Clear();
		int storagesCount = reader.ReadInt32();
		for (int index = 0; index < storagesCount; index++)
		{
			int taskID = reader.ReadInt32();
			player.DroppedStorages.Add(taskID, UsefulServer.DeSerializeVector3(reader));
		}

		// Version 1 ends with the special objects.
		specialObjectsData = loadedVersion >= 1 ? reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)) : null;
		return true;
	}
	#endregion
}
