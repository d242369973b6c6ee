using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A construction that yields goods: every spawn period it readies a batch of loot from its drop
/// list (up to a limit), and the player collects the ready batches by stepping into it.
/// </summary>
public class SpawnerConstruct : Construction
{
	public int DropListID = -1;
	public float SpawnPeriod = 600f;
	public int MaxReadyBatches = 3;

	public static HashSet<SpawnerConstruct> AllSpawnerConstructs = new HashSet<SpawnerConstruct>();

	private int readyBatches;
	private float nextSpawnTime;

	/// <summary>
	/// Adds the spawners between the two squared flat distances from the player (both inclusive);
	/// manually placed ones are left out. A spawner counts as active while it holds loot.
	/// </summary>
	public static void GetSpawnerConstructs(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;

		foreach (SpawnerConstruct s in AllSpawnerConstructs)
		{
			if (s.IsPlacedManually)
				continue;

			position.y = s.CachedTransform.position.y;
			float sqrDistance = (position - s.CachedTransform.position).sqrMagnitude;
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(s.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.SPAWNER_CONSTRUCT, s.readyBatches > 0));
		}
	}

	public override void Initialize(Item item)
	{
		PrefabName = item.PrefabName;
		ItemID = item.ID;
	}

	public void OnTimeSkipped(float seconds)
	{
		nextSpawnTime -= seconds;
		spawnBatches();
	}

	protected override void Start()
	{
		base.Start();
		nextSpawnTime = Time.time + SpawnPeriod;
		AllSpawnerConstructs.Add(this);
	}

	protected override void Update()
	{
		base.Update();
		spawnBatches();
	}

	private void spawnBatches()
	{
		while (Time.time >= nextSpawnTime)
		{
			nextSpawnTime += SpawnPeriod;
			if (readyBatches < MaxReadyBatches)
				readyBatches++;
		}
	}

	void OnTriggerStay(Collider col)
	{
		// Layer 11 is the player.
		if (col.gameObject.layer == 11)
		{
			for (; readyBatches > 0; readyBatches--)
				GameClient.player.GiveItemsFromChest(DropListID);
		}
	}

	void OnDestroy()
	{
		AllSpawnerConstructs.Remove(this);
	}
}
