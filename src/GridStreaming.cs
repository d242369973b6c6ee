using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Streams a large map in square chunks around the player: chunks within LoadRadius are loaded
/// (the spawn randomizer places their waiting objects, a few each frame), and chunks are unloaded
/// once the player is more than one chunk beyond that, or at once on ForceUnusedChunksUnload.
/// Also shows or hides the map's grass.
/// </summary>
public class GridStreaming : MonoBehaviour
{
	public static GridStreaming S { get; private set; }

	public float ChunkSize = 50f;
	public int LoadRadius = 1;
	/// <summary>How many waiting objects may be placed each frame.</summary>
	public int SpawnsPerFrame = 2;
	/// <summary>The parent of the map's grass.</summary>
	public GameObject GrassRoot;

	private readonly List<TwoInts> loadedChunks = new List<TwoInts>();
	private int centerX;
	private int centerZ;
	private bool isGrassVisible = true;

	public bool IsGrassVisible
	{
		get
		{
			return isGrassVisible;
		}
		set
		{
			isGrassVisible = value;
			if (GrassRoot != null)
			{
				GrassRoot.SetActive(value);
			}
		}
	}

	private void Awake()
	{
		S = this;
		IsGrassVisible = GlobalPlayerData.S.Settings.IsGrassVisible;
	}

	private void OnDestroy()
	{
		if (S == this)
		{
			S = null;
		}
	}

	/// <summary>
	/// The chunk that holds a world position.
	/// </summary>
	public void GetPosition(Vector3 position, out int x, out int z)
	{
		x = Mathf.FloorToInt(position.x / ChunkSize);
		z = Mathf.FloorToInt(position.z / ChunkSize);
	}

	/// <summary>
	/// Unloads every loaded chunk outside LoadRadius now (on a memory warning).
	/// </summary>
	public void ForceUnusedChunksUnload()
	{
		unloadChunksBeyond(LoadRadius);
	}

	private void Update()
	{
		if (FPSPlayer.Instance == null)
		{
			return;
		}

		GetPosition(FPSPlayer.Instance.CachedTransform.position, out centerX, out centerZ);
		unloadChunksBeyond(LoadRadius + 1);
		for (int x = centerX - LoadRadius; x <= centerX + LoadRadius; x++)
		{
			for (int z = centerZ - LoadRadius; z <= centerZ + LoadRadius; z++)
			{
				if (findChunk(x, z) < 0)
				{
					loadedChunks.Add(new TwoInts(x, z));
					SpawnRandomizerServer.LoadChunk(x, z);
				}
			}
		}

		SpawnRandomizerServer.SpawnLimit = SpawnsPerFrame;
		for (int i = 0; i < loadedChunks.Count && SpawnRandomizerServer.SpawnLimit > 0; i++)
		{
			while (SpawnRandomizerServer.SpawnLimit > 0 && SpawnRandomizerServer.SpawnAt(loadedChunks[i].x, loadedChunks[i].z))
			{
			}
		}
	}

	private void unloadChunksBeyond(int radius)
	{
		for (int i = loadedChunks.Count - 1; i >= 0; i--)
		{
			TwoInts chunk = loadedChunks[i];
			if (Mathf.Abs(chunk.x - centerX) > radius || Mathf.Abs(chunk.z - centerZ) > radius)
			{
				loadedChunks.RemoveAt(i);
				SpawnRandomizerServer.UnloadChunk(chunk.x, chunk.z);
			}
		}
	}

	private int findChunk(int x, int z)
	{
		for (int i = 0; i < loadedChunks.Count; i++)
		{
			if (loadedChunks[i].x == x && loadedChunks[i].z == z)
			{
				return i;
			}
		}
		return -1;
	}
}
