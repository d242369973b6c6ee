/*
 * Runs a campfire whose remaining burn time is kept as an absolute end time, which adds morale and
 * healing to a player inside its trigger, holds crafted items until the player collects them, and
 * shows a 3D clock and loot label. A static set holds every instance for nearest, range and count
 * queries. Initialize takes its stats from a CampfireItem, Feed adds burn time and rebuilds the
 * effect and light after burnout, and Update deactivates it when time runs out. Trigger callbacks
 * set HasPlayerInside, and checkState pushes the near-fireplace and camp state to PlayerData. Save
 * and Load write a versioned binary record; Load adds the instance to the set and sets IsLoaded so
 * Start skips registration.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class Fireplace : Construction, ICampfireConstruction
{
  public GameObject Effect;
  public Light LightSource;

  [System.NonSerialized]
  [HideInInspector]
  public bool HasPlayerInside;

  /// <summary>
  /// Burn time in seconds, compared against Time.time through curLifetime.
  /// </summary>
  [System.NonSerialized]
  [HideInInspector]
  public float MaxLifetime = 120;
  [System.NonSerialized]
  [HideInInspector]
  public float LifeLoss    = 1f;
  [System.NonSerialized]
  [HideInInspector]
  public float LifeRegenMod = 0.4f;
  [System.NonSerialized]
  [HideInInspector]
  public float MoralePerSecond = 2;
  [System.NonSerialized]
  [HideInInspector]
  public float HPPerSecond = 0.5f;

  [System.NonSerialized]
  [HideInInspector]
  public BetterList<CraftedItemData> CraftedItemsList = new BetterList<CraftedItemData>();

  [System.NonSerialized]
  [HideInInspector]
  public bool IsActive = true;

  public float VisibilityDistance = 10.0f;
  public float LabelHeightOffset = 1.5f;
  public float LootLabelHeightOffset = 1.2f;

  /// <summary>
  /// Written first in each save record; Load reads the IsPlacedManually flag only when the stored
  /// version is at least 1.
  /// </summary>
  private const byte version = 1;

  /// <summary>
  /// Every instance added by Start or Load and removed in OnDestroy; the static queries below walk
  /// it.
  /// </summary>
  public static HashSet<Fireplace> AllFireplaces = new HashSet<Fireplace>();

  private bool bCanBeInteractedWith = false;
  /// <summary>
  /// Absolute Time.time at which the fire goes out.
  /// </summary>
  private float endTime;

  private ThreeDimensionalClock clock;
  private ThreeDimensionalLabel lootLabel;
  private float sqrVisibilityDistance;
  private bool IsLoaded = false;

  /// <summary>
  /// Compares horizontal squared distance by copying each fire's height into position, which is a
  /// struct parameter, so the caller's vector is unchanged. Inactive fires are included. With none
  /// eligible it returns null and float.MaxValue, and with a tie the &lt;= keeps the later fire in
  /// iteration order.
  /// </summary>
  public static Fireplace GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestFireplaceSqrDistance)
  {
    Fireplace ret = null;
    nearestFireplaceSqrDistance = float.MaxValue;

    foreach (Fireplace f in AllFireplaces)
    {
      if (bCheckPlayerVisibility && !f.IsVisibleByPlayer)
        continue;

      position.y = f.CachedTransform.position.y;
      float dist = (f.CachedTransform.position - position).sqrMagnitude;;
      if (dist <= nearestFireplaceSqrDistance)
      {
        ret = f;
        nearestFireplaceSqrDistance = dist;
      }
    }

    return ret;
  }

  /// <summary>
  /// Appends every fire not placed manually whose horizontal squared distance from the player lies
  /// inside the inclusive range.
  /// </summary>
  public static void GetFireplaces(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
  {
    Vector3 pos = FPSPlayer.Instance.CachedTransform.position;
    float dist;
    foreach (Fireplace f in AllFireplaces)
    {
      if (f.IsPlacedManually)
        continue;

      pos.y = f.CachedTransform.position.y;
      dist = (pos - f.CachedTransform.position).sqrMagnitude;
      if (dist >= minSquareDistance && dist <= maxSquareDistance)
        objectsList.Add(new ConstructionData(f.CachedTransform, dist, ConstructionData.ConstructionTypes.FIREPLACE, f.IsActive));
    }
  }

  /// <summary>
  /// Counts fires built from itemID, skipping inactive ones unless bConsiderInactive is set.
  /// </summary>
  public static int GetFireplacesCount(int itemID, bool bConsiderInactive)
  {
    int count = 0;
    foreach (Fireplace f in AllFireplaces)
    {
      if (!bConsiderInactive && !f.IsActive)
        continue;
      if (f.ItemID == itemID)
        ++count;
    }

    return count;
  }

  public static bool IsActiveFireplacePresent
  {
    get
    {
      foreach (Fireplace f in AllFireplaces)
      {
        if (f.IsActive)
          return true;
      }

      return false;
    }
  }

  public float TTL { get { return this.curLifetime; } }
  public float Efficiency { get { return this.LifeRegenMod; } }

  /// <summary>
  /// Remaining seconds; goes negative once the end time has passed. Example: endTime 130 at
  /// Time.time 100 gives 30, and setting 0 puts endTime at the current time.
  /// </summary>
  private float curLifetime
  {
    get
    {
      return endTime - Time.time;
    }
    set
    {
      endTime = Time.time + value;
    }
  }

  public override void Initialize(Item item)
  {
    // Get campfire parameters
    CampfireItem campfire = (CampfireItem)item;
    // The craft mastery boost scales the maximum burn time, and the fire starts full.
    this.MaxLifetime = campfire.MaxLifetime * GameClient.player.PlayerData.Boosts.CraftMasteryFactor;
    this.LifeLoss = campfire.LifeLoss;
    this.LifeRegenMod = campfire.LifeRegenMod;
    this.curLifetime = this.MaxLifetime;
    this.HPPerSecond = campfire.HPPerSecond;
    this.MoralePerSecond = campfire.MoralePerSecond;
    this.PrefabName = campfire.PrefabName;
    this.ItemID = campfire.ID;
  }

  private void checkState()
  {
    // Only a change of state writes to PlayerData, so the per-frame call from OnUpdate does
    // nothing in between.
    bool bVisibleAndPlayerInside = this.HasPlayerInside && this.IsVisibleByPlayer;
    if (this.bCanBeInteractedWith != bVisibleAndPlayerInside)
    {
      this.bCanBeInteractedWith = bVisibleAndPlayerInside;
      GameClient.player.PlayerData.IsNearFireplace = bCanBeInteractedWith;
      if (bCanBeInteractedWith)
        GameClient.player.PlayerData.AddCamp(this);
      else
        GameClient.player.PlayerData.RemoveCamp(this);
    }
  }

  /// <summary>
  /// A manually placed fire starts with no burn time and inactive, so Start calls deactivate on it.
  /// </summary>
  protected override void OnPlacedManually()
  {
    curLifetime = 0.0f;
    IsActive = false;
  }

  protected override void Start()
  {
    base.Start();

    // Squared once so OnUpdate can compare it with a squared distance.
    sqrVisibilityDistance = VisibilityDistance * VisibilityDistance;

    if (!IsLoaded)
    {
      GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Fireplace);
      AllFireplaces.Add(this);
    }

    if (!IsActive)
      deactivate();

    IsLoaded = true;
  }

  public void OnTriggerEnter(Collider col)
  {
    if (!HasPlayerInside)
    {
      // Only colliders on layer 11 count as the player here and in the other trigger handlers.
      if (col.gameObject.layer == 11)
      {
        HasPlayerInside = true;
        checkState();

        if (CraftedItemsList.size > 0)
          giveLootToPlayer();
      }
    }
  }

  public void OnTriggerExit(Collider col)
  {
    if (HasPlayerInside)
    {
      if (col.gameObject.layer == 11)
      {
        HasPlayerInside = false;
        checkState();
      }
    }
  }

  private void OnTriggerStay(Collider col)
  {
    if (col.gameObject.layer == 11)
    {
      if (CraftedItemsList.size > 0)
        giveLootToPlayer();
    }
  }

  /// <summary>
  /// Adds amount × LifeRegenMod seconds. Example: amount 60 with LifeRegenMod 0.4 adds 24 s, so a
  /// fire with 10 s left ends up with 34.
  /// </summary>
  public void Feed(float amount)
  {
    if (curLifetime <= 0)
    {
      // A burnt-out fire may have negative remaining time; resetting it to zero keeps that deficit
      // from eating the new fuel.
      curLifetime = 0;
      IsActive = true;
      // Need to restore graphic
      GameObject resource = Resources.Load<GameObject>(PrefabName);
      // A temporary copy of the prefab supplies a fresh effect and light, which deactivate
      // destroyed. They are re-parented under this fire at identity local transform, and then the
      // copy is destroyed.
      GameObject model = (GameObject)Object.Instantiate(resource);
      Fireplace fire = model.GetComponent<Fireplace>();
      LightSource = fire.LightSource;
      Transform LighSourcetTransform = LightSource.transform;
      LighSourcetTransform.parent = CachedTransform;
      LighSourcetTransform.localScale = Vector3.one;
      LighSourcetTransform.localPosition = Vector3.zero;
      LighSourcetTransform.localRotation = Quaternion.identity;
      Effect = fire.Effect;
      Transform effectTransform = Effect.transform;
      effectTransform.parent = CachedTransform;
      effectTransform.localScale = Vector3.one;
      effectTransform.localPosition = Vector3.zero;
      effectTransform.localRotation = Quaternion.identity;
      Object.Destroy(model);
    }
    
    curLifetime += amount * LifeRegenMod;
  }

  public void OnTimeSkipped(float seconds)
  {
    // Clamped at zero so a long skip leaves the fire exactly burnt out. Example: 30 s left and a
    // 100 s skip gives 0.
    float newLifetime = curLifetime - seconds;
    if (newLifetime < 0)
      newLifetime = 0;
    curLifetime = newLifetime;
  }

  protected override void Update()
  {
    base.Update();

    if (IsActive)
    {
      // IsActive is cleared first, so deactivate runs once per burnout.
      if (curLifetime <= 0)
      {
        IsActive = false;
        deactivate();
      }
      else
      if (HasPlayerInside)
      {
        PlayerData data = GameClient.player.PlayerData;

        // Morale is added per second of frame time except on non-primary maps where STORY2 hides
        // morale.
        if (Useful.GetCurrentMapType() == MapTypes.PRIMARY || !GameSettings.S.STORY2IsMoraleHidden)
          data.ChangeMorale(MoralePerSecond * Time.deltaTime);

        // Heals by passing a negative damage of HPPerSecond × deltaTime, and only while more than
        // 0.5 HP is missing.
        if (data.MaxHP - data.HP > 0.5f)
          data.ApplyDamage(null, Mathf.Min(data.MaxHP - data.HP, -HPPerSecond * Time.deltaTime), Debuffs.DamageType.NOTYPE, false, DeathReason.UNKNOWN);
      }
    }
    // Pending loot is handed over even when the fire is out.
    if (HasPlayerInside && CraftedItemsList.size > 0)
      giveLootToPlayer();
  }

  protected override void OnUpdate(float sqrDistanceToPlayer)
  {
    // HUD elements appear only when the fire is visible and within VisibilityDistance.
    bool bCanShow = IsVisibleByPlayer && sqrDistanceToPlayer <= sqrVisibilityDistance;
    if (bCanShow && this.IsActive && clock == null)
    {
      // The clock reads the remaining time each time it updates through timeCallback, and only
      // active fires get one.
      clock = HUD.Instance.Register3DClock(CachedTransform.position, this.LabelHeightOffset, UIColors.Instance.CampFireLabelColor, new HUD.TimeRequestDelegate(this.timeCallback));
    }
    else if (!bCanShow || this.IsActive == false)
    {
      if (clock != null)
        freeClock();
    }
    
    // The loot label is freed only when out of view; once the items are collected it stays with
    // empty text from updateLootLabelText.
    if (bCanShow && lootLabel == null && CraftedItemsList.size > 0)
    {
      lootLabel = HUD.Instance.ShowStatic3DTimeLabel(CachedTransform.position, this.LootLabelHeightOffset, UIColors.Instance.CampFireLabelColor, false);
    }
    else if (!bCanShow && lootLabel != null)
    {
      freeLootLabel();
    }
    
    
    if (bCanShow && clock != null)
      clock.Initialize(CachedTransform.position, this.LabelHeightOffset);

    if (bCanShow && lootLabel != null)
      lootLabel.Initialize(CachedTransform.position, this.LootLabelHeightOffset);

    if (lootLabel != null)
      updateLootLabelText();

    checkState();
  }

  public void OnDestroy()
  {
    // Clears the player's near-fireplace and camp state only if a player still exists to receive
    // it.
    if (HasPlayerInside && GameClient.HasPlayer)
    {
      HasPlayerInside = false;
      checkState();
    }

    AllFireplaces.Remove(this);

    freeClock();
    freeLootLabel();
  }

  public void AddCraftData(CraftedItemData craftData)
  {
    CraftedItemsList.Add(craftData);
    if (HasPlayerInside)
      giveLootToPlayer();
  }

  private float timeCallback()
  {
    return curLifetime;
  }

  /// <summary>
  /// Destroys the light's whole GameObject along with the effect, which Feed later rebuilds from
  /// the prefab.
  /// </summary>
  private void deactivate()
  {
    if (Effect != null)
    {
      Object.Destroy(Effect);
      Effect = null;
    }

    if (LightSource != null)
    {
      Object.Destroy(LightSource.gameObject);
      LightSource = null;
    }
  }

  private void giveLootToPlayer()
  {
    if (CraftedItemsList.size > 0)
    {
      // Completes every pending craft in order and then empties the list, so each item is granted
      // once.
      for (int i = 0; i < CraftedItemsList.size; ++i)
      {
        CraftedItemData crt = CraftedItemsList.buffer[i];
        GameClient.player.CompleteItemCraft(crt);
      }

      CraftedItemsList.Clear();
    }
  }

  private void updateLootLabelText()
  {
    string label = string.Empty;
    if (CraftedItemsList.size > 0)
    {
      int totalItems = 0;
      for (int i = 0; i < CraftedItemsList.size; ++i)
      {
        // The label shows the summed Quantity of all pending crafts; a total of zero leaves the
        // text empty.
        totalItems += CraftedItemsList.buffer[i].Quantity;
      }
      if (totalItems > 0)
        label = string.Format(Locale.Instance.Get("Campfire/CraftedItems"), totalItems.ToString());
    }

    lootLabel.Label.text = label;
  }

  private void freeClock()
  {
    if (null != clock)
    {
      HUD.Instance.FreeStatic3DClock(clock);
      clock = null;
    }
  }

  private void freeLootLabel()
  {
    if (null != lootLabel)
    {
      HUD.Instance.FreeStatic3DLabel(lootLabel);
      lootLabel = null;
    }
  }

  /// <summary>
  /// The field order must match Load exactly. Burn time is written as remaining seconds rather than
  /// endTime because Time.time starts over in a new session.
  /// </summary>
  public static void Save(BinaryWriter writer, GameObject go)
  {
    writer.Write(version);
    Fireplace fire = go.GetComponent<Fireplace>();
    writer.Write(fire.PrefabName);
    writer.Write(fire.MaxLifetime);
    writer.Write(fire.LifeLoss);
    writer.Write(fire.LifeRegenMod);
    writer.Write(fire.MoralePerSecond);
    writer.Write(fire.HPPerSecond);
    writer.Write(fire.curLifetime);
    writer.Write(fire.VisibilityDistance);
    writer.Write(fire.ItemID);
    writer.Write(fire.IsPlacedManually);

    writer.Write(fire.CraftedItemsList.size);
    for (int i = 0; i < fire.CraftedItemsList.size; ++i)
    {
      CraftedItemData crt = fire.CraftedItemsList.buffer[i];
      crt.Save(writer);
    }
  }

  public static GameObject Load(BinaryReader reader)
  {
    byte curVersion = reader.ReadByte();
    string prefabName = reader.ReadString();
    GameObject resource = Resources.Load<GameObject>(prefabName);
    // A fresh prefab instance is created and the stored values overwrite its defaults.
    GameObject model = (GameObject)Object.Instantiate(resource);
    Fireplace fire = model.GetComponent<Fireplace>();
    fire.PrefabName = prefabName;
    fire.MaxLifetime = reader.ReadSingle();
    fire.LifeLoss = reader.ReadSingle();
    fire.LifeRegenMod = reader.ReadSingle();
    fire.MoralePerSecond = reader.ReadSingle();
    fire.HPPerSecond = reader.ReadSingle();
    // Rebuilds endTime relative to the current Time.time from the stored remaining seconds.
    fire.curLifetime = reader.ReadSingle();
    fire.VisibilityDistance = reader.ReadSingle();
    fire.ItemID = reader.ReadInt32();

    if (curVersion >= 1)
      fire.IsPlacedManually = reader.ReadBoolean();

    fire.CraftedItemsList.Clear();
    int itemsCount = reader.ReadInt32();
    for (int i = 0; i < itemsCount; ++i)
    {
      CraftedItemData crt = new CraftedItemData();
      crt.Load(reader);
      fire.CraftedItemsList.Add(crt);
    }
    AllFireplaces.Add(fire);
    // A fire saved with no time left loads inactive, and Start then removes its effect and light.
    fire.IsActive = fire.curLifetime > 0;
    fire.ManualConstructionItemID = -1;
    fire.IsLoaded = true;

    return fire.CachedGameObject;
  }

  /// <summary>
  /// Explicit interface implementation that exposes the cached transform to ICampfireConstruction
  /// callers.
  /// </summary>
  Transform ICampfireConstruction.CachedTransform
  {
    get
    {
      return this.CachedTransform;
    }
  }
}
