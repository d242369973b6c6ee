using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// Runs a map's spawning: it holds the map's spawners (read from the map's spawn data and from the
/// scene's spawn zones), spawns them when the map starts or restores what the last visit left
/// (spawn.bin), spawns and removes by the hour, reveals delayed spawns, respawns disposed objects
/// and sends monster waves.
/// </summary>
public class MasterSpawner : CachedMonoBehaviour, ISerializable
{
	private const byte VERSION = 0;

	public static MasterSpawner S { get; private set; }

	/// <summary>
	/// The description of the map being played; its limits cap what spawns.
	/// </summary>
	public static MapDescription CurrentMapDescrition;

	public bool UseNewSpawnConcept;
	public bool UseStreaming;
	public LayerMask SpawnLayersMask = 1 << 10;
	public float CollisionModifier = 1f;
	public int SpawnsPerFrame = 5;

	/// <summary>
	/// Objects shown and hidden by their own triggers, never by the player's range.
	/// </summary>
	public GameObject[] TriggerableObjects = new GameObject[0];
	public HashSet<GameObject> AllTriggerableObjects = new HashSet<GameObject>();

	/// <summary>
	/// Each wave is a spawner's ID; the next wave spawns after KillsPerWave monsters are gone.
	/// </summary>
	public int[] WaveSpawnerIDs = new int[0];
	public int KillsPerWave = 10;

	private List<SpawnRandomizerServer> spawners = new List<SpawnRandomizerServer>();
	private int lastHour = -1;
	private int kills;
	private int waveIndex;

	void Awake()
	{
		S = this;
		CurrentMapDescrition = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
		AllTriggerableObjects.UnionWith(TriggerableObjects);
		Useful.LoadUpdatableData(StorageNames.SpawnZones, Application.loadedLevelName, this);
	}

	void Start()
	{
		// The scene's spawn zones remove themselves at the end of their first frame.
		foreach (BaseSpawnZone zone in FindObjectsOfType<BaseSpawnZone>())
		{
			SpawnRandomizerServer spawner = zone.InitSpawner() as SpawnRandomizerServer;
			if (spawner != null)
			{
				spawners.Add(spawner);
			}
		}

		SpawnRandomizerServer.ClearAll();
		DeserializationResults result = Useful.LoadFile(saveFileName(), loadScene);
		if (result == DeserializationResults.LOADED_DATA)
		{
			List<int> ids = new List<int>();
			for (int i = 0; i < spawners.Count; i++)
			{
				ids.Add(spawners[i].ID);
			}
			SpawnRandomizerServer.RecheckObjects(ids);
		}
		else
		{
			if (result != DeserializationResults.DATA_NOT_FOUND)
			{
				FPSPlayer.ReportCorruptedSpawnerSave = true;
				SpawnRandomizerServer.ClearAll();
			}
			spawnAll(true, false);
			spawnAll(true, true);
		}
		lastHour = (int)DayController.S.CurrentHour;
		SpawnRandomizerServer.SetUpMarkers();
		// The player's constructions come back once the world is there to hold them.
		GameClient.S.LoadSpecialObjects();

		// The world is in place: the level's loading is over.
		if (LoadingScreenController.Instance != null)
		{
			LoadingScreenController.Instance.Percent = 100;
			Destroy(LoadingScreenController.Instance.gameObject);
		}
	}

	void Update()
	{
		SpawnRandomizerServer.SpawnLimit = SpawnsPerFrame;
		SpawnRandomizerServer.ProcessDelayedActions();
		RespawnableObject.ProcessRespawns();

		int hour = (int)DayController.S.CurrentHour;
		if (hour != lastHour)
		{
			lastHour = hour;
			int day = GameClient.player.PlayerData.Day;
			SpawnRandomizerServer.RemoveStuff(day, hour);
			SpawnRandomizerServer.RemoveStuff(day, hour, true);
			spawnAll(false, false);
			spawnAll(false, true);
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			saveScene();
		}
	}

	void OnApplicationQuit()
	{
		saveScene();
	}

	void OnDestroy()
	{
		if (S == this)
		{
			S = null;
		}
	}

	/// <summary>
	/// Runs every spawner once: the initial pass at the map's start or the hourly pass; the quest
	/// pass spawns the spawners waiting for a quest.
	/// </summary>
	private void spawnAll(bool bInitial, bool bQuestSpawn)
	{
		byte hour = (byte)DayController.S.CurrentHour;
		int day = GameClient.player.PlayerData.Day;
		for (int i = 0; i < spawners.Count; i++)
		{
			SpawnRandomizerServer spawner = spawners[i];
			if (bQuestSpawn && (spawner.RequiredQuestTaskID < 0 || spawner.SomethingSpawned))
			{
				continue;
			}
			spawner.SpawnOnline(SpawnLayersMask, CollisionModifier, spawner.ID, bInitial, UseStreaming, hour, day, bQuestSpawn, UseNewSpawnConcept);
		}
	}

	/// <summary>
	/// Counts a monster gone; each KillsPerWave of them sends the next wave.
	/// </summary>
	public void PassKillToWave()
	{
		kills++;
		if (WaveSpawnerIDs.Length == 0 || kills < KillsPerWave)
		{
			return;
		}
		kills = 0;
		int id = WaveSpawnerIDs[waveIndex % WaveSpawnerIDs.Length];
		waveIndex++;
		for (int i = 0; i < spawners.Count; i++)
		{
			if (spawners[i].ID == id)
			{
				spawners[i].SpawnOnline(SpawnLayersMask, CollisionModifier, id, true, UseStreaming, (byte)DayController.S.CurrentHour, GameClient.player.PlayerData.Day, false, UseNewSpawnConcept);
			}
		}
	}

	/// <summary>
	/// An insanity seizure may throw the player to a random spawn zone of the same map area.
	/// </summary>
	public void WarpInsanePlayer(int mapID)
	{
		if (Random.Range(0f, 100f) >= GameSettings.S.InsanityWarpProbability)
		{
			return;
		}
		List<Vector3> points = new List<Vector3>();
		for (int i = 0; i < spawners.Count; i++)
		{
			int zoneMapID;
			MiniMapWindow.GetCurrentMapData(spawners[i].position, out zoneMapID);
			if (zoneMapID == mapID)
			{
				points.Add(spawners[i].position);
			}
		}
		if (points.Count == 0)
		{
			return;
		}
		Vector3 point = points[Random.Range(0, points.Count)];
		RaycastHit hit;
		if (Physics.Raycast(point + Vector3.up * 300f, Vector3.down, out hit, 800f, SpawnLayersMask.value))
		{
			point = hit.point + Vector3.up * 1.5f;
		}
		FPSPlayer.Instance.CachedTransform.position = point;
	}

	#region SERIALIZATION
	private string saveFileName()
	{
		string folder = GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE ? MapIdentifiers.S.GetValue(GlobalPlayerData.S.CurrentMapID) : GlobalPlayerData.S.CurrentGameMode.ToString();
		return folder + "/" + Application.loadedLevelName + "_" + FPSPlayer.masterSpawnerName;
	}

	private bool loadScene(BinaryReader reader)
	{
		SpawnRandomizerServer.LoadScene(reader, UseStreaming);
		return true;
	}

	private void saveScene()
	{
		Useful.SaveFile(saveFileName(), (writer) =>
		{
			SpawnRandomizerServer.SaveScene(writer, UseStreaming);
		});
	}

	/// <summary>
	/// The map's spawners, as the map's spawn data holds them.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(VERSION);
		writer.Write(spawners.Count);
		for (int i = 0; i < spawners.Count; i++)
		{
			spawners[i].Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		spawners.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			SpawnRandomizerServer spawner = new SpawnRandomizerServer();
			spawner.Load(reader);
			spawners.Add(spawner);
		}
	}
	#endregion
}
