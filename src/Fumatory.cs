/*
 * Runs a crafting station with no fuel or timer that holds crafted items until the player collects
 * them and shows a loot label when they wait. A static set tracks every instance for nearest,
 * range and count queries. Trigger callbacks on layer 11 set HasPlayerInside while active, and
 * checkState writes the near-fumatory flag to PlayerData only when it changes. Save and Load store
 * just the prefab, item id, manual-placement flag and pending crafts, and Load adds the instance
 * to the set and always marks it active.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class Fumatory : Construction
{
  public GameObject Effect;
  public Light LightSource;

  [System.NonSerialized]
  [HideInInspector]
  public bool HasPlayerInside;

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
  /// Load reads the IsPlacedManually flag only from records of version 1 or later.
  /// </summary>
  private const byte version = 1;

  /// <summary>
  /// Every instance added by Start or Load and removed in OnDestroy.
  /// </summary>
  public static HashSet<Fumatory> AllFumatories = new HashSet<Fumatory>();

  private ThreeDimensionalClock clock;
  private ThreeDimensionalLabel lootLabel;
  private float sqrVisibilityDistance;
  private bool IsLoaded = false;
  private bool bCanBeInteractedWith = false;


  /// <summary>
  /// Unlike the fireplace query this skips inactive instances. Distance is horizontal because
  /// position takes each candidate's height, and ties go to the later instance.
  /// </summary>
  public static Fumatory GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestFumatorySqrDistance)
  {
    Fumatory ret = null;
    nearestFumatorySqrDistance = float.MaxValue;

    foreach (Fumatory f in AllFumatories)
    {
      if (!f.IsActive || (bCheckPlayerVisibility && !f.IsVisibleByPlayer))
        continue;

      position.y = f.CachedTransform.position.y;
      float dist = (f.CachedTransform.position - position).sqrMagnitude;;
      if (dist <= nearestFumatorySqrDistance)
      {
        ret = f;
        nearestFumatorySqrDistance = dist;
      }
    }

    return ret;
  }

  /// <summary>
  /// The height is not flattened here, so vertical offset counts toward the squared distance.
  /// </summary>
  public static void GetFumatories(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
  {
    Vector3 pos = FPSPlayer.Instance.CachedTransform.position;
    float dist;
    foreach (Fumatory f in AllFumatories)
    {
      if (f.IsPlacedManually)
        continue;

      dist = (pos - f.CachedTransform.position).sqrMagnitude;
      if (dist >= minSquareDistance && dist <= maxSquareDistance)
        objectsList.Add(new ConstructionData(f.CachedTransform, dist, ConstructionData.ConstructionTypes.FUMATORY, f.IsActive));
    }
  }

  /// <summary>
  /// Counts instances built from itemID, skipping inactive ones unless bConsiderInactive is set.
  /// </summary>
  public static int GetFumatoriesCount(int itemID, bool bConsiderInactive)
  {
    int count = 0;
    foreach (Fumatory f in AllFumatories)
    {
      if (!bConsiderInactive && !f.IsActive)
        continue;
      if (f.ItemID == itemID)
        ++count;
    }

    return count;
  }

  public static bool IsActiveFumatoryPresent
  {
    get
    {
      foreach (Fumatory f in AllFumatories)
      {
        if (f.IsActive)
            return true;
      }

      return false;
    }
  }

  /// <summary>
  /// Only the prefab name and item id come from the item; there are no stats to copy.
  /// </summary>
  public override void Initialize(Item item)
  {
    this.PrefabName = item.PrefabName;
    this.ItemID = item.ID;
  }

  private void checkState()
  {
    // Only a change writes IsNearFumatory, so the per-frame call from OnUpdate does nothing in
    // between.
    bool bVisibleAndPlayerInside = this.HasPlayerInside && this.IsVisibleByPlayer;

    if (this.bCanBeInteractedWith != bVisibleAndPlayerInside)
    {
      this.bCanBeInteractedWith = bVisibleAndPlayerInside;
      GameClient.player.PlayerData.IsNearFumatory = bCanBeInteractedWith;
    }
  }
  
  protected override void Start()
  {
    base.Start();
    
    if (!IsLoaded)
    {
      GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Fumatory);
      AllFumatories.Add(this);
    }

    if (!IsActive)
      deactivate();
    
    IsLoaded = true;
  }

  public void OnTriggerEnter(Collider col)
  {
    // First entry into an active fumatory marks the player inside without handing over loot;
    // OnTriggerStay does that on a later physics step. An inactive one, or a repeat entry, hands
    // over loot at once.
    if (col.gameObject.layer == 11)
    {
      if (IsActive && !HasPlayerInside)
      {
        HasPlayerInside = true;
        checkState();
      }
      else if (CraftedItemsList.size > 0)
      {
        giveLootToPlayer();  
      }
    }
  }

  public void OnTriggerExit(Collider col)
  {
    // Exit is ignored while inactive, matching the enter path that only sets presence when active.
    if (IsActive && HasPlayerInside)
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
      // Hands over pending crafts on every physics step the player stays inside, whether or not
      // the fumatory is active.
      if (CraftedItemsList.size > 0)
        giveLootToPlayer();
    }
  }

  protected override void Update()
  {
    base.Update();
  }

  protected override void OnUpdate(float sqrDistanceToPlayer)
  {
    // The loot label appears only when the fumatory is visible and within VisibilityDistance, and
    // it is freed only when out of view.
    bool bCanShow = IsVisibleByPlayer && sqrDistanceToPlayer <= sqrVisibilityDistance;
    
    if (bCanShow && lootLabel == null && CraftedItemsList.size > 0)
    {
      lootLabel = HUD.Instance.ShowStatic3DTimeLabel(CachedTransform.position, this.LootLabelHeightOffset, UIColors.Instance.CampFireLabelColor, false);
    }
    else if (!bCanShow && lootLabel != null)
    {
      freeLootLabel();
    }
    
    if (bCanShow && lootLabel != null)
      lootLabel.Initialize(CachedTransform.position, this.LootLabelHeightOffset);

    if (lootLabel != null)
      updateLootLabelText();

    checkState();
  }

  public void OnDestroy()
  {
    // Clears the near-fumatory flag only if it could have been set and a player still exists.
    if (IsActive && HasPlayerInside && GameClient.HasPlayer)
    {
      HasPlayerInside = false;
      checkState();
    }

    AllFumatories.Remove(this);

    freeClock();
    freeLootLabel();
  }

  public void AddCraftData(CraftedItemData craftData)
  {
    CraftedItemsList.Add(craftData);
    if (HasPlayerInside)
      giveLootToPlayer();
  }

  private void deactivate()
  {
    if (Effect != null)
    {
      Object.Destroy(Effect);
      Effect = null;
    }

    if (LightSource != null)
    {
      // Only the Light component is destroyed here, not its GameObject.
      Object.Destroy(LightSource);
      LightSource = null;
    }
  }

  private void giveLootToPlayer()
  {
    if (CraftedItemsList.size > 0)
    {
      // Completes each pending craft and then empties the list so nothing is granted twice.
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
        // Sums Quantity over pending crafts; a total of zero leaves the label empty.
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
  /// The field order must match Load: version, prefab name, item id, manual flag, count, then each
  /// craft record.
  /// </summary>
  public static void Save(BinaryWriter writer, GameObject go)
  {
    writer.Write(version);
    Fumatory fum = go.GetComponent<Fumatory>();
    writer.Write(fum.PrefabName);
    writer.Write(fum.ItemID);
    writer.Write(fum.IsPlacedManually);
    writer.Write(fum.CraftedItemsList.size);
    for (int i = 0; i < fum.CraftedItemsList.size; ++i)
    {
      CraftedItemData crt = fum.CraftedItemsList.buffer[i];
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
    Fumatory fum = model.GetComponent<Fumatory>();
    fum.PrefabName = prefabName;
    fum.ItemID = reader.ReadInt32();
    if (curVersion >= 1)
      fum.IsPlacedManually = reader.ReadBoolean();
    fum.CraftedItemsList.Clear();
    int itemsCount = reader.ReadInt32();
    for (int i = 0; i < itemsCount; ++i)
    {
      CraftedItemData crt = new CraftedItemData();
      crt.Load(reader);
      fum.CraftedItemsList.Add(crt);
    }
    AllFumatories.Add(fum);
    // No activity state is saved, so every loaded fumatory starts active.
    fum.IsActive = true;
    fum.ManualConstructionItemID = -1;
    fum.IsLoaded = true;
    return fum.CachedGameObject;
  }
}
