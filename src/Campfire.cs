/*
 * Keeps every live campfire in a shared set so static queries can find the nearest one or collect
 * those within a distance band. Each frame Update burns down the timer set by Initialize or Feed
 * and puts the fire out when it runs down. While the player stands in the trigger, Update also
 * raises morale, heals and hands over queued crafted items. OnUpdate, given the squared distance
 * to the player, shows or frees the HUD clock and the loot label, then calls checkState.
 * checkState registers the campfire with the player's data only while the player is inside and
 * sees it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Campfire construction. It burns down over its lifetime; while it burns it heals and cheers a
/// player sitting at it, and meals cooked at it are handed over when the player is there. A clock
/// shows the time it has left.
/// </summary>
public class Campfire : Construction, ICampfireConstruction
{
	public GameObject Effect;
	public Light LightSource;

	public float VisibilityDistance = 10f;
	public float LabelHeightOffset = 1.5f;
	public float LootLabelHeightOffset = 1.2f;
	public float LifeRegenMod = 0.4f;

	[System.NonSerialized]
	[HideInInspector]
	public bool HasPlayerInside;

	[System.NonSerialized]
	[HideInInspector]
	public bool IsActive = true;

	[System.NonSerialized]
	[HideInInspector]
	public BetterList<CraftedItemData> CraftedItemsList = new BetterList<CraftedItemData>();

	/// <summary>
	/// Filled in Start and emptied in OnDestroy; every static query scans it.
	/// </summary>
	public static HashSet<Campfire> AllCampfires = new HashSet<Campfire>();

	private float hpPerSecond = 0.5f;
	private float moralePerSecond = 2f;
	/// <summary>
	/// The Time.time value at which burning stops; TTL and the HUD clock both read it.
	/// </summary>
	private float endTime;
	/// <summary>
	/// The last interaction state passed to PlayerData, so AddCamp and RemoveCamp are called only
	/// when it changes.
	/// </summary>
	private bool bCanBeInteractedWith;
	private float sqrVisibilityDistance;
	private ThreeDimensionalClock clock;
	private ThreeDimensionalLabel lootLabel;

	/// <summary>
	/// Nearest campfire by squared distance on the flat, only among those the player sees when
	/// asked; null when there is none.
	/// </summary>
	public static Campfire GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestCampfireSqrDistance)
	{
		Campfire nearestCampfire = null;
		nearestCampfireSqrDistance = float.MaxValue;

		foreach (Campfire c in AllCampfires)
		{
			if (bCheckPlayerVisibility && !c.IsVisibleByPlayer)
				continue;

			// position is a copy of the argument, so setting its height to each campfire's makes
			// the distance horizontal. Because the test is <=, a tie goes to the campfire met
			// later; with no match the distance stays float.MaxValue.
			position.y = c.CachedTransform.position.y;
			float sqrDistance = (c.CachedTransform.position - position).sqrMagnitude;
			if (sqrDistance <= nearestCampfireSqrDistance)
			{
				nearestCampfire = c;
				nearestCampfireSqrDistance = sqrDistance;
			}
		}

		return nearestCampfire;
	}

	/// <summary>
	/// Adds the campfires between the two squared flat distances from the player (both inclusive);
	/// manually placed ones are left out.
	/// </summary>
	public static void GetCampfires(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;

		foreach (Campfire c in AllCampfires)
		{
			if (c.IsPlacedManually)
				continue;

			position.y = c.CachedTransform.position.y;
			float sqrDistance = (position - c.CachedTransform.position).sqrMagnitude;
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(c.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.CAMPFIRE, c.IsActive));
		}
	}

	public static bool IsActiveCampfirePresent
	{
		get
		{
			foreach (Campfire c in AllCampfires)
			{
				if (c.IsActive)
					return true;
			}
			return false;
		}
	}

	/// <summary>Seconds of burning left; negative once burnt out.</summary>
	public float TTL { get { return endTime - Time.time; } }

	Transform ICampfireConstruction.CachedTransform { get { return CachedTransform; } }

	public float Efficiency { get { return LifeRegenMod; } }

	/// <summary>
	/// Fuel scaled by LifeRegenMod adds burning time; a burnt-out campfire is lit again.
	/// </summary>
	public void Feed(float amount)
	{
		// Taking the max with Time.time makes a burnt-out fire count from now. With a mod of 0.4
		// and 10 fuel, a fire burning until 200 at time 150 burns until 204; one that went out at
		// 100 burns until 154.
		endTime = Mathf.Max(endTime, Time.time) + amount * LifeRegenMod;
		IsActive = true;
	}

	public override void Initialize(Item item)
	{
		CampfireItem campfire = (CampfireItem)item;
		// Lifetime is scaled by the player's craft mastery, so 120 seconds with a factor of 1.5
		// burns for 180 seconds. The cast throws for any item that is not a CampfireItem.
		endTime = Time.time + campfire.MaxLifetime * GameClient.player.PlayerData.Boosts.CraftMasteryFactor;
		hpPerSecond = campfire.HPPerSecond;
		moralePerSecond = campfire.MoralePerSecond;
		LifeRegenMod = campfire.LifeRegenMod;
		PrefabName = campfire.PrefabName;
		ItemID = campfire.ID;
	}

	protected override void OnPlacedManually()
	{
		// A manually placed campfire starts burnt out.
		endTime = Time.time;
		IsActive = false;
	}

	public void OnTimeSkipped(float seconds)
	{
		// Skipping never moves the end before now. A fire ending at 200 at time 150 ends at 170
		// after a 30-second skip; after a 100-second skip it ends at 150 with TTL 0, so the next
		// Update puts it out.
		endTime = Mathf.Max(endTime - seconds, Time.time);
	}

	public void AddCraftData(CraftedItemData craftData)
	{
		// Without the player present, the item is held until Update finds the player inside.
		CraftedItemsList.Add(craftData);
		if (HasPlayerInside)
			giveLootToPlayer();
	}

	private void checkState()
	{
		bool bInteractPossible = HasPlayerInside && IsVisibleByPlayer;
		if (bCanBeInteractedWith != bInteractPossible)
		{
			bCanBeInteractedWith = bInteractPossible;
			if (bCanBeInteractedWith)
				GameClient.player.PlayerData.AddCamp(this);
			else
				GameClient.player.PlayerData.RemoveCamp(this);
		}
	}

	protected override void Start()
	{
		base.Start();
		sqrVisibilityDistance = VisibilityDistance * VisibilityDistance;
		AllCampfires.Add(this);
		// A campfire already marked inactive when Start runs loses its effect and light here.
		if (!IsActive)
			deactivate();
	}

	protected override void Update()
	{
		base.Update();

		if (IsActive)
		{
			// The fire goes out once: IsActive turns false and deactivate destroys the effect and
			// the light.
			if (TTL <= 0f)
			{
				IsActive = false;
				deactivate();
			}
			else if (HasPlayerInside)
			{
				PlayerData data = GameClient.player.PlayerData;
				// Morale changes on the primary map, or on other maps only when morale is not
				// hidden.
				if (Useful.GetCurrentMapType() == MapTypes.PRIMARY || !GameSettings.S.STORY2IsMoraleHidden)
					data.ChangeMorale(moralePerSecond * Time.deltaTime);
				// Negative damage heals.
				if (data.MaxHP - data.HP > 0.5f)
					data.ApplyDamage(null, Mathf.Min(data.MaxHP - data.HP, -hpPerSecond * Time.deltaTime), Debuffs.DamageType.NOTYPE, false, DeathReason.UNKNOWN);
			}
		}

		// Loot is handed over even after the fire has burnt out.
		if (HasPlayerInside && CraftedItemsList.size > 0)
			giveLootToPlayer();
	}

	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		bool bCanShow = IsVisibleByPlayer && sqrDistanceToPlayer <= sqrVisibilityDistance;

		// The clock needs the fire visible, in range and burning; otherwise any clock is freed. A
		// clock that remains is repositioned on every call.
		if (bCanShow && IsActive && clock == null)
			clock = HUD.Instance.Register3DClock(CachedTransform.position, LabelHeightOffset, UIColors.Instance.CampFireLabelColor, new HUD.TimeRequestDelegate(timeCallback));
		else if (!bCanShow || !IsActive)
			freeClock();
		if (clock != null)
			clock.Initialize(CachedTransform.position, LabelHeightOffset);

		if (bCanShow && CraftedItemsList.size > 0 && lootLabel == null)
			lootLabel = HUD.Instance.ShowStatic3DTimeLabel(CachedTransform.position, LootLabelHeightOffset, UIColors.Instance.CampFireLabelColor, false);
		else if (!bCanShow || CraftedItemsList.size == 0)
			freeLootLabel();
		if (lootLabel != null)
		{
			// Counts units, not entries, so entries of 2 and 3 show 5.
			int totalItems = 0;
			for (int i = 0; i < CraftedItemsList.size; ++i)
				totalItems += CraftedItemsList.buffer[i].Quantity;

			lootLabel.Initialize(CachedTransform.position, LootLabelHeightOffset);
			lootLabel.Label.text = string.Format(Locale.Instance.Get("Campfire/CraftedItems"), totalItems.ToString());
		}

		// Runs after the labels so PlayerData follows the current visibility.
		checkState();
	}

	void OnTriggerEnter(Collider col)
	{
		// Layer 11 is the player.
		if (!HasPlayerInside && col.gameObject.layer == 11)
		{
			// The flag guard keeps repeated enters from registering the player twice.
			HasPlayerInside = true;
			checkState();
		}
	}

	void OnTriggerExit(Collider col)
	{
		if (HasPlayerInside && col.gameObject.layer == 11)
		{
			HasPlayerInside = false;
			checkState();
		}
	}

	void OnDestroy()
	{
		// Unregisters from PlayerData only while a player still exists; afterwards the campfire
		// leaves the shared set and returns its HUD items.
		if (HasPlayerInside && GameClient.HasPlayer)
		{
			HasPlayerInside = false;
			checkState();
		}

		AllCampfires.Remove(this);
		freeClock();
		freeLootLabel();
	}

	/// <summary>
	/// Passed to the HUD clock, which reads the remaining seconds through it.
	/// </summary>
	private float timeCallback()
	{
		return TTL;
	}

	private void deactivate()
	{
		if (Effect != null)
		{
			Destroy(Effect);
			// Both fields are nulled so a second call does nothing.
			Effect = null;
		}

		if (LightSource != null)
		{
			Destroy(LightSource.gameObject);
			LightSource = null;
		}
	}

	private void giveLootToPlayer()
	{
		for (int i = 0; i < CraftedItemsList.size; ++i)
			GameClient.player.CompleteItemCraft(CraftedItemsList.buffer[i]);
		// Cleared after every entry is completed, so each craft is given out once.
		CraftedItemsList.Clear();
	}

	private void freeClock()
	{
		if (clock != null)
		{
			HUD.Instance.FreeStatic3DClock(clock);
			// Nulled so a later call does nothing and OnUpdate can register a new clock.
			clock = null;
		}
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
