/*
 * Keeps a burning stove whose remaining burn time is stored as an absolute end time, so it counts
 * down against Time.time with no per-frame subtraction. The static AllStoves set backs the
 * nearest, range, count and any-active queries that other systems call. Initialize or Load sets
 * the fuel, Feed adds time and rebuilds the fire visuals after a burnout, and Update turns the
 * stove off once time runs out. OnUpdate and the trigger callbacks drive the HUD clock, the
 * warehouse button and the player's camp registration through checkState. Save and Load must read
 * and write the fields in the same order, after a version byte.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class Stove : Construction, ICampfireConstruction
{
	/// <summary>
	/// Fire visual that deactivate destroys and Feed replaces with one taken from a temporary
	/// prefab instance.
	/// </summary>
	public GameObject Effect;
	public Light LightSource;
	
	[System.NonSerialized]
	[HideInInspector]
	public ItemsStorage StoveWarehouse;
	
	[System.NonSerialized]
	[HideInInspector]
	public float MaxLifetime = 120f;
	
	[System.NonSerialized]
	[HideInInspector]
	public float LifeRegenMod = 0.4f;
	
	public float TTL {
		get { return curLifetime; }
	}
	
	public float Efficiency {
		get { return LifeRegenMod; }
	}
	
	/// <summary>
	/// Reading gives the seconds left, which go negative after burnout. Writing re-anchors endTime:
	/// setting 30 at Time.time 100 makes endTime 130, so a read at 110 returns 20.
	/// </summary>
	private float curLifetime {
		get { return endTime - Time.time; }
		set { endTime = Time.time + value; }
	}
	
	[System.NonSerialized]
	[HideInInspector]
	public int ItemsStorageLimit = 3;
	
	[System.NonSerialized]
	[HideInInspector]
	public bool HasPlayerInside;
	
	private bool bCanBeInteractedWith;
	private float endTime;
	private ThreeDimensionalClock clock;
	private ThreeDimensionalButton button;
	
	/// <summary>
	/// Start adds stoves that were not loaded, Load adds loaded ones, and OnDestroy removes them.
	/// Being a HashSet, a repeated Add has no effect.
	/// </summary>
	public static HashSet<Stove> AllStoves = new HashSet<Stove>();
	/// <summary>
	/// Save writes this first, and Load reads IsPlacedManually only when the stored byte is at
	/// least 1.
	/// </summary>
	private static byte version = 1;
	
	public float VisibilityDistance = 10f;
	public float LabelHeightOffset = 1.5f;
	public float ButtonHeightOffset = 1.2f;
	
	/// <summary>
	/// Computed in Start from VisibilityDistance, so a value that Load sets before the first frame
	/// is used. OnUpdate compares squared distances against it.
	/// </summary>
	private float sqrVisibilityDistance;
	/// <summary>
	/// Click request that is put off while the window cannot open. Update retries it each frame,
	/// and it is cleared when the button is freed.
	/// </summary>
	private bool bOpenWarehouseWindow;
	
	[System.NonSerialized]
	[HideInInspector]
	public bool IsActive = true;
	
	/// <summary>
	/// Distance is horizontal because position.y is copied from each stove, and position is a value
	/// copy, so the caller's vector is unchanged. With &lt;=, a tie goes to the stove visited
	/// later. An empty set returns null with float.MaxValue.
	/// </summary>
	public static Stove GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestStoveSqrDistance)
	{
		Stove nearestStove = null;
		nearestStoveSqrDistance = float.MaxValue;
		
		foreach (Stove s in AllStoves)
		{
			if (bCheckPlayerVisibility && !s.IsVisibleByPlayer)
			{
				continue;
			}
			
			position.y = s.CachedTransform.position.y;
			
			float sqrDist = (s.CachedTransform.position - position).sqrMagnitude;
			if (sqrDist <= nearestStoveSqrDistance)
			{
				nearestStove = s;
				nearestStoveSqrDistance = sqrDist;
			}
		}
		
		return nearestStove;
	}
	
	/// <summary>
	/// Uses the same horizontal distance with an inclusive range. It appends to objectsList without
	/// clearing it.
	/// </summary>
	public static void GetStoves(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 playerPos = FPSPlayer.Instance.CachedTransform.position;
		
		foreach (Stove s in AllStoves)
		{
			if (s.IsPlacedManually) // не добавляем выставленные игроком очаги
			{
				continue;
			}
			
			playerPos.y = s.CachedTransform.position.y;
			
			float sqrDist = (playerPos - s.CachedTransform.position).sqrMagnitude;
			if (sqrDist >= minSquareDistance && sqrDist <= maxSquareDistance)
			{
				objectsList.Add(new ConstructionData(s.CachedTransform, sqrDist, ConstructionData.ConstructionTypes.STOVE, s.IsActive));
			}
		}
	}
	
	/// <summary>
	/// With bConsiderInactive false, burnt-out stoves are left out of the count.
	/// </summary>
	public static int GetStovesCount(int itemID, bool bConsiderInactive)
	{
		int count = 0;
		
		foreach (Stove s in AllStoves)
		{
			if (!bConsiderInactive && !s.IsActive)
			{
				continue;
			}
			
			if (s.ItemID == itemID)
			{
				++count;
			}
		}
		
		return count;
	}
	
	public static bool IsActiveStovePresent
	{
		get
		{
			foreach (Stove s in AllStoves)
			{
				if (s.IsActive)
				{
					return true;
				}
			}
			
			return false;
		}
	}
	
	/// <summary>
	/// The cast throws if item is not a CampfireItem. Lifetime is the item value times the boost,
	/// so 100 with a factor of 1.2 gives 120 seconds.
	/// </summary>
	public override void Initialize(Item item)
	{
		CampfireItem campfireItem = (CampfireItem)item;
		MaxLifetime = campfireItem.MaxLifetime * GameClient.player.PlayerData.Boosts.CraftMasteryFactor;
		LifeRegenMod = campfireItem.LifeRegenMod;
		curLifetime = MaxLifetime;
		
		PrefabName = campfireItem.PrefabName;
		ItemID = campfireItem.ID;
		
		StoveWarehouse = new ItemsStorage();
		StoveWarehouse.WeightLimit = -1;
		StoveWarehouse.bStoveWarehouse = true;
	}
	
	/// <summary>
	/// Acts only when the combined state changes, so AddCamp and RemoveCamp run once per
	/// transition. It needs both trigger presence and visibility, and OnUpdate calls it each time,
	/// so visibility changes while inside also count.
	/// </summary>
	private void checkState()
	{
		bool bInteractable = HasPlayerInside && IsVisibleByPlayer;
		if (bCanBeInteractedWith != bInteractable)
		{
			bCanBeInteractedWith = bInteractable;
			
			GameClient.player.PlayerData.IsNearStove = bCanBeInteractedWith;
			if (bCanBeInteractedWith)
			{
				GameClient.player.PlayerData.AddCamp(this);
			}
			else
			{
				GameClient.player.PlayerData.RemoveCamp(this);
			}
		}
	}

	/// <summary>
	/// The stove starts unlit with no fuel. Start then calls deactivate to strip the visuals until
	/// the stove is fed.
	/// </summary>
	protected override void OnPlacedManually()
	{
		curLifetime = 0f;
		IsActive = false;
	}

	protected override void Start()
	{
		base.Start();
		sqrVisibilityDistance = VisibilityDistance * VisibilityDistance;
		// IsLoaded is already true for stoves made by Load, which added them to AllStoves, so they
		// skip both registration and the Add.
		if (!IsLoaded)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Stove);
			AllStoves.Add(this);
		}
		
		if (!IsActive)
		{
			deactivate();
		}
		
		IsLoaded = true;
	}
	
	bool IsLoaded;
	
	public void OnTriggerEnter(Collider col)
	{
		// The HasPlayerInside guard keeps extra layer-11 colliders from re-running checkState.
		if (!HasPlayerInside && col.gameObject.layer == 11)
		{
			HasPlayerInside = true;
			checkState();
		}
	}

	public void OnTriggerExit(Collider col)
	{
		if (HasPlayerInside && col.gameObject.layer == 11)
		{
			HasPlayerInside = false;
			checkState();
		}
	}
	
	public void Feed(float amount)
	{
		// After a burnout the time is first clamped to 0, so the deficit does not eat the new
		// fuel. The prefab is then instantiated only to take its light and effect, which are
		// reparented at the local origin before the temporary object is destroyed. Example: -5
		// becomes 0, and Feed(50) at 0.4 leaves 20 seconds.
		if (curLifetime <= 0f)
		{
			curLifetime = 0f;
			IsActive = true;
			
			GameObject go = (GameObject)Instantiate(Resources.Load<GameObject>(PrefabName));
			Stove newStove = go.GetComponent<Stove>();
			LightSource = newStove.LightSource;
			Transform t = LightSource.transform;
			t.parent = CachedTransform;
			t.localScale = Vector3.one;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			
			Effect = newStove.Effect;
			t = Effect.transform;
			t.parent = CachedTransform;
			t.localScale = Vector3.one;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			
			Destroy(go);
		}
			
		curLifetime += (amount * LifeRegenMod);
	}
	
	/// <summary>
	/// Clamps at zero rather than carrying negative time. Thirty seconds left with a skip of 100
	/// gives 0, and Update then deactivates the stove.
	/// </summary>
	public void OnTimeSkipped(float seconds)
	{
		float time = curLifetime;
		time -= seconds;
		
		if (time < 0f)
		{
			time = 0f;
		}
		
		curLifetime = time;
	}
	
	protected override void Update()
	{
		base.Update();
		// IsActive is cleared here so deactivate runs only once per burnout.
		if (IsActive && curLifetime <= 0f)
		{
			IsActive = false;
			deactivate();
		}
		
		if (bOpenWarehouseWindow && canWarehouseWindowBeOpened())
		{
			bOpenWarehouseWindow = false;
			openWarehouseWindow();
		}
	}
	
	/// <summary>
	/// The label is allowed only when the stove is visible and within range: VisibilityDistance 10
	/// gives 100, so a squared distance of 81 qualifies. The clock exists only for an active stove
	/// and the button only while the warehouse holds items. Both are repositioned on every call.
	/// </summary>
	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		bool bCanShowLabel = IsVisibleByPlayer && sqrDistanceToPlayer <= sqrVisibilityDistance;
		
		if (bCanShowLabel && IsActive && clock == null)
		{
			clock = HUD.Instance.Register3DClock(CachedTransform.position, LabelHeightOffset, UIColors.Instance.CampFireLabelColor, timeCallback);
		}
		else if (!bCanShowLabel || !IsActive)
		{
			if (clock != null)
			{
				freeClock();
			}
		}
		
		if (bCanShowLabel && StoveWarehouse.ItemsCount > 0 && button == null)
		{
			button = HUD.Instance.Register3DButton(HUD.ThreeDimensionalButtonTypes.DEFAULT, CachedTransform.position, ButtonHeightOffset);
			button.Button.Text = Locale.Instance.Get("UI/Warehouse/Interact");
			button.Button.onClickAction = on3DButtonClick;
		}
		else if (!bCanShowLabel || StoveWarehouse.ItemsCount == 0)
		{
			if (button != null)
			{
				freeButton();
				bOpenWarehouseWindow = false;
			}
		}
		
		if (bCanShowLabel && clock != null)
		{
			clock.Initialize(CachedTransform.position, LabelHeightOffset);
		}
		
		if (bCanShowLabel && button != null)
		{
			button.Initialize(CachedTransform.position, ButtonHeightOffset);
		}
		checkState();
	}

	public void OnDestroy()
	{
		// Releases the player's camp registration if the player is still inside, but only while a
		// player exists.
		if (HasPlayerInside && GameClient.HasPlayer)
		{
			HasPlayerInside = false;
			checkState();
		}
		
		AllStoves.Remove(this);
		freeClock();
		freeButton();
	}
	
	/// <summary>
	/// Resets the inherited nextVisibilityCheckTime to now and calls Update directly, so the
	/// per-frame logic reacts in the same frame the items arrive.
	/// </summary>
	public void AddCraftData(CraftedItemData craftData)
	{
		GameClient.player.CompleteItemCraft(craftData, StoveWarehouse);
		nextVisibilityCheckTime = Time.time;
		Update();
	}
	
	/// <summary>
	/// Supplies the remaining seconds to the HUD clock.
	/// </summary>
	private float timeCallback()
	{
		return curLifetime;
	}
	
	private void deactivate()
	{
		if (Effect != null)
		{
			Destroy(Effect);
			Effect = null;
		}
		
		if (LightSource != null)
		{
			Destroy(LightSource.gameObject);
			LightSource = null;
		}
	}
	
	private void on3DButtonClick(UICustomButton button)
	{
		if (canWarehouseWindowBeOpened())
		{
			openWarehouseWindow();
		}
		else
		{
			bOpenWarehouseWindow = true;
		}
	}
	
	/// <summary>
	/// Returns false while the player or HUD is not ready, windows are animating or stacked, a QTE,
	/// craft or placement controller exists, or the inventory is already open.
	/// </summary>
	private bool canWarehouseWindowBeOpened()
	{
		if (FPSPlayer.Instance == null || !FPSPlayer.Instance.IsInitialized || HUD.Instance == null || HUD.Instance.InventoryButton.onCheckAction == null || UIWindowsManager.IsAnimating || QTEController.Instance != null || CraftController.Instance != null || PlaceholderPlacementController.Instance != null || !UIWindowsManager.IsStackEmpty)
		{
			return false;
		}
		
		InventoryWindow inventoryWindow = UIWindowsManager.GetOpenedWindow<InventoryWindow>();
		return inventoryWindow == null && !UIWindowsManager.IsAnimating;
	}

	private void openWarehouseWindow()
	{
		// The warehouse is set before the inventory button is checked, so the window opens on this
		// stove's storage.
		InventoryWindow.CurrentWarehouse = StoveWarehouse;
		HUD.Instance.InventoryButton.IsChecked = true;
	}
	
	private void freeClock()
	{
		if (clock != null)
		{
			HUD.Instance.FreeStatic3DClock(clock);
			clock = null;
		}
	}
	
	private void freeButton()
	{
		if (button != null)
		{
			HUD.Instance.Free3DButton(button);
			button = null;
		}
	}
	
	/// <summary>
	/// The field order here must match Load exactly.
	/// </summary>
	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);
		
		Stove stove = go.GetComponent<Stove>();
		writer.Write(stove.PrefabName);
		
		writer.Write(stove.MaxLifetime);
		writer.Write(stove.LifeRegenMod);
		writer.Write(stove.curLifetime);
		writer.Write(stove.VisibilityDistance);
		
		writer.Write(stove.ItemID);
		writer.Write(stove.IsPlacedManually);
		
		stove.StoveWarehouse.Save(writer);
	}
	
	public static GameObject Load(BinaryReader reader)
	{
		byte version = reader.ReadByte();
		
		string prefabName = reader.ReadString();
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		GameObject go = (GameObject)Instantiate(prefab);
		Stove stove = go.GetComponent<Stove>();
		stove.PrefabName = prefabName;
		
		stove.MaxLifetime = reader.ReadSingle();
		stove.LifeRegenMod = reader.ReadSingle();
		// The remaining time is re-anchored to Time.time at load, and IsActive below is derived
		// from it.
		stove.curLifetime = reader.ReadSingle();
		stove.VisibilityDistance = reader.ReadSingle();
		
		stove.ItemID = reader.ReadInt32();
		if (version >= 1)
		{
			stove.IsPlacedManually = reader.ReadBoolean();
		}
		
		stove.StoveWarehouse = new ItemsStorage();
		stove.StoveWarehouse.Load(reader);
		
		AllStoves.Add(stove);
		
		stove.IsActive = stove.curLifetime > 0f;
		stove.ManualConstructionItemID = -1;
		
		// Start sees this flag and skips registering the stove a second time.
		stove.IsLoaded = true;
		
		return stove.CachedGameObject;
	}
	
	/// <summary>
	/// Explicit interface implementation that exposes the inherited CachedTransform.
	/// </summary>
	Transform ICampfireConstruction.CachedTransform
	{
		get { return CachedTransform; }
	}
}
