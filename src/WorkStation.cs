using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A construction the player works at (the anvil, the workbench): while the player stands at one
/// they can see, its recipes can be made. Keeps the built ones of its kind for the nearest-one and
/// indicator lookups.
/// </summary>
public abstract class WorkStation<T> : Construction where T : WorkStation<T>
{
	protected static readonly HashSet<T> All = new HashSet<T>();

	private bool bHasPlayerInside;
	private bool bCanBeInteractedWith;

	/// <summary>The kind the HUD's construction indicators show.</summary>
	protected abstract ConstructionData.ConstructionTypes ConstructionType { get; }

	/// <summary>Tells the player data whether the player is at a station of this kind.</summary>
	protected abstract void SetPlayerNear(PlayerData data, bool bNear);

	/// <summary>
	/// Nearest station the player can see, by squared distance on the flat; null when there is none.
	/// </summary>
	public static T GetNearest(Vector3 position, out float nearestSqrDistance)
	{
		T nearest = null;
		nearestSqrDistance = float.MaxValue;

		foreach (T station in All)
		{
			if (!station.IsVisibleByPlayer)
				continue;

			position.y = station.CachedTransform.position.y;
			float sqrDistance = (station.CachedTransform.position - position).sqrMagnitude;
			if (sqrDistance <= nearestSqrDistance)
			{
				nearest = station;
				nearestSqrDistance = sqrDistance;
			}
		}

		return nearest;
	}

	/// <summary>
	/// Adds the stations between the two squared flat distances from the player (both inclusive).
	/// </summary>
	protected static void GetStations(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;

		foreach (T station in All)
		{
			position.y = station.CachedTransform.position.y;
			float sqrDistance = (position - station.CachedTransform.position).sqrMagnitude;
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(station.CachedTransform, sqrDistance, station.ConstructionType, true));
		}
	}

	public override void Initialize(Item item)
	{
		PrefabName = item.PrefabName;
		ItemID = item.ID;
	}

	private void checkState()
	{
		bool bInteractPossible = bHasPlayerInside && IsVisibleByPlayer;
		if (bCanBeInteractedWith != bInteractPossible)
		{
			bCanBeInteractedWith = bInteractPossible;
			SetPlayerNear(GameClient.player.PlayerData, bCanBeInteractedWith);
		}
	}

	protected override void Start()
	{
		base.Start();
		All.Add((T)this);
	}

	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		checkState();
	}

	void OnTriggerEnter(Collider col)
	{
		// Layer 11 is the player.
		if (!bHasPlayerInside && col.gameObject.layer == 11)
		{
			bHasPlayerInside = true;
			checkState();
		}
	}

	void OnTriggerExit(Collider col)
	{
		if (bHasPlayerInside && col.gameObject.layer == 11)
		{
			bHasPlayerInside = false;
			checkState();
		}
	}

	void OnDestroy()
	{
		if (bHasPlayerInside && GameClient.HasPlayer)
		{
			bHasPlayerInside = false;
			checkState();
		}

		All.Remove((T)this);
	}
}
