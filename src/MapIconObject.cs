/*
 * Describes a map icon placed in the world: its type, its scale and an optional link to a quest or
 * quest giver. Each live instance is kept in a static set. When an icon is linked to a quest, it
 * is also kept in a per-quest list. Start fills both and OnDestroy empties them, which lets
 * DoesQuestHaveAWaypoint answer without searching the scene. Entering the icon's trigger adds the
 * object's name to the player's visited list. Load rebuilds the object from the stream that Save
 * writes, with version checks so older data still reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapIconObject : CachedMonoBehaviour
{
    /// <summary>
    /// Each value is saved as one byte, so reordering or inserting members changes what existing
    /// saves load as.
    /// </summary>
    public enum MapIconTypes : int
    {
        HOUSE = 0,
        RABBIT,
        RAT,
        ROCK,
        TREE,
        WAYPOINT,
        HOUSE_WAYPOINT,
        NPC,
        QUEST_GIVER,
        WATER
    }

    public static HashSet<MapIconObject> MapIconObjects = new HashSet<MapIconObject>();

    public MapIconTypes IconType;
    public Vector2 ScaleVector = Vector2.one;
    public int LinkedQuestID = -1;
    public int LinkedQuestGiverID = -1;
    
    /// <summary>
    /// Save writes this as the first byte, and Load uses it to decide which later fields exist.
    /// </summary>
    private byte version = 4;

    /// <summary>
    /// A list is created with the first icon for a quest and removed once its last icon is
    /// destroyed, so a key that is present always has at least one icon.
    /// </summary>
    public static Dictionary<int, BetterList<MapIconObject>> QuestObjectsMap = new Dictionary<int, BetterList<MapIconObject>>();
    public static bool DoesQuestHaveAWaypoint(int questID)
    {
        BetterList<MapIconObject> list = null;

        if (QuestObjectsMap.TryGetValue(questID, out list))
        {
            for (int i = 0; i < list.size; i++)
            {
                // Only HOUSE_WAYPOINT counts; a quest whose icons are all WAYPOINT still returns
                // false.
                if (list[i].IconType == MapIconTypes.HOUSE_WAYPOINT)
                    return true;
            }
        }

        return false;
    }

    public string GetIconName()
    {
        // Every enum member has a case, so the empty string comes back only for a value cast from
        // an out-of-range byte.
        string icon = string.Empty;
        switch (this.IconType)
        {
            case MapIconTypes.HOUSE:
                icon = "mapHouseIcon";
                break;
            case MapIconTypes.HOUSE_WAYPOINT:
                icon = "sphere";
                break;
            case MapIconTypes.NPC:
                icon = "npcIcon";
                break;
            case MapIconTypes.QUEST_GIVER:
                icon = "mapLightbulbIcon";
                break;
            case MapIconTypes.RABBIT:
                icon = "mapRabbitIcon";
                break;
            case MapIconTypes.RAT:
                icon = "mapRatIcon";
                break;
            case MapIconTypes.ROCK:
                icon = "mapRockIcon";
                break;
            case MapIconTypes.TREE:
                icon = "mapTreeIcon";
                break;
            case MapIconTypes.WATER:
                icon = "mapWater";
                break;
            case MapIconTypes.WAYPOINT:
                icon = "waypoint";
                break;
        }

        return icon;
    }

    void Start()
    {
        MapIconObjects.Add(this);

        // Icons with a negative quest ID stay out of QuestObjectsMap.
        if (this.LinkedQuestID >= 0)
        {
            BetterList<MapIconObject> list = null;

            if (!QuestObjectsMap.TryGetValue(this.LinkedQuestID, out list))
            {
                list = new BetterList<MapIconObject>();
                QuestObjectsMap.Add(this.LinkedQuestID, list);
            }

            list.Add(this);
        }
    }

    void OnDestroy()
    {
        MapIconObjects.Remove(this);

        if (this.LinkedQuestID >= 0)
        {
            BetterList<MapIconObject> list = null;
            if (QuestObjectsMap.TryGetValue(this.LinkedQuestID, out list))
            {
                // Removing the last icon drops the quest's entry, so the map never holds an empty
                // list.
                list.Remove(this);
                if (list.size == 0)
                {
                    QuestObjectsMap.Remove(this.LinkedQuestID);
                }
            }
        }
    }

    void OnTriggerEnter(Collider col)
    {
        // Quest givers never mark themselves as visited.
        if (this.IconType != MapIconTypes.QUEST_GIVER && col.gameObject.layer == 11)
        {
            // Visits are tracked by GameObject name, so icons that share a name count as one.
            if (!GameClient.player.PlayerData.VisitedMapObjectNames.Contains(CachedGameObject.name))
            {
                // Unlinked icons (-1) are marked on any visit; linked ones are marked only while
                // their quest is active.
                if (this.LinkedQuestID == -1 || GameClient.player.PlayerData.IsQuestActive(this.LinkedQuestID))
                {
                    GameClient.player.PlayerData.VisitedMapObjectNames.Add(CachedGameObject.name);
                }
            }
        }
    }

    public void Save(System.IO.BinaryWriter writer)
    {
        writer.Write(version);

        NewStringSaver.Save(CachedTransform.name, writer);

        UsefulServer.SerializeVector3(writer, this.CachedTransform.position);
        UsefulServer.SerializeVector3(writer, this.CachedTransform.eulerAngles);

        // The collider is optional. A bool flag is written first, and size then center follow only
        // when the collider is present.
        BoxCollider col = this.GetComponent<BoxCollider>();
        writer.Write(col != null);
        if (col != null)
        {
            UsefulServer.SerializeVector3(writer, col.size);
            UsefulServer.SerializeVector3(writer, col.center);
        }

        writer.Write((byte)this.IconType);

        UsefulServer.SerializeVector2(writer, this.ScaleVector);

        writer.Write(this.LinkedQuestID);
        // The quest giver ID is written only for QUEST_GIVER icons, and Load applies the same test
        // after reading the type.
        if (this.IconType == MapIconTypes.QUEST_GIVER)
        {
            writer.Write(this.LinkedQuestGiverID);
        }
    }

    public static MapIconObject Load(System.IO.BinaryReader reader)
    {
        byte version = reader.ReadByte();

        GameObject go = new GameObject();
        Transform goTransform = go.transform;

        // From version 3 on, the name is stored with NewStringSaver.
        goTransform.name = version >= 3 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader);

        goTransform.position = UsefulServer.DeSerializeVector3(reader);
        goTransform.eulerAngles = UsefulServer.DeSerializeVector3(reader);

        // Data older than version 2 has no collider block, so such icons load without a trigger.
        if (version >= 2)
        {
            bool hasBoxCollider = reader.ReadBoolean();
            if (hasBoxCollider)
            {
                BoxCollider boxCollider = go.AddComponent<BoxCollider>();

                boxCollider.size = UsefulServer.DeSerializeVector3(reader);
                boxCollider.center = UsefulServer.DeSerializeVector3(reader);

                // A loaded collider is always made a trigger and moves the object to layer 2,
                // whatever its settings were when saved.
                boxCollider.isTrigger = true;
                go.layer = 2;
            }
        }

        MapIconObject mapIcon = go.AddComponent<MapIconObject>();
        mapIcon.IconType = (MapIconTypes)reader.ReadByte();

        // ScaleVector exists from version 4; older data keeps Vector2.one.
        if (version >= 4)
        {
            mapIcon.ScaleVector = UsefulServer.DeSerializeVector2(reader);
        }

        // Version 0 data has no quest link, which leaves LinkedQuestID at -1.
        if (version >= 1)
        {
            mapIcon.LinkedQuestID = reader.ReadInt32();
        }

        if (mapIcon.IconType == MapIconTypes.QUEST_GIVER)
        {
            mapIcon.LinkedQuestGiverID = reader.ReadInt32();
        }

        goTransform.parent = G.S.GetObjectParent(go);

        // Randomized prefab can't use other transforms as parents
        SpawnRandomizerServer.LockedTransforms.Add(goTransform);

        return mapIcon;
    }
}
