/*
 * Marks box-shaped trigger areas and records, in a shared static table, whether an object on layer
 * 11 is inside each one, so other code can ask by ID through HasPlayerEnteredArea. Instances are
 * built at runtime by Load, which reads the same field order that Save writes and sets IsLoaded.
 * Any instance that reaches Start without that flag destroys itself. Start registers the ID as
 * false, trigger enter and exit flip it, and OnDestroy removes it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelperAreaTrigger : CachedMonoBehaviour
{
    /// <summary>
    /// Set only by Load. Components without it are destroyed in Start, and OnDestroy skips the map
    /// removal for them.
    /// </summary>
    private bool IsLoaded;

    public int ID = -1;
    private static Dictionary<int, bool> areasMap = new Dictionary<int, bool>();
    public static bool HasPlayerEnteredArea(int ID)
    {
        bool val = false;
        // Unknown IDs and areas that are not currently occupied both give false.
        return areasMap.TryGetValue(ID, out val) && val;
    }

    void Start()
    {
        if (!IsLoaded)
        {
            Destroy(this.CachedGameObject);
            return;
        }

        if (ID >= 0)
        {
            // Dictionary.Add throws on a key already present, so when two loaded areas share an
            // ID, the second Start fails.
            areasMap.Add(ID, false);
        }
        else
        {
            Debug.LogError("Helper " + this.name + " has no ID, so it will not be processed!");
        }
    }

    void OnDestroy()
    {
        if (IsLoaded && ID >= 0)
        {
            areasMap.Remove(ID);
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (ID >= 0 && col.gameObject.layer == 11)
        {
            // The indexer also adds the key if it is missing, for example when the trigger fires
            // before Start has registered it.
            areasMap[ID] = true;
        }
    }
    void OnTriggerExit(Collider col)
    {
        if (ID >= 0 && col.gameObject.layer == 11)
        {
            areasMap[ID] = false;
        }
    }

    private byte version = 1;

    public void Save(System.IO.BinaryWriter writer)
    {
        writer.Write(version);

        NewStringSaver.Save(this.name, writer);

        UsefulServer.SerializeVector3(writer, this.CachedTransform.position);
        UsefulServer.SerializeVector3(writer, this.CachedTransform.eulerAngles);

        BoxCollider area = this.gameObject.GetComponent<BoxCollider>();

        UsefulServer.SerializeVector3(writer, area.center);
        UsefulServer.SerializeVector3(writer, area.size);

        // ID is written last, so Load reads it after the collider data.
        writer.Write(ID);
    }

    public static HelperAreaTrigger Load(System.IO.BinaryReader reader)
    {
        byte version = reader.ReadByte();

        // Names from version 1 on use NewStringSaver; older data falls back to
        // ObsoleteStringSaver.
        GameObject go = new GameObject(version >= 1 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader));
        go.layer = 2;

        Transform goTransform = go.transform;
        goTransform.position = UsefulServer.DeSerializeVector3(reader);
        goTransform.eulerAngles = UsefulServer.DeSerializeVector3(reader);

        BoxCollider area = go.AddComponent<BoxCollider>();
        area.center = UsefulServer.DeSerializeVector3(reader);
        area.size = UsefulServer.DeSerializeVector3(reader);

        area.isTrigger = true;

        HelperAreaTrigger helper = go.AddComponent<HelperAreaTrigger>();

        helper.ID = reader.ReadInt32();
        // Start runs only after Load returns, so it sees this flag and keeps the object alive.
        helper.IsLoaded = true;

        // Randomized prefab can't use other transforms as parents
        SpawnRandomizerServer.LockedTransforms.Add(goTransform);

        goTransform.parent = G.S.GetObjectParent(go);

        return helper;
    }
}
