using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Anvil construction: while the player stands at one they can see, the anvil recipes can be made.
/// </summary>
public class Anvil : Construction
{
	public static HashSet<Anvil> AllAnvils = new HashSet<Anvil>();

	private bool bHasPlayerInside;
	private bool bCanBeInteractedWith;

	/// <summary>
	/// Nearest anvil the player can see, by squared distance on the flat; null when there is none.
	/// </summary>
	public static Anvil GetNearest(Vector3 position, out float nearestAnvilSqrDistance)
	{
		Anvil nearestAnvil = null;
		nearestAnvilSqrDistance = float.MaxValue;

		foreach (Anvil anvil in AllAnvils)
		{
			if (!anvil.IsVisibleByPlayer)
				continue;

			position.y = anvil.CachedTransform.position.y;
			float sqrDistance = (anvil.CachedTransform.position - position).sqrMagnitude;
			if (sqrDistance <= nearestAnvilSqrDistance)
			{
				nearestAnvil = anvil;
				nearestAnvilSqrDistance = sqrDistance;
			}
		}

		return nearestAnvil;
	}

	/// <summary>
	/// Adds the anvils between the two squared flat distances from the player (both inclusive).
	/// </summary>
	public static void GetAnvils(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;

		foreach (Anvil anvil in AllAnvils)
		{
			position.y = anvil.CachedTransform.position.y;
			float sqrDistance = (position - anvil.CachedTransform.position).sqrMagnitude;
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(anvil.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.ANVIL, true));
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
			GameClient.player.PlayerData.IsNearAnvil = bCanBeInteractedWith;
		}
	}

	protected override void Start()
	{
		base.Start();
		AllAnvils.Add(this);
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

		AllAnvils.Remove(this);
	}
}
