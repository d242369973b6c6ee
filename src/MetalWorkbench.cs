/*
 * Keeps a static registry of metal workbench constructions for distance queries and counts, and
 * tells the player data whether the player can use one. A workbench is usable while an object on
 * layer 11 is inside its trigger and the workbench is visible to the player. checkState recomputes
 * this on trigger enter and exit, on every OnUpdate and on destroy, and writes the shared flag
 * only when the result changes. Save writes the prefab name and item data, and Load instantiates
 * the prefab from Resources and restores them.
 */
using System.Collections.Generic;
using UnityEngine;

public class MetalWorkbench : Construction
{
    /// <summary>
    /// True for instances built by Load or already registered; Start registers with the player only
    /// when it is false.
    /// </summary>
    private bool bLoaded;

    public static HashSet<MetalWorkbench> AllMetalWorkbenches = new HashSet<MetalWorkbench>();

    private static byte version = 1;

    /// <summary>
    /// Distances ignore height: each candidate is compared with the position moved to the
    /// candidate's own y. Workbenches not visible to the player are skipped. If none are left, the
    /// method returns null and leaves the distance at float.MaxValue.
    /// </summary>
    public static MetalWorkbench GetNearest(Vector3 position, out float nearestMetalWorkbenchSqrDistance)
    {
        MetalWorkbench nearestMetalWorkbench = null;
        nearestMetalWorkbenchSqrDistance = float.MaxValue;

        foreach (MetalWorkbench metalWorkbench in AllMetalWorkbenches)
        {
            if (!metalWorkbench.IsVisibleByPlayer)
                continue;

            position.y = metalWorkbench.CachedTransform.position.y;
            float sqrDistance = (metalWorkbench.CachedTransform.position - position).sqrMagnitude;

            // Because the test is <=, a later workbench at an equal distance replaces an earlier
            // one.
            if (sqrDistance <= nearestMetalWorkbenchSqrDistance)
            {
                nearestMetalWorkbench = metalWorkbench;
                nearestMetalWorkbenchSqrDistance = sqrDistance;
            }
        }

        return nearestMetalWorkbench;
    }

    /// <summary>
    /// Both bounds are inclusive squared horizontal distances from the player; for example, 4 and
    /// 100 accept workbenches between 2 and 10 units away. Visibility is not checked here, and
    /// matches are appended without clearing objectsList.
    /// </summary>
    public static void GetMetalWorkbenches(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
    {
        Vector3 position = FPSPlayer.Instance.CachedTransform.position;

        foreach (MetalWorkbench metalWorkbench in AllMetalWorkbenches)
        {
            position.y = metalWorkbench.CachedTransform.position.y;
            float sqrDistance = (position - metalWorkbench.CachedTransform.position).sqrMagnitude;

            if (sqrDistance < minSquareDistance || sqrDistance > maxSquareDistance)
                continue;

            objectsList.Add(new ConstructionData(metalWorkbench.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.METAL_WORKBENCH, true));
        }
    }

    public static int GetMetalWorkbenchesCount(int itemID)
    {
        int count = 0;

        foreach (MetalWorkbench metalWorkbench in AllMetalWorkbenches)
        {
            if (metalWorkbench.ItemID != itemID)
                continue;

            ++count;
        }

        return count;
    }

    public override void Initialize(Item item)
    {
        this.PrefabName = item.PrefabName;
        this.ItemID = item.ID;
    }

    private bool bHasPlayerInside;
    /// <summary>
    /// The last published state, which checkState compares against so the player-data flag is
    /// written only on a change.
    /// </summary>
    private bool bCanBeInteractedWith;
    private void checkState()
    {
        bool bInteractPossible = this.bHasPlayerInside && this.IsVisibleByPlayer;

        if (this.bCanBeInteractedWith != bInteractPossible)
        {
            this.bCanBeInteractedWith = bInteractPossible;

            GameClient.player.PlayerData.IsNearMetalWorkbench = this.bCanBeInteractedWith;
        }
    }

    protected override void Start()
    {
        base.Start();

        if (!this.bLoaded)
        {
            // Only workbenches not built by Load reach this; loaded ones have bLoaded set in Load
            // and are not registered here.
            GameClient.player.RegisterSpecialObject(this.CachedGameObject, SpecialObjectType.MetalWorkbench);
            this.bLoaded = true;
        }

        AllMetalWorkbenches.Add(this);
    }

    protected override void OnUpdate(float sqrDistanceToPlayer)
    {
        checkState();
    }

    public void OnTriggerEnter(Collider col)
    {
        if (!this.bHasPlayerInside && col.gameObject.layer == 11)
        {
            this.bHasPlayerInside = true;
            checkState();
        }
    }

    public void OnTriggerExit(Collider col)
    {
        if (this.bHasPlayerInside && col.gameObject.layer == 11)
        {
            this.bHasPlayerInside = false;
            checkState();
        }
    }

    public void OnDestroy()
    {
        // On destroy, the flag is reset only if the player was inside and a player still exists.
        if (this.bHasPlayerInside && GameClient.HasPlayer)
        {
            this.bHasPlayerInside = false;
            checkState();
        }

        AllMetalWorkbenches.Remove(this);
    }

    public static void Save(System.IO.BinaryWriter writer, GameObject go)
    {
        writer.Write(version);

        MetalWorkbench metalWorkbench = go.GetComponent<MetalWorkbench>();

        // BinaryWriter.Write(string) writes a length prefix, and Load reads the name back with
        // ReadString.
        writer.Write(metalWorkbench.PrefabName);

        writer.Write(metalWorkbench.ItemID);
        writer.Write(metalWorkbench.IsPlacedManually);
    }

    public static GameObject Load(System.IO.BinaryReader reader)
    {
        byte version = reader.ReadByte();

        string prefabName = reader.ReadString();
        // The saved name is used as a Resources path, and the prefab is expected to carry a
        // MetalWorkbench component.
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        GameObject go = (GameObject)GameObject.Instantiate(prefab);
        MetalWorkbench metalWorkbench = go.GetComponent<MetalWorkbench>();
        metalWorkbench.PrefabName = prefabName;

        metalWorkbench.ItemID = reader.ReadInt32();
        // IsPlacedManually exists from version 1; older data keeps the component's default.
        if (version >= 1)
        {
            metalWorkbench.IsPlacedManually = reader.ReadBoolean();
        }
        // Loaded workbenches get no manual construction item ID.
        metalWorkbench.ManualConstructionItemID = -1;

        metalWorkbench.bLoaded = true;
        return metalWorkbench.CachedGameObject;
    }
}
