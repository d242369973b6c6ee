using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Workbench construction: while the player stands at one they can see, the workbench recipes can be
/// made.
/// </summary>
public class Workbench : Construction
{
	public static HashSet<Workbench> AllWorkbenches = new HashSet<Workbench>();

	private bool bHasPlayerInside;
	private bool bCanBeInteractedWith;

	/// <summary>
	/// Nearest workbench the player can see, by squared distance on the flat; null when there is none.
	/// </summary>
	public static Workbench GetNearest(Vector3 position, out float nearestWorkbenchSqrDistance)
	{
		Workbench nearestWorkbench = null;
		nearestWorkbenchSqrDistance = float.MaxValue;

		foreach (Workbench workbench in AllWorkbenches)
		{
			if (!workbench.IsVisibleByPlayer)
				continue;

			position.y = workbench.CachedTransform.position.y;
			float sqrDistance = (workbench.CachedTransform.position - position).sqrMagnitude;
			if (sqrDistance <= nearestWorkbenchSqrDistance)
			{
				nearestWorkbench = workbench;
				nearestWorkbenchSqrDistance = sqrDistance;
			}
		}

		return nearestWorkbench;
	}

	/// <summary>
	/// Adds the workbenches between the two squared flat distances from the player (both inclusive).
	/// </summary>
	public static void GetWorkbenches(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;

		foreach (Workbench workbench in AllWorkbenches)
		{
			position.y = workbench.CachedTransform.position.y;
			float sqrDistance = (position - workbench.CachedTransform.position).sqrMagnitude;
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(workbench.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.WORKBENCH, true));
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
			GameClient.player.PlayerData.IsNearWorkbench = bCanBeInteractedWith;
		}
	}

	protected override void Start()
	{
		base.Start();
		AllWorkbenches.Add(this);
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

		AllWorkbenches.Remove(this);
	}
}
