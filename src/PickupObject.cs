using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item lying in the world. The nearest one within reach is offered to the HUD's pickup button;
/// with automatic pickup on, the player takes it on coming within reach.
/// </summary>
public class PickupObject : CachedMonoBehaviour, IInteractiveObject
{
	public float PickupDistance = 2f;

	/// <summary>Nearest pickup within reach that the player can see, gathered anew each frame.</summary>
	public static PickupObject NearestPickupObject;
	/// <summary>Nearest pickup within reach that the player cannot see, gathered anew each frame.</summary>
	public static PickupObject NearestNonVisbilePickupObject;

	private static HashSet<PickupObject> allPickups = new HashSet<PickupObject>();
	private static float nearestSqrDistance = float.MaxValue;
	private static float nearestNonVisibleSqrDistance = float.MaxValue;
	private static bool bResetNearest;

	protected Item itemData;
	private float sqrDistanceToPlayer = float.MaxValue;
	private bool bVisibleByPlayer;
	private float nextCheckTime;

	/// <summary>
	/// Transforms of the pickups that hold the item with this ID (used to mark quest items).
	/// </summary>
	public static BetterList<Transform> GetAllObjectsByID(int id)
	{
		BetterList<Transform> result = new BetterList<Transform>();
		foreach (PickupObject p in allPickups)
		{
			if (p.itemData != null && p.itemData.ID == id)
				result.Add(p.CachedTransform);
		}
		return result;
	}

	/// <summary>
	/// Forgets the nearest pickups gathered so far, before a level loads.
	/// </summary>
	public static void ResetAggregationData()
	{
		NearestPickupObject = null;
		NearestNonVisbilePickupObject = null;
		nearestSqrDistance = float.MaxValue;
		nearestNonVisibleSqrDistance = float.MaxValue;
		bResetNearest = false;
	}

	public virtual Item GetItemData()
	{
		return itemData;
	}

	public void SetItemData(Item item)
	{
		itemData = item;
	}

	/// <summary>A tap on the pickup (the HUD checks the reach) takes it, as the pickup button does.</summary>
	public void Activate()
	{
		TryToPickItem();
	}

	public Transform GetTransform()
	{
		return CachedTransform;
	}

	public virtual void TryToPickItem()
	{
		if (itemData == null)
			return;

		UI.StartItemsAggregation();
		bool bPickedUp = pickItem(itemData);
		UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);

		if (bPickedUp)
			Destroy(CachedGameObject);
	}

	/// <summary>
	/// Moves what fits of the item into the inventory; true when all of it went in.
	/// </summary>
	protected bool pickItem(Item item)
	{
		int amount = item.Amount;
		// PickUpItem takes the added amount off the item itself.
		GameClient.player.PickUpItem(item, -1);
		int picked = amount - item.Amount;
		if (picked > 0)
		{
			UI.RegisterAggregatedItem(item.ID, picked);
			FPSPlayer.Instance.OnItemPickup(item, picked, false);
		}
		return item.Amount <= 0;
	}

	protected virtual void Awake()
	{
		allPickups.Add(this);
	}

	protected virtual void Update()
	{
		// The first LateUpdate of the frame clears the shared nearest pickups, then every pickup
		// within reach competes for them.
		bResetNearest = true;

		FPSPlayer fpsPlayer = FPSPlayer.Instance;
		if (fpsPlayer == null || fpsPlayer.IsDead || Time.time < nextCheckTime)
			return;
		nextCheckTime = Time.time + 0.1f;

		Vector3 playerPos = fpsPlayer.CachedTransform.position;
		Vector3 pos = CachedTransform.position;
		// Within half the player's height the distance is taken on the flat.
		if (Mathf.Abs(playerPos.y - pos.y) <= fpsPlayer.Collision.bounds.size.y * 0.5f)
			pos.y = playerPos.y;
		sqrDistanceToPlayer = (pos - playerPos).sqrMagnitude;

		if (sqrDistanceToPlayer > PickupDistance * PickupDistance)
			return;

		RaycastHit hit;
		Vector3 rayStart = CachedTransform.position + Vector3.up * 0.5f;
		bVisibleByPlayer = Physics.Raycast(rayStart, playerPos - rayStart, out hit, PickupDistance + 1f, 12 << 8) && hit.collider == fpsPlayer.Collision;

		if (GlobalPlayerData.S.Settings.AutoLootPickup)
			TryToPickItem();
	}

	void LateUpdate()
	{
		if (bResetNearest)
		{
			NearestPickupObject = null;
			NearestNonVisbilePickupObject = null;
			nearestSqrDistance = float.MaxValue;
			nearestNonVisibleSqrDistance = float.MaxValue;
			bResetNearest = false;
		}

		// A pickup with nothing to give is never offered.
		if (sqrDistanceToPlayer > PickupDistance * PickupDistance || GetItemData() == null)
			return;

		if (bVisibleByPlayer)
		{
			if (sqrDistanceToPlayer < nearestSqrDistance)
			{
				NearestPickupObject = this;
				nearestSqrDistance = sqrDistanceToPlayer;
			}
		}
		else if (sqrDistanceToPlayer < nearestNonVisibleSqrDistance)
		{
			NearestNonVisbilePickupObject = this;
			nearestNonVisibleSqrDistance = sqrDistanceToPlayer;
		}
	}

	void OnDestroy()
	{
		allPickups.Remove(this);
		if (NearestPickupObject == this)
			NearestPickupObject = null;
		if (NearestNonVisbilePickupObject == this)
			NearestNonVisbilePickupObject = null;
	}
}
