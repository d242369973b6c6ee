/*
 * Base for world entities such as trees, rocks, doors and barrels that take weapon hits, show a
 * health bar and drop loot. Awake and OnRestoredFromCache add the instance to the static
 * EntitiesSet and to its per-type set in ActiveEntitiesMap, and OnDestroy and OnMovedToCache
 * remove it, so those sets follow the entities that are live in the scene. MaxHP is rolled from
 * MaxHPrange and HP is refilled by Reset. The HUD progress bar reads HP through
 * ProgressDataCallback while IsProgressBarActive is on and the player is in range.
 * EntityControllerState carries HP and transform through the respawn cache.
 */
using UnityEngine;
using System.Collections.Generic;
using Shared;

public abstract class EntityController : RespawnableObject, IInteractiveEntity, IUITarget {
	public enum EntityTypes {
		TREE = 0,
		BUSH,
		ROCK,
		GRASS,
		MUSHROOM,
		FENCE,
		DOOR,
		PIPE,
		BARREL,
		POWER_SOURCE
	}
	
	#region ModificationGlobals
	public static HashSet<EntityController> EntitiesSet = new HashSet<EntityController>();
	/// <summary>
	/// Filled lazily by OnBeforeStateChange with one empty set per EntityTypes value, so indexing
	/// by any Type is valid after the first call.
	/// </summary>
	public static Dictionary<EntityTypes, HashSet<EntityController>> ActiveEntitiesMap = new Dictionary<EntityTypes, HashSet<EntityController>>();
	/// <summary>
	/// Hit counts per entity type and weapon type, written only by RegisterHit.
	/// </summary>
	public static Dictionary<EntityTypes, Dictionary<WeaponItem.Types, int>> EntityHitsMap = new Dictionary<EntityTypes, Dictionary<WeaponItem.Types, int>>();

	/// <summary>
	/// The inner map is created on the first hit for an entity type, then each weapon count starts
	/// at 1 and increments; two AXE hits on a TREE leave EntityHitsMap[TREE][AXE] at 2.
	/// </summary>
	public static void RegisterHit(EntityTypes entityType, WeaponItem.Types weaponType)
	{
		Dictionary<WeaponItem.Types, int> damageTypesMap = null;

		// If we don't have an entity map yet, create it
		if (!EntityHitsMap.TryGetValue(entityType, out damageTypesMap))
		{
			damageTypesMap = new Dictionary<WeaponItem.Types, int>();
			EntityHitsMap.Add(entityType, damageTypesMap);
		}

		// If we don't have a damage map registered yet, create it
		if (!damageTypesMap.ContainsKey(weaponType))
		{
			damageTypesMap.Add(weaponType, 1);
		}
		// Else, add a hit
		else
		{
			damageTypesMap[weaponType]++;
		}
	}
	#endregion

	/// <summary>
	/// Weapon types that IsOptimalWeaponType compares; FLASHLIGHT has damage and durability
	/// modifiers but is not in this set.
	/// </summary>
	private readonly HashSet<WeaponItem.Types> SupportedWeaponTypes = new HashSet<WeaponItem.Types> 
	{ 
		WeaponItem.Types.AXE, 
		WeaponItem.Types.MELEE, 
		WeaponItem.Types.NONE, 
		WeaponItem.Types.PICKAXE, 
		WeaponItem.Types.STICK };

	#region UI interface
	/// <summary>
	/// Write-only; it sets castShadows on every MeshRenderer found on this object and its children.
	/// </summary>
	public bool AreShadowsEnabled { set { 
			MeshRenderer renderer = GetComponentInChildren<MeshRenderer>();
			MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();

			if (renderer != null)
			{
				renderer.castShadows = value;
			}

			for (int i = 0; i < renderers.Length; ++i)
			{
				renderers[i].castShadows = value;
			}
		} 
	}

	public bool IsVisibleByPlayer { 
		get {
			if (CachedTransform != null)
			{
				Vector3 point = FPSPlayer.Instance.mainCamera.WorldToViewportPoint(CachedTransform.position);
				// Viewport space: z > 0 means in front of the camera, and x and y must lie
				// strictly inside 0..1, so a point exactly on a screen edge counts as not visible.
				return point.z > 0 && point.x > 0 && point.x < 1 && point.y > 0 && point.y < 1;
			}

			return false;
		}
	}

	public bool IsProgressBarActive
	{
		get
		{
			return bProgressBarIsActive;
		}
		set
		{
			// Ignored when AllowProgressBar is off. Turning on sets a hide deadline of now plus
			// the game setting, which Update enforces; turning off stores 0, meaning no pending
			// hide.
			if (AllowProgressBar)
			{
				bProgressBarIsActive = value;
				updateProgress();
				progressBarHidingTime = bProgressBarIsActive ? Time.time + GameSettings.S.InteractiveEntitiesProgressBarHidingTime : 0f;
				HUD.Instance.RegisterTarget(this, progressBarHidingTime, bProgressBarIsActive);
			}
		}
	}

	/// <summary>
	/// Always false for entities.
	/// </summary>
	public bool IsRealTime()
	{
		return false;
	}

	public Transform GetTransform()
	{
		return CachedTransform;
	}
	#endregion

	#region DamageModifiers
	public float AxeWeaponDamageModificator;
	public float FlashlightWeaponDamageModificator;
	public float MeleeWeaponDamageModificator;
	public float PickaxeWeaponDamageModificator;
	public float StickWeaponDamageModificator;
	public float UnarmedWeaponDamageModificator;
	#endregion

	#region DurabilityModifiers
	public float AxeWeaponDurabilityModificator;
	public float FlashlightWeaponDurabilityModificator;
	public float MeleeWeaponDurabilityModificator;
	public float PickaxeWeaponDurabilityModificator;
	public float StickWeaponDurabilityModificator;
	#endregion

	#region Common data
	public EntityTypes Type;
	/// <summary>
	/// Two elements, minimum then maximum; Awake and a null-state restore floor a roll between
	/// them, so a roll of 93.7 gives MaxHP 93.
	/// </summary>
	public float[] MaxHPrange = { 80f, 100f };
	public int DropListID = -1;
	public float TextOffset = 0;
	public AudioClip hitSound;

	[HideInInspector]
	[SerializeField]
	public bool AllowProgressBar = true;
	[HideInInspector]
	[SerializeField]
	public float ProgressVisibilityDistance = 10f;
	[HideInInspector]
	[SerializeField]
	public float ProgressHeightOffset = 1.7f;

	/// <summary>
	/// A percentage: SpawnItems spawns the prefab when a 0..100 roll is at or below this value and
	/// the player's day is at least AfterDeathSpawnMinDay.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public float AfterDeathSpawnProbability = 15f;
	[SerializeField]
	[HideInInspector]
	public string SpawnAfterDeathPrefab  = string.Empty;
	[SerializeField]
	[HideInInspector]
	public int AfterDeathSpawnMinDay = 4;
	[HideInInspector]
	[SerializeField]
	public float AfterDeathSpawnMaxCos = 0.7f;
	[HideInInspector]
	[SerializeField]
	public float AfterDeathSpawnMinDist = 25.0f;
	[SerializeField]
	[HideInInspector]
	public GameObject DistantObject;
	[HideInInspector]
	[SerializeField]
	public GameObject CloseObject;

	/// <summary>
	/// Not serialized; set at runtime from MaxHPrange or from a cached EntityControllerState.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public float MaxHP = 100f;
	[System.NonSerialized]
	[HideInInspector]
	public float HP;
	#endregion

	#region components
	protected AudioSource audioSource;

	protected CapsuleCollider capsuleCollider;

	protected Collider collision;
	
	#endregion
	private ThreeDimensionalProgress progress;

    protected override void Awake()
    {
        base.Awake();

		audioSource = GetComponent<AudioSource>();
		capsuleCollider = GetComponent<CapsuleCollider>();
        collision = collider;

		// setting randomized HP
		MaxHP = Mathf.Floor(Random.Range(MaxHPrange[0], MaxHPrange[1]));
		// Must follow the MaxHP roll so HP starts full at the new maximum.
		Reset();

		// Squared once so updateProgress can compare squared distances without a square root.
		sqrProgressVisibilityDistance = ProgressVisibilityDistance * ProgressVisibilityDistance;

        if( !GlobalPlayerData.S.Settings.ShowDynamicObjectsShadows )
        {
            AreShadowsEnabled = false;
        }

        // Under the old spawn concept SwapLOD never toggles the distant model, so it is hidden
        // here for good.
        if (!MasterSpawner.S.UseNewSpawnConcept && (DistantObject != null))
        {
            DistantObject.SetActive(false);
        }

		EntitiesSet.Add(this);
		// Puts this entity into its per-type set in ActiveEntitiesMap.
		OnBeforeStateChange(true);
    }

	protected virtual void Update()
	{
		if (AllowProgressBar)
		{
			// A deadline of 0 means none is pending.
			if (progressBarHidingTime != 0f && Time.time >= progressBarHidingTime)
			{
				IsProgressBarActive = false;
				progressBarHidingTime = 0f;
			}

			if (bProgressBarIsActive && progress != null)
			{
				bool bGoingToKill = true;

				progress.Visible = !bGoingToKill;
			}

			// Distance and bar creation are rechecked at most every 0.1 seconds rather than every
			// frame.
			if (Time.time >= nextVisibilityCheckTime)
			{
				updateProgress();
				
				nextVisibilityCheckTime = Time.time + 0.1f;
			}
		}
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

		if (AllowProgressBar)
		{
			freeProgress();
		}

		EntitiesSet.Remove(this);
		OnBeforeStateChange(false);
    }

	/// <summary>
	/// Frees the bar, unregisters from both static collections, deactivates the object and returns
	/// a snapshot of HP, MaxHP and transform; DropsCount keeps its default of 0.
	/// </summary>
	public override IRespawnableObjectState OnMovedToCache()
	{
		base.OnMovedToCache();

		if (AllowProgressBar)
		{
			freeProgress();
		}

		EntitiesSet.Remove(this);
		OnBeforeStateChange(false);
		CachedGameObject.SetActive(false);

		return new EntityControllerState
		{
			HP = HP,
			MaxHP = MaxHP,
			Position = CachedTransform.position,
			EulerAngles = CachedTransform.eulerAngles
		};
	}

	public override void OnRestoredFromCache(IRespawnableObjectState state)
	{
		base.OnRestoredFromCache(state);

		// A null state is treated as a fresh spawn: MaxHP is rerolled and HP refilled as in Awake.
		if (state != null)
		{
			EntityControllerState eState = (EntityControllerState)state;
			MaxHP = eState.MaxHP;
			HP = eState.HP;
			CachedTransform.position = eState.Position;
			CachedTransform.eulerAngles = eState.EulerAngles;
		}
		else
		{
			// setting randomized HP
			MaxHP = Mathf.Floor(Random.Range(MaxHPrange[0], MaxHPrange[1]));
			Reset();
		}

		// Bar state is cleared so a restored entity does not resume an old hide timer.
		bProgressBarIsActive = false;
		progressBarHidingTime = 0f;

		EntitiesSet.Add(this);
		OnBeforeStateChange(true);
		CachedGameObject.SetActive(true);
	}

	public virtual void OnTimeSkipped(float seconds)
	{}

	#region update local progress methods
	private float sqrProgressVisibilityDistance = 0f;
	private float nextVisibilityCheckTime = 0f;
	private float progressBarHidingTime = 0f;
	private bool bProgressBarIsActive = false;

	/// <summary>
	/// Creates the HUD bar when it is active and the player is in range, frees it otherwise, then
	/// refreshes any bar that remains.
	/// </summary>
	private void updateProgress()
	{
		// Calculate squared distance between us and player, cache if better than max distance
		bool shouldBeVisible = bProgressBarIsActive;

		if (shouldBeVisible)
		{
			Vector3 toPoint = CachedTransform.position;

			// If we're not that far away from playe on y axis, take it into account
			if (Mathf.Abs(FPSPlayer.Instance.CachedTransform.position.y - toPoint.y) <= FPSPlayer.Instance.Collision.bounds.size.y * 0.5f)
			{
				// When the height gap is within half the player's collider height, y is flattened
				// so only horizontal distance counts; with a 2-unit collider, an entity 0.8 below
				// the player is measured on the ground plane.
				toPoint.y = FPSPlayer.Instance.CachedTransform.position.y;
			}

			float sqrDistance = (toPoint - FPSPlayer.Instance.CachedTransform.position).sqrMagnitude;
			
			// With ProgressVisibilityDistance 10 the limit is 100, so a horizontal distance of 8
			// (squared 64) keeps the bar.
			shouldBeVisible = sqrDistance <= sqrProgressVisibilityDistance; 
		}

		// If we need the bar visible, but we don't have one, create it
		if (shouldBeVisible && progress == null)
		{
			progress = HUD.Instance.Register3DProgress(CachedTransform.position, ProgressHeightOffset, UIColors.Instance.CampFireLabelColor, ProgressDataCallback);
		}
		// Else if we need bar hidden and we have one, hide it - just destroy
		else if (!shouldBeVisible && progress != null)
		{
			freeProgress();
		}

		// If we have a progress and it is visible, update it
		if (progress != null)
		{
			progress.UpdateProgress();
		}
	}

	/// <summary>
	/// Add and remove are guarded by Contains, so repeated calls with the same flag leave the
	/// per-type set unchanged.
	/// </summary>
	public override void OnBeforeStateChange(bool bActive)
	{
		if (ActiveEntitiesMap.Count == 0)
		{
			foreach(EntityTypes fenceType in System.Enum.GetValues(typeof(EntityTypes)))
			{
				ActiveEntitiesMap.Add(fenceType, new HashSet<EntityController>());
			}
		}

		HashSet<EntityController> activeFences = ActiveEntitiesMap[Type];
		bool contains = activeFences.Contains(this);

		if (bActive && !contains)
		{
			activeFences.Add(this);
		}
		else if (!bActive && contains)
		{
			activeFences.Remove(this);
		}
	}

	/// <summary>
	/// Clears bar state and refills HP, keeping the current MaxHP rather than rerolling it.
	/// </summary>
	protected override void OnResetSettings()
	{
		bProgressBarIsActive = false;
		progressBarHidingTime = 0f;
		Reset();
	}
	#endregion

	#region damage methods
	protected virtual void Reset()
	{
		HP = MaxHP;
	}

	protected void OnDamageTaken(float damage)
	{
		// Shows the rounded damage as a floating label 1 + TextOffset above the entity; the last
		// argument is true only for trees.
		HUD.Instance.Show3DLabel(CachedTransform.position, 1f + TextOffset, Mathf.RoundToInt(damage).ToString(), UI.GetDamageTypeColor(Debuffs.DamageType.PHYSICAL), 0f, this.Type == EntityTypes.TREE);
	}

	/// <summary>
	/// Gets the multiplier to be applied to damage when damaging this entity with specific weapon
	/// </summary>
	/// <param name="weaponType"></param>
	/// <returns></returns>
	public float GetDamageMultiplier(WeaponItem.Types weaponType)
	{
		float weaponModifier = 0f;
		
		switch(weaponType)
		{
		case WeaponItem.Types.AXE:
			weaponModifier = AxeWeaponDamageModificator;
			break;
		case WeaponItem.Types.FLASHLIGHT:
			weaponModifier = FlashlightWeaponDamageModificator;
			break;
		case WeaponItem.Types.MELEE:
			weaponModifier = MeleeWeaponDamageModificator;
			break;
		case WeaponItem.Types.NONE:
			weaponModifier = UnarmedWeaponDamageModificator;
			break;
		case WeaponItem.Types.PICKAXE:
			weaponModifier = PickaxeWeaponDamageModificator;
			break;
		case WeaponItem.Types.STICK:
			weaponModifier = StickWeaponDamageModificator;
			break;
		}
		
		return weaponModifier;
	}
	
	/// <summary>
	/// Gets the multiplier to be applied to durability when hitting the entity with the specific weapon
	/// </summary>
	/// <param name="weaponType"></param>
	/// <returns></returns>
	public float GetDurabilityModifier(WeaponItem.Types weaponType)
	{
		float result = 1f;

		switch (weaponType)
		{
			case WeaponItem.Types.AXE:
				result = AxeWeaponDurabilityModificator;
				break;
			case WeaponItem.Types.FLASHLIGHT:
				result = FlashlightWeaponDurabilityModificator;
				break;
			case WeaponItem.Types.MELEE:
				result = MeleeWeaponDurabilityModificator;
				break;
			case WeaponItem.Types.PICKAXE:
				result = PickaxeWeaponDurabilityModificator;
				break;
			case WeaponItem.Types.STICK:
				result = StickWeaponDurabilityModificator;
				break;
		}

		return result;
	}

	/// <summary>
	/// Scratch set shared by all instances and cleared at the start of each call while an inventory
	/// list is returned.
	/// </summary>
	private static HashSet<WeaponItem.Types> weaponTypesSet = new HashSet<WeaponItem.Types>();
	/// <summary>
	/// Returns true, with optimalWeaponType NONE, when no owned supported weapon type beats the
	/// current one. Otherwise it returns false and outputs the best. With the current STICK at 0.5
	/// and owned AXE at 2 and MELEE at 1, the result is false with AXE.
	/// </summary>
	public bool IsOptimalWeaponType(WeaponItem.Types weaponType, out WeaponItem.Types optimalWeaponType)
	{
		optimalWeaponType = WeaponItem.Types.NONE;
		float currentDamageMultiplier = GetDamageMultiplier(weaponType);
		float minimumDamageMultiplier = currentDamageMultiplier;

		List<Item> items = GameClient.player.Inventory.GetItemsByType(Item.Types.WEAPON);

		if (items != null)
		{
			// Clear out the set of weapon types we have
			weaponTypesSet.Clear();

			// Cache all types of weapons we have
			for (int i = 0; i < items.Count; ++i )
			{
				WeaponItem weaponData = (WeaponItem)items[i];

				// If this is a type of weapon the entity supports
				if (SupportedWeaponTypes.Contains(weaponData.WeaponType))
				{
					weaponTypesSet.Add(weaponData.WeaponType);

					// If we already have all of the types supported cached, break out of loop
					if (weaponTypesSet.Count == SupportedWeaponTypes.Count)
					{
						break;
					}
				}
			}
		}
		
		foreach(WeaponItem.Types type in SupportedWeaponTypes)
		{
			float typeMultiplier = GetDamageMultiplier(type);

			// A strict comparison, so a type that only ties the current multiplier is never
			// offered.
			if (typeMultiplier > minimumDamageMultiplier && weaponTypesSet.Contains(type))
			{
				minimumDamageMultiplier = typeMultiplier;
				optimalWeaponType = type;
			}
		}
		
		return optimalWeaponType == WeaponItem.Types.NONE;
	}
	#endregion

	private void freeProgress()
	{
		if (progress != null)
		{
			HUD.Instance.Free3DProgress(progress);
			progress = null;
		}
	}

	/// <summary>
	/// Fixed per-type heights: 1.5 for trees, 1.8 for doors, 0.5 for rocks and 1 for all others.
	/// </summary>
	public virtual float GetHeightOffset()
	{
		if (Type == EntityTypes.TREE)
		{
			return 1.5f;
		}
		else if (Type == EntityTypes.DOOR)
		{
			return 1.8f;
		}
		else if (Type == EntityTypes.ROCK)
		{
			return 0.5f;
		}
		else
		{
			return 1f;
		}
	}

	/// <summary>
	/// With HP 42.3 and MaxHP 93 this gives a factor of about 0.455 and the text "43 / 93".
	/// </summary>
	public HUD.ProgressData ProgressDataCallback()
	{
		return new HUD.ProgressData()
		{
			ProgressFactor = HP / MaxHP,
			ProgressString = Mathf.CeilToInt(HP) + " / " + Mathf.RoundToInt(MaxHP)
		};
	}

	/// <summary>
	/// Casts straight down against the layers in MASK; on a hit the object is placed 0.1 above the
	/// hit point, otherwise at the given position, then reparented.
	/// </summary>
	private void ProcessRaycast(Vector3 position, GameObject go)
	{
		Transform transform = go.transform;
		RaycastHit hit;
		const int MASK = 1024;

		if (Physics.Raycast(position, -Vector3.up, out hit, float.PositiveInfinity, MASK))
		{
			position = hit.point + Vector3.up * 0.1f;
		}

		transform.position = position;
		transform.parent = G.S.GetObjectParent(go);
	}

	// This is used to spawn a box (chest) after crate destruction.
	protected void SpawnItems()
	{
		float probability = Random.Range(0.0f, 100.0f);
		if (this.SpawnAfterDeathPrefab != null && GameClient.player.PlayerData.Day >= this.AfterDeathSpawnMinDay && 
			this.AfterDeathSpawnProbability >= probability)
		{
			UnityEngine.Object loaded = Resources.Load(SpawnAfterDeathPrefab);
			
			if (loaded != null)
			{
				GameObject prefab = (GameObject)GameObject.Instantiate(loaded);            

				// Starting 3 units above the entity lets the downward ray find the ground beneath
				// it.
				this.ProcessRaycast(this.CachedTransform.position + Vector3.up * 3, prefab);

				StreamingObject streamingObject =
					SpawnRandomizerServer.RegisterPrefabObject(prefab, this.SpawnAfterDeathPrefab);
				// The spawned object gets its distance and dot limits before DelayItemSpawn
				// receives it.
				streamingObject.MinDisappearSqrDist = this.AfterDeathSpawnMinDist;
				streamingObject.MaxDotValue = this.AfterDeathSpawnMaxCos;
				SpawnRandomizerServer.DelayItemSpawn(streamingObject);
			}
		}

		// A negative DropListID means no loot chest is generated.
		if( DropListID < 0 )
			return;

		ItemsStorage reward = GameClient.player.GenerateChest( DropListID, null );

		float defaultColliderHeight = 0.5f;
		Vector3 beginPosition = CachedTransform.position;
		if (this.capsuleCollider != null)
		{
			defaultColliderHeight = this.capsuleCollider.height;
			// Moves the start to the bottom of the capsule in world space: the center minus half
			// the height, rotated with the entity.
			beginPosition += CachedTransform.rotation * (this.capsuleCollider.center - Vector3.up * this.capsuleCollider.height / 2.0f);
		}

		Vector3 up = CachedTransform.rotation * Vector3.up;

		float currentY = 0.0f;

		for (int i = 0; i < reward.ItemsCount; ++i)
		{
			Item currentItem = reward[i];

			GameObject prefab = ResourcesLoader.LoadGameObject("Pickups/" + currentItem.PrefabName);

			if (prefab == null)
			{
				Debug.LogError("Could not load prefab " + currentItem.PrefabName + " for tree loot");
				continue;
			}

			// One pickup per unit of Amount, stacked along the entity's up axis in 0.5 steps. The
			// offset wraps to 0 once it passes the collider height, so height 2 gives 0, 0.5, 1,
			// 1.5, 2, 0 and so on.
			for (int j = 0; j < currentItem.Amount; ++j)
			{

				GameObject prefab_clon = (GameObject)GameObject.Instantiate(prefab);

				// Artifacts receive the item ID; other items are cloned with Amount 1 so each
				// pickup carries a single unit.
				if (currentItem.sourceType == LootGroupVariant.SourceTypes.ARTIFACTS)
				{
					ArtifactPickup artifact = prefab_clon.GetComponent<ArtifactPickup>();
					artifact.ArtId = currentItem.ID;
				}
				else
				{
					Item newItem = currentItem.Clone() as Item;
					newItem.Amount = 1;
					prefab_clon.GetComponent<PickupObject>().SetItemData( newItem );
				}

				ProcessRaycast(beginPosition + up * currentY, prefab_clon);

				currentY += 0.5f;
				
				if( currentY > defaultColliderHeight )
				{
					currentY = 0.0f;
				}
			}
		}
	}

	public override bool SwapLOD(bool active)
	{
		//do not allow entity to be swaped from "close" to "far" if it is being used in new concept (render on distance greater than 150)
		if (DistantObject == null || CloseObject == null || !MasterSpawner.S.UseNewSpawnConcept)
		{
			return false;
		}

		DistantObject.SetActive(!active);
		CloseObject.SetActive(active);
		return true;
	}
}

/// <summary>
/// Binary layout: version byte, position, Euler angles, MaxHP, HP and DropsCount; Load reads in the
/// same order, so Save and Load must change together.
/// </summary>
public struct EntityControllerState : ISerializable, IRespawnableObjectState
{
	private const byte version = 0;

	public Vector3 Position;
	public Vector3 EulerAngles;
	public float MaxHP, HP;
	public int DropsCount;

	public void Save(System.IO.BinaryWriter writer)
	{
		writer.Write(version);

		UsefulServer.SerializeVector3(writer, Position);
		UsefulServer.SerializeVector3(writer, EulerAngles);

		writer.Write(MaxHP);
		writer.Write(HP);
		writer.Write(DropsCount);
	}

	public void Load (System.IO.BinaryReader reader)
	{
		// The version byte is read so that the fields after it line up.
		byte readVersion = reader.ReadByte();

		Position = UsefulServer.DeSerializeVector3(reader);
		EulerAngles = UsefulServer.DeSerializeVector3(reader);

		MaxHP = reader.ReadSingle();
		HP = reader.ReadSingle();
		DropsCount = reader.ReadInt32();
	}
	
}
