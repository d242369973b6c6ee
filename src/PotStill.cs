/*
 * Keeps every pot still in a static set so callers can find the nearest one or those within a
 * distance band, measuring distance on the flat by matching each still's height. Crafted results
 * queue in CraftedItemsList: AddCraftData hands them over at once while the player is inside the
 * trigger, otherwise OnTriggerEnter delivers them later. Each OnUpdate shows a label with the
 * summed quantity while items wait and the still is visible and near, then checkState copies
 * "inside and visible" into the player data. Start registers the still and OnDestroy unregisters
 * it and frees the label.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pot still construction: the player distils at one they stand at and can see. Distillates
/// finished away from it wait there, under a loot label, until the player comes back.
/// </summary>
public class PotStill : Construction
{
	public float VisibilityDistance = 10f;
	public float LootLabelHeightOffset = 1.2f;

	[System.NonSerialized]
	[HideInInspector]
	public BetterList<CraftedItemData> CraftedItemsList = new BetterList<CraftedItemData>();

	public static HashSet<PotStill> AllPotStills = new HashSet<PotStill>();

	private bool bHasPlayerInside;
	private bool bCanBeInteractedWith;
	/// <summary>
	/// Squared once in Start so OnUpdate compares squared distances without a root; a
	/// VisibilityDistance of 10 gives 100.
	/// </summary>
	private float sqrVisibilityDistance;
	private ThreeDimensionalLabel lootLabel;

	/// <summary>
	/// Nearest pot still by squared distance on the flat, only among those the player sees when
	/// asked; null when there is none.
	/// </summary>
	public static PotStill GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestPotStillSqrDistance)
	{
		PotStill nearestPotStill = null;
		nearestPotStillSqrDistance = float.MaxValue;

		foreach (PotStill p in AllPotStills)
		{
			if (bCheckPlayerVisibility && !p.IsVisibleByPlayer)
				continue;

			// position is a struct copy, so taking each still's height here drops the vertical
			// gap; a still 3 units above the position counts as 0 apart.
			position.y = p.CachedTransform.position.y;
			float sqrDistance = (p.CachedTransform.position - position).sqrMagnitude;
			// With "<=" a tie goes to the still met later in the set; with no stills, or none
			// visible when asked, the result stays null and the distance float.MaxValue.
			if (sqrDistance <= nearestPotStillSqrDistance)
			{
				nearestPotStill = p;
				nearestPotStillSqrDistance = sqrDistance;
			}
		}

		return nearestPotStill;
	}

	/// <summary>
	/// Adds the pot stills between the two squared flat distances from the player (both inclusive).
	/// </summary>
	public static void GetPotStills(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;

		foreach (PotStill p in AllPotStills)
		{
			position.y = p.CachedTransform.position.y;
			float sqrDistance = (position - p.CachedTransform.position).sqrMagnitude;
			// Bounds are squared, so a band from 5 to 20 units is passed as 25 and 400.
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(p.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.POT_STILL, true));
		}
	}

	public override void Initialize(Item item)
	{
		PrefabName = item.PrefabName;
		ItemID = item.ID;
	}

	public void AddCraftData(CraftedItemData craftData)
	{
		CraftedItemsList.Add(craftData);
		// Inside the trigger the item is handed over and the list emptied at once, so no label
		// appears for it.
		if (bHasPlayerInside)
			giveLootToPlayer();
	}

	private void checkState()
	{
		bool bInteractPossible = bHasPlayerInside && IsVisibleByPlayer;
		// Player data is written only on this still's own change, so a still the player is away
		// from does not keep resetting the shared flag each frame.
		if (bCanBeInteractedWith != bInteractPossible)
		{
			bCanBeInteractedWith = bInteractPossible;
			GameClient.player.PlayerData.IsNearPotStill = bCanBeInteractedWith;
		}
	}

	protected override void Start()
	{
		base.Start();
		sqrVisibilityDistance = VisibilityDistance * VisibilityDistance;
		AllPotStills.Add(this);
	}

	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		// An empty list frees the label even while the still is visible and near.
		bool bCanShow = IsVisibleByPlayer && sqrDistanceToPlayer <= sqrVisibilityDistance && CraftedItemsList.size > 0;
		if (bCanShow && lootLabel == null)
			lootLabel = HUD.Instance.ShowStatic3DTimeLabel(CachedTransform.position, LootLabelHeightOffset, UIColors.Instance.CampFireLabelColor, false);
		else if (!bCanShow)
			freeLootLabel();

		if (lootLabel != null)
		{
			int totalItems = 0;
			for (int i = 0; i < CraftedItemsList.size; ++i)
				totalItems += CraftedItemsList.buffer[i].Quantity;

			// The label is placed again every frame while it is shown.
			lootLabel.Initialize(CachedTransform.position, LootLabelHeightOffset);
			lootLabel.Label.text = string.Format(Locale.Instance.Get("Campfire/CraftedItems"), totalItems.ToString());
		}

		checkState();
	}

	void OnTriggerEnter(Collider col)
	{
		// Layer 11 is the player.
		if (!bHasPlayerInside && col.gameObject.layer == 11)
		{
			bHasPlayerInside = true;
			checkState();
			// The guard on bHasPlayerInside means a second entering collider of the player's layer
			// delivers nothing until the player has left.
			giveLootToPlayer();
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
		// HasPlayer is checked because checkState writes to GameClient.player.
		if (bHasPlayerInside && GameClient.HasPlayer)
		{
			bHasPlayerInside = false;
			checkState();
		}

		AllPotStills.Remove(this);
		freeLootLabel();
	}

	private void giveLootToPlayer()
	{
		for (int i = 0; i < CraftedItemsList.size; ++i)
			GameClient.player.CompleteItemCraft(CraftedItemsList.buffer[i]);
		// Cleared after handing every item over, so nothing is given twice.
		CraftedItemsList.Clear();
	}

	private void freeLootLabel()
	{
		if (lootLabel != null)
		{
			HUD.Instance.FreeStatic3DLabel(lootLabel);
			lootLabel = null;
		}
	}
}
