using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sanctuary construction: a shelter to sleep in. An improved one also shields the player inside
/// from the anomaly outburst.
/// </summary>
public class Sanctuary : Construction
{
	public bool OffersSurgeProtection;

	[System.NonSerialized]
	[HideInInspector]
	public bool IsPlayerInside;

	public static HashSet<Sanctuary> AllSanctuaries = new HashSet<Sanctuary>();

	private bool bCanBeInteractedWith;

	/// <summary>
	/// Adds the sanctuaries between the two squared flat distances from the player (both
	/// inclusive).
	/// </summary>
	public static void GetSanctuaries(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;

		foreach (Sanctuary s in AllSanctuaries)
		{
			position.y = s.CachedTransform.position.y;
			float sqrDistance = (position - s.CachedTransform.position).sqrMagnitude;
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(s.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.SANCTUARY, true));
		}
	}

	public override void Initialize(Item item)
	{
		PrefabName = item.PrefabName;
		ItemID = item.ID;
	}

	private void checkState()
	{
		bool bInteractPossible = IsPlayerInside && IsVisibleByPlayer;
		if (bCanBeInteractedWith != bInteractPossible)
		{
			bCanBeInteractedWith = bInteractPossible;
			GameClient.player.PlayerData.IsNearSanctuary = bCanBeInteractedWith;
		}
	}

	protected override void Start()
	{
		base.Start();
		AllSanctuaries.Add(this);
	}

	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		checkState();
	}

	void OnTriggerEnter(Collider col)
	{
		// Layer 11 is the player.
		if (!IsPlayerInside && col.gameObject.layer == 11)
		{
			IsPlayerInside = true;
			checkState();
		}
	}

	void OnTriggerExit(Collider col)
	{
		if (IsPlayerInside && col.gameObject.layer == 11)
		{
			IsPlayerInside = false;
			checkState();
		}
	}

	void OnDestroy()
	{
		if (IsPlayerInside && GameClient.HasPlayer)
		{
			IsPlayerInside = false;
			checkState();
		}

		AllSanctuaries.Remove(this);
	}
}
