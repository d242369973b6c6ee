/*
 * Spawns objects described by spawn zones into the scene and keeps them in static lists that all
 * spawners share. The lists hold placed objects, objects waiting for their grid chunk to stream
 * in, and pending show or destroy actions that wait until the player looks away. Instance fields
 * are one spawner's settings, written and read in a versioned binary layout by Save and Load.
 * SpawnOnline picks this spawner or an attached one. DoSpawnOnline then generates positions,
 * checks per-map count limits, and places the object now, queues it for SpawnAt, or hides it until
 * it is out of view. Callers drive ProcessDelayedActions, RemoveStuff, LoadChunk, UnloadChunk and
 * RecheckObjects to keep the lists and the count dictionaries in step, and SaveScene and LoadScene
 * persist the shared lists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Anomalies;

/// <summary>
/// Picks the rule DoSpawnOnline applies to non-initial spawns. Default spawns only when the hour
/// equals TimeFrom and the day equals MinLevel. Periodic spawns when the hour equals TimeFrom on
/// any day from MinLevel to MaxLevel. Time passes neither test, so it only spawns on initial calls.
/// Periodic also changes how RequiredQuestTaskID is handled. The value is saved as one byte.
/// </summary>
public enum SpawnZoneType
  : byte {
    Default,
    Time,
    Periodic,
}

/// <summary>
/// Decides which attached spawner SpawnOnline delegates to. Close picks one strictly nearer the
/// player than this spawner, Far one strictly farther, and Rand any of them. Far has the value 0,
/// so it is what an unset field holds. The value is saved as one byte.
/// </summary>
public enum SpawnAttachementType
  : byte {
    Close = 1, Far = 0, Rand = 2,
}

/// <summary>
/// Each instance holds one spawner's configuration, while every tracked object lives in static
/// members, so all spawners and the scene save share one pool. ClearAll and
/// CompleteSpawnDestruction reset that pool for every spawner at once.
/// </summary>
public class SpawnRandomizerServer : BaseSpawnZoneServer {

    /// <summary>
    /// Holds transforms of objects hidden while a delayed show or destroy is pending, plus
    /// grid-ignoring objects and flying saucers. Entries for delayed objects are removed when their
    /// action completes or is flushed.
    /// </summary>
    public static HashSet<Transform> LockedTransforms = new HashSet<Transform>();
    /// <summary>
    /// SetUpMarkers replaces this with the pickups that match the current primary quest's target.
    /// LoadScene, ClearAll and CompleteSpawnDestruction empty it.
    /// </summary>
    public static BetterList<Transform> MarkeredItems = new BetterList<Transform>();

    /// <summary>
    /// Objects generated while streaming that could not be placed yet, because their cell was not
    /// active, the budget ran out or placement failed. Each keeps all its candidate positions and
    /// grid cells, and SpawnAt places it when one of those cells is processed.
    /// </summary>
    private static BetterList<StreamingObject> ObjectsToStream = new BetterList<StreamingObject>();
    /// <summary>
    /// Placed objects that SaveScene writes out and that RemoveStuff and RecheckObjects may remove.
    /// NoSave objects are placed but never added here.
    /// </summary>
    private static BetterList<StreamingObject> SpawnedObjects = new BetterList<StreamingObject>();
    /// <summary>
    /// Objects hidden behind a pending action. ToDestroy false means show once unseen, and true
    /// means destroy once unseen. ProcessDelayedActions resolves these, and FlushDelayedActions
    /// resolves them all at once.
    /// </summary>
    private static BetterList<StreamingDelayedObject> DelayedActions = new BetterList<StreamingDelayedObject>();
    /// <summary>
    /// Grid cells added by LoadChunk. DoSpawnOnline places a streamed object only at a candidate
    /// whose cell matches one of these, unless placement is forced or the spawner is around the
    /// player.
    /// </summary>
    private static BetterList<TwoInts> ActiveChunks = new BetterList<TwoInts>();


    /// <summary>
    /// Live or queued object counts keyed by item or artifact id. CheckSpawnLimitations compares
    /// them with the map limits. JustCountItem and CheckSpawnLimitations increase them, and
    /// RemoveCountedItem decreases them.
    /// </summary>
    private static Dictionary<int, int> ItemsCounts = new Dictionary<int, int>();
    /// <summary>
    /// Live or queued object counts keyed by monster id, handled the same way as ItemsCounts.
    /// </summary>
    private static Dictionary<int, int> MonstersCounts = new Dictionary<int, int>();
    /// <summary>
    /// Live or queued object counts keyed by prefab path, handled the same way as ItemsCounts.
    /// </summary>
    private static Dictionary<string, int> PrefabsCounts = new Dictionary<string, int>();

    /// <summary>
    /// Placement budget for streaming. Each non-initial, space-checked placement in DoSpawnOnline
    /// and each success in SpawnAt subtracts one. At zero, space-checked streamed placement and
    /// SpawnAt stop. Code outside this class refills it.
    /// </summary>
    public static int SpawnLimit = 0;


    /// <summary>
    /// The quest task that must be taken or completed before this spawner acts. -1 disables the
    /// requirement, and DoSpawnOnline resets it to -1 for Periodic spawners once the quest is
    /// reached.
    /// </summary>
    public int RequiredQuestTaskID = -1;

    /// <summary>
    /// When this quest is taken or completed, DoSpawnOnline spawns nothing, and RemoveStuff with
    /// isQuest removes the objects that carry this id.
    /// </summary>
    public int RemovalQuestID = -1;

    /// <summary>
    /// Key into SpawnZonesDescriptions.S.Descriptions. -1 means no zone, and Save and Load then
    /// treat the spawner as not static.
    /// </summary>
    public int SelectedZone = -1;
    /// <summary>
    /// DoSpawnOnline compares this and MinLevel with its curDay argument. A negative value switches
    /// that bound off for initial spawns.
    /// </summary>
    public int MaxLevel = 1000;

    /// <summary>
    /// Chooses the non-initial time rule; see SpawnZoneType.
    /// </summary>
    public SpawnZoneType SpawnType;
    /// <summary>
    /// Copied into each object's ShouldDestroy, so RemoveStuff removes the object once TimeTo
    /// passes on its destroy day.
    /// </summary>
    public bool DestroyOffTime = false;
    public int MinLevel = 0;

    /// <summary>
    /// TimeFrom and TimeTo are hours. When TimeFrom is greater than TimeTo the window wraps past
    /// midnight, so 22 to 4 covers hours 22 and 23 and hours 0 through 3.
    /// </summary>
    public int TimeFrom = 0;
    public int TimeTo = 24;
    /// <summary>
    /// Squared into each object's MinDisappearSqrDist. A player closer than this counts as seeing
    /// the object, whichever way they face.
    /// </summary>
    public float MinDisappearDistance = 20;
    /// <summary>
    /// Threshold on the dot product between the player's forward direction and the flat direction
    /// to the object. A dot of at least this counts as seen, and 0.7 is roughly a 46 degree
    /// half-angle.
    /// </summary>
    public float MaxDotValue = 0.7f;
    /// <summary>
    /// Set once the zone yields any position, or when the removal quest blocks spawning.
    /// SpawnOnline copies it back from an attached target.
    /// </summary>
    public bool SomethingSpawned = false;
    /// <summary>
    /// Passed to MonstersDescriptions.S.CompleteMonsterSpawn for each monster this spawner places.
    /// </summary>
    public float StartAgression = 0;
    /// <summary>
    /// Only saved and loaded in this class.
    /// </summary>
    public bool IsPrefabbedSpawner = false;

    /// <summary>
    /// Objects from this spawner are placed but kept out of SpawnedObjects, so SaveScene does not
    /// write them and RemoveStuff does not expire them.
    /// </summary>
    public bool NoSave = false;
    public bool RotateYAxis = true;
    /// <summary>
    /// When DoSpawnOnline runs with newConcept, this skips the chunk-streaming path and creates the
    /// object immediately.
    /// </summary>
    public bool SpawnOffChunks = false;

    /// <summary>
    /// Together with AttachedSpawners, this lets SpawnOnline delegate to one of several child
    /// spawners. Children are stored inline and saved recursively.
    /// </summary>
    public SpawnAttachementType AttachementType = SpawnAttachementType.Far;
    public List<SpawnRandomizerServer> AttachedSpawners = new List<SpawnRandomizerServer>();

    /// <summary>
    /// Offsets each object's Center by the player's position and lets streamed objects skip the
    /// active-chunk match.
    /// </summary>
    public bool IsAroundPlayer = false;

    /// <summary>
    /// Instantiates the object at its template's own transform, skips every ground and space check,
    /// and in the streaming path skips the visibility delay.
    /// </summary>
    public bool JustSpawnItThere = false;
    
    /// <summary>
    /// Stamped on every spawned object as SpawnerID. RecheckObjects removes objects whose spawner
    /// id is no longer listed.
    /// </summary>
    public int ID = -1;

    /// <summary>
    /// Written right after the base data. Load reads ID only for version 3 and up, and
    /// StartAgression only for version 4 and up, so records with lower versions load with those
    /// fields left as they are.
    /// </summary>
    private byte version = 4;


    /// <summary>
    /// For static zones, StaticSeed reseeds Random so GenerateAsList yields the same layout each
    /// time. IsSetStatic records whether the seed has been drawn.
    /// </summary>
    [NonSerialized]
    protected int StaticSeed = 0;
    [NonSerialized]
    protected bool IsSetStatic = false;
    [NonSerialized]
    protected int LastHour = 0;


    /// <summary>
    /// Copies the spawner settings into a target that must be a SpawnRandomizerServer, or the cast
    /// throws. AttachedSpawners receives the same child references, not copies. StartAgression,
    /// IsPrefabbedSpawner and the static seed fields are not part of the copy.
    /// </summary>
    public override void CopyData(BaseSpawnZoneServer target)
    {
        base.CopyData(target);

        SpawnRandomizerServer dtarget = (SpawnRandomizerServer)target;

        dtarget.SelectedZone = SelectedZone;
        dtarget.RequiredQuestTaskID = RequiredQuestTaskID;
        dtarget.RemovalQuestID = RemovalQuestID;

        dtarget.MinLevel = MinLevel;
        dtarget.MaxLevel = MaxLevel;

        dtarget.TimeFrom = TimeFrom;
        dtarget.TimeTo = TimeTo;

        dtarget.SpawnType = SpawnType;
        dtarget.DestroyOffTime = DestroyOffTime;

        dtarget.MinDisappearDistance = MinDisappearDistance;
        dtarget.MaxDotValue = MaxDotValue;

        dtarget.AttachementType = AttachementType;
        dtarget.NoSave = NoSave;
        dtarget.RotateYAxis = RotateYAxis;
        dtarget.SpawnOffChunks = SpawnOffChunks;
        dtarget.IsAroundPlayer = IsAroundPlayer;
        dtarget.JustSpawnItThere = JustSpawnItThere;
        dtarget.ID = ID;

        dtarget.AttachedSpawners.Clear();
        for (int i = 0; i < AttachedSpawners.Count; i++)
        {
            dtarget.AttachedSpawners.Add(AttachedSpawners[i]);
        }
    }

    /// <summary>
    /// With Reset true, clears IsSetStatic first, so the Save below draws a new static seed instead
    /// of keeping the current one.
    /// </summary>
    public void Save(BinaryWriter writer, bool Reset)
    {
        if (Reset)
        {
            IsSetStatic = false;
        }

        Save(writer);
    }

    /// <summary>
    /// Makes the next Save of a static zone draw a fresh StaticSeed.
    /// </summary>
    public void Reset()
    {
        IsSetStatic = false;
    }


    /// <summary>
    /// Writes one spawner record. The field order must match Load exactly, because nothing in the
    /// stream marks field boundaries.
    /// </summary>
    public override void Save(BinaryWriter writer)
    {

        base.Save(writer);

        writer.Write(version);

        writer.Write(SelectedZone);

        // An unknown zone id aborts after the base data and the zone id have been written, which
        // is where Load stops reading such a record.
        if (SelectedZone != -1 && !SpawnZonesDescriptions.S.Descriptions.ContainsKey(SelectedZone))
        {

            Debug.LogError("Spawn zone id " + SelectedZone + " is unknown at " + name);
            return;

        }

        writer.Write(RequiredQuestTaskID);
        writer.Write(RemovalQuestID);

        writer.Write((byte)SpawnType);

        writer.Write(MinLevel);
        writer.Write(MaxLevel);

        bool IsStatic = SelectedZone == -1 ? false : SpawnZonesDescriptions.S.Descriptions[SelectedZone].IsStatic;
        // Packs eight flags into one byte in this order. Load reads them back by index 0 to 7, so
        // reordering one side breaks the other.
        UsefulServer.SerializeBoolsToByte(writer, new bool[] { IsStatic, DestroyOffTime, IsPrefabbedSpawner, NoSave, RotateYAxis, SpawnOffChunks, IsAroundPlayer, JustSpawnItThere });
         
        

        // The first save of a static zone draws the seed. If an earlier StaticSeed exists it seeds
        // Random first, so the new seed is derived from it. This also changes the global Random
        // state for later callers.
        if (IsStatic)
        {
            if (!IsSetStatic)
            {
                IsSetStatic = true;
                if (StaticSeed != 0)
                {
                    UnityEngine.Random.seed = StaticSeed;
                }

                StaticSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            }

            // The flag and seed are written only for static zones, matching Load, which reads them
            // only when the IsStatic bit is set.
            writer.Write(IsSetStatic);
            writer.Write(StaticSeed);
        }

        writer.Write(TimeFrom);
        writer.Write(TimeTo);
        writer.Write(MinDisappearDistance);
        writer.Write(MaxDotValue);

        writer.Write((byte)AttachementType);

        // Each child writes a complete record of its own, including its own children, and Load
        // rebuilds them in the same order.
        int childCount = AttachedSpawners.Count;

        writer.Write(childCount);

        for (int i = 0; i < childCount; i++)
        {
            AttachedSpawners[i].Save(writer);
        }

        // ID and StartAgression come last so that Load can skip them for older versions without
        // shifting earlier fields.
        writer.Write(ID);

        writer.Write(StartAgression);

    }

    /// <summary>
    /// Reads the record Save writes, in the same order, filling this instance's fields.
    /// </summary>
    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte currentVersion = reader.ReadByte();

        SelectedZone = reader.ReadInt32();
        // An unknown zone id stops reading here, leaving the remaining fields unchanged. This
        // matches Save, which writes nothing more for such a zone.
        if (SelectedZone != -1 && !SpawnZonesDescriptions.S.Descriptions.ContainsKey(SelectedZone))
        {

            Debug.LogError("Spawn zone id " + SelectedZone + " is unknown at " + name);
            return;

        }

        RequiredQuestTaskID = reader.ReadInt32();
        RemovalQuestID = reader.ReadInt32();

        SpawnType = (SpawnZoneType)reader.ReadByte();

        MinLevel = reader.ReadInt32();
        MaxLevel = reader.ReadInt32();
        
        bool IsStatic;

        bool[] debools = UsefulServer.DeSerializeBoolsToByte(reader);
        IsStatic = debools[0];
        DestroyOffTime = debools[1];
        IsPrefabbedSpawner = debools[2];
        NoSave = debools[3];
        RotateYAxis = debools[4];
        SpawnOffChunks = debools[5];
        IsAroundPlayer = debools[6];
        JustSpawnItThere = debools[7];

        if(IsStatic)
        {
            IsSetStatic = reader.ReadBoolean();
            StaticSeed = reader.ReadInt32();
        }

        TimeFrom = reader.ReadInt32();
        TimeTo = reader.ReadInt32();
        MinDisappearDistance = reader.ReadSingle();
        MaxDotValue = reader.ReadSingle();

        // The list is cleared before the children are read, so loading into a used instance does
        // not keep old children.
        AttachedSpawners.Clear();

        AttachementType = (SpawnAttachementType)reader.ReadByte();

        int childCount = reader.ReadInt32();

        for (int i=0; i < childCount; i++)
        {
            // Each child is built fresh and reads its own nested record, consuming exactly the
            // bytes its Save wrote.
            SpawnRandomizerServer newChild = new SpawnRandomizerServer();
            newChild.Load(reader);

            AttachedSpawners.Add(newChild);
        }

        if (currentVersion >= 3)
        {
            ID = reader.ReadInt32();
        }

        if (currentVersion >= 4)
        {
            StartAgression = reader.ReadSingle();
        }

    }




    /// <summary>
    /// Written at the start of a scene save. LoadScene reads it back without comparing it.
    /// </summary>
    private static byte sceneVersion = 0;

    /// <summary>
    /// FlushDelayedActions first resolves pending actions, destroying objects or moving them into
    /// SpawnedObjects. ClearSpawnedObjects then drops destroyed and dead entries, so only live
    /// tracked objects are written. Anomaly records are followed by their generator's data, which
    /// LoadScene reads at the same point.
    /// </summary>
    public static void SaveScene(BinaryWriter writer, bool isStreaming)
    {
        FlushDelayedActions();
        ClearSpawnedObjects();

        writer.Write(sceneVersion);

        int len = SpawnedObjects.size;

        writer.Write(len);

        for (int i = 0; i < len; i ++)
        {
            StreamingObject cObj = SpawnedObjects[i];
            cObj.Save(writer, isStreaming);
            if (cObj.type == ObjectType.ANOMALY)
            {
                cObj.myObj.GetComponent<RandomAnomalyGenerator>().Save(writer);
            }
        }

        // Queued objects are written after the spawned ones with their full candidate lists, so a
        // reload can still stream them in.
        len = ObjectsToStream.size;

        writer.Write(len);

        for (int i = 0; i < len; i++)
        {
            ObjectsToStream[i].Save(writer, isStreaming);            
        }

        
    }

    /// <summary>
    /// Rebuilds the shared lists from a SaveScene stream. It first resets all counts and lists
    /// through ClearAll, then re-counts each object as it is restored.
    /// </summary>
    public static void LoadScene(BinaryReader reader, bool isStreaming)
    {
        ClearAll();

        ObjectsToStream.Clear();

        byte currentVersion = reader.ReadByte();

        int len = reader.ReadInt32();

        for (int i = 0; i < len; i ++)
        {
            StreamingObject cObj = new StreamingObject();

            cObj.Load(reader);

            // A non-anomaly record that restored no GameObject gets its template rebuilt. An
            // anomaly is rebuilt from the generator data that follows its record in the stream.
            if(cObj.myObj == null && cObj.type != ObjectType.ANOMALY)
            {
                CreateObjectOnline(cObj);
            }
            else if (cObj.type == ObjectType.ANOMALY)
            {
                cObj.myObj = RandomAnomalyGenerator.Load(reader);
            }

            if(cObj.myObj != null)
            {
                // Places the object at its first saved position and rotation. For ordinary types
                // CompleteSpawn instantiates a copy of the template and stores the copy in myObj.
                CompleteSpawn(cObj, cObj.Positions[0], Quaternion.Euler(cObj.Rotations[0]));
                cObj.myObj.SetActive(true);

                // NoSave objects are placed but neither counted nor tracked, matching how
                // DoSpawnOnline handles them.
                if (!cObj.NoSave)
                {
                    JustCountItem(cObj);
                    SpawnedObjects.Add(cObj);
                }
            }
            else
            {

                Debug.LogError("Could not spawn object after loading at " + cObj.Name);

            }
        }

        len = reader.ReadInt32();
        for (int i = 0; i < len; i++)
        {
            StreamingObject cObj = new StreamingObject();

            cObj.Load(reader);

            // Queued objects count toward the map limits even though they are not placed yet.
            JustCountItem(cObj);

            ObjectsToStream.Add(cObj);
        }

        // Markers point at the previous scene's pickups, so they are dropped; SetUpMarkers fills
        // the list again.
        MarkeredItems.Clear();
    }

    /// <summary>
    /// Empties every shared list and count without destroying any GameObject.
    /// CompleteSpawnDestruction is the variant that also destroys.
    /// </summary>
    public static void ClearAll()
    {
        SpawnedObjects.Clear();

        DelayedActions.Clear();

        ActiveChunks.Clear();

        LockedTransforms.Clear();

        MarkeredItems.Clear();

        ObjectsToStream.Clear();


        ItemsCounts.Clear();

        MonstersCounts.Clear();

        PrefabsCounts.Clear();
    }





    /// <summary>
    /// Delegates to the zone description for SelectedZone, so the answer depends on which zone is
    /// selected, not on anything spawned.
    /// </summary>
    public bool CheckIfContains(ObjectType type, int targetID)
    {

        return SpawnZonesDescriptions.S.CheckIfContains(SelectedZone, type, targetID);

    }

    /// <summary>
    /// Tracks an object that was placed elsewhere as already spawned and counts it toward the
    /// limits. It gets SpawnerID -1, so RecheckObjects keeps it, and it records one position with
    /// its grid cell.
    /// </summary>
    public static StreamingObject RegisterIDObject(GameObject obj, int id, ObjectType type, LootGroupVariant.SourceTypes sourceType)
    {
        Transform objTransform = obj.transform;

        StreamingObject objAdded = new StreamingObject();

        objAdded.IsSpawned = true;

        objAdded.myObj = obj;
        objAdded.Name = obj.name;
        objAdded.id = id;
        objAdded.sourceType = sourceType;
        objAdded.type = type;
        objAdded.Positions.Add(objTransform.position);
        objAdded.Rotations.Add(objTransform.eulerAngles);

        objAdded.ShouldDestroy = false;

        objAdded.NoSave = false;

        objAdded.SpawnerID = -1;

        // Without a grid, Xs and Zs stay empty while Positions holds one entry.
        if (GridStreaming.S != null)
        {
            int x, z;

            GridStreaming.S.GetPosition(objTransform.position, out x, out z);

            objAdded.Xs.Add(x);

            objAdded.Zs.Add(z);
        }

        JustCountItem(objAdded);


        SpawnedObjects.Add(objAdded);

        return objAdded;
    }

    /// <summary>
    /// Same as RegisterIDObject for a prefab object, counted by its prefab path in PrefabsCounts.
    /// </summary>
    public static StreamingObject RegisterPrefabObject(GameObject obj, string prefab)
    {
        Transform objTransform = obj.transform;

        StreamingObject objAdded = new StreamingObject();

        objAdded.IsSpawned = true;

        objAdded.myObj = obj;
        objAdded.Name = obj.name;
        objAdded.prefab = prefab;

        objAdded.type = ObjectType.PREFAB;

        objAdded.Positions.Add(objTransform.position);
        objAdded.Rotations.Add(objTransform.eulerAngles);

        objAdded.ShouldDestroy = false;

        objAdded.NoSave = false;

        objAdded.SpawnerID = -1;

        if (GridStreaming.S != null)
        {
            int x, z;

            GridStreaming.S.GetPosition(objTransform.position, out x, out z);

            objAdded.Xs.Add(x);

            objAdded.Zs.Add(z);
        }

        JustCountItem(objAdded);


        SpawnedObjects.Add(objAdded);

        return objAdded;
    }


    /// <summary>
    /// Tests whether the object fits at pos and, on success, lifts pos.y so the object rests on the
    /// ground. The object is first parked at the world origin. A downward ray finds the ground, and
    /// the collider's half height minus its scaled center offset, plus HeightMargin, is added. For
    /// example, a capsule of height 2, radius 0.5, center y 1 and unit scale gives halfHeight 1 and
    /// offset 1, so y ends at ground plus HeightMargin.
    /// </summary>
    private static bool RepositionIteration(ref Vector3 pos, StreamingObject sobj)
    {
        sobj.myObj.transform.position = Vector3.zero;

        bool result = false;
        RaycastHit rcHit = new RaycastHit();

        rcHit.point = Vector3.zero;

        if (Physics.Raycast(pos, -Vector3.up, out rcHit, float.PositiveInfinity, sobj.LayersMask.value))
        {
            Vector3 Oldpos = pos;

            pos.y = rcHit.point.y;

            Transform myTr = sobj.myObj.transform;

            CapsuleCollider enemyCapsule = sobj.myObj.GetComponent<CapsuleCollider>();
            
            Vector3 centrOfMass = Vector3.zero;
            float halfHeight = 0;
            float halfSize = 0;
            if (enemyCapsule != null)
            {
                centrOfMass = enemyCapsule.center;

                // The capsule extent is the larger of the radius scaled by the wider horizontal
                // scale and half the scaled height, so a wide, short capsule still reserves its
                // radius.
                halfHeight = Mathf.Max(enemyCapsule.radius * Mathf.Max(myTr.localScale.x, myTr.localScale.z), enemyCapsule.height * myTr.localScale.y / 2.0f);

                halfSize = halfHeight;

            }
            else
            {
                BoxCollider enemyBox = sobj.myObj.GetComponent<BoxCollider>();

                if (enemyBox != null)
                {
                    centrOfMass = enemyBox.center;

                    // The box uses half its scaled y size as the upright extent and half its
                    // scaled z size for the tilted case below.
                    halfHeight = enemyBox.size.y * myTr.localScale.y / 2.0f;

                    halfSize = enemyBox.size.z * myTr.localScale.z / 2.0f;


                }
                else
                {
                    SphereCollider enemySphere = sobj.myObj.GetComponent<SphereCollider>();

                    if (enemySphere != null)
                    {
                        centrOfMass = enemySphere.center;

                        // The sphere radius is scaled by the largest axis scale.
                        halfHeight = enemySphere.radius * Mathf.Max(myTr.localScale.x, Mathf.Max(myTr.localScale.y, myTr.localScale.z));
                        halfSize = halfHeight;

                    }
                    else
                    {
                        Collider cldr = sobj.myObj.collider;

                        if (cldr != null)
                        {
                            // Any other collider leaves halfHeight and halfSize at 0 and uses the
                            // world-space bounds minimum as the offset. Its y is copied into z, so
                            // both branches below read the same value.
                            centrOfMass = cldr.bounds.min;
                            centrOfMass.z = centrOfMass.y;
                        }

                    }


                }

            }
            float f_halfCsize;

            // When the object is pitched more than 45 degrees around x, its z axis is treated as
            // vertical, so the z extent and z center are used instead.
            if (myTr.eulerAngles.x > 45)
            {
                halfHeight = halfSize;
                f_halfCsize = centrOfMass.z * myTr.localScale.z;
            }
            else
            {
                f_halfCsize = centrOfMass.y * myTr.localScale.y;
            }


            pos.y += halfHeight - f_halfCsize + sobj.HeightMargin;

            // The lift fails if the resting height would exceed MaxHeight.
            if (pos.y <= sobj.MaxHeight)
            {
                result = true;
            }


        }


        // The second pass probes the ground at four points around pos: x plus and minus hgm, and z
        // plus and minus vrt. Each probe is cast from the top of the zone box. A probe that misses
        // the ground, or would raise the object above MaxHeight, fails the placement. With bounds
        // width 2 and CollisionModifier 1.5, hgm is 1.5.
        if (result)
        {
            Vector3[] poses = new Vector3[4] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };

            float HeightLeveler = sobj.Center.y + sobj.WHD.y * 0.5f;

            Collider myCollider = sobj.myObj.collider;

            // Without a collider the object cannot be probed, so the placement fails even though
            // the first pass succeeded.
            if (myCollider == null)
            {
                return false;
            }

            for (int i = 0; i < poses.Length; i++)
            {
                poses[i] = pos;
                poses[i].y = HeightLeveler;
            }

            float hgm = myCollider.bounds.size.x * sobj.CollisionModifier * 0.5f;
            float vrt = myCollider.bounds.size.z * sobj.CollisionModifier * 0.5f;
            poses[0].x -= hgm;
            poses[1].x += hgm;
            poses[2].z += vrt;
            poses[3].z -= vrt;
            for (int i = 0; i < poses.Length; i++)
            {
                Vector3 cPos = poses[i];

                if (Physics.Raycast(cPos, -Vector3.up, out rcHit, float.PositiveInfinity, sobj.LayersMask.value))
                {
                    float objectHeight = rcHit.point.y + myCollider.bounds.size.y / 2 + sobj.HeightMargin;

                    if (objectHeight > sobj.MaxHeight)
                    {
                        result = false;
                        break;
                    }
                }
                else
                {

                    result = false;
                    break;
                }
            }
        }

        return result;

    }


    /// <summary>
    /// Turns obj.myObj into the scene object. Anomalies are returned as they are, because
    /// CreateObjectOnline already spawned them. Special objects are moved in place. Any other myObj
    /// is a template: it is instantiated, and the instance replaces myObj before type-specific
    /// setup runs.
    /// </summary>
    private static GameObject CompleteSpawn(StreamingObject obj, Vector3 position, Quaternion rotation)
    {
        obj.IsSpawned = true;

        if (obj.type == ObjectType.ANOMALY)
        {
            return obj.myObj;
        }

        if (obj.SpecObjType != SpecObjTypes.None)
        {
            Transform objTransform = obj.myObj.transform;

            objTransform.position = position;
            objTransform.rotation = rotation;

            return obj.myObj;
        }

        GameObject inst;
        if (obj.JustSpawnItThere)
        {
            // Forced placement instantiates at the template's own transform and ignores the
            // position and rotation arguments.
            inst = (GameObject)(GameObject.Instantiate(obj.myObj));

        }
        else
        {
            inst = (GameObject)(GameObject.Instantiate(obj.myObj, position, rotation));
        }

        // Parents the instance to the container that G.S.GetObjectParent picks.
        inst.transform.parent = G.S.GetObjectParent(inst);

        obj.myObj = inst;

        switch (obj.type)
        {
            case ObjectType.ARTIFACT:
                ArtifactPickup ap = inst.GetComponent<ArtifactPickup>();
                ap.ArtId = obj.id;
                break;

            // A loot bag gets its drop list and zone id, and IgnoreTTL is set on it.
            case ObjectType.DROPLIST:
                LootPickup loot = inst.GetComponent<LootPickup>();
                loot.DropListID = obj.id;
                loot.IgnoreTTL = true;
                loot.SpawnZoneID = obj.ZoneID;
                break;
            case ObjectType.MONSTER:
                MonstersDescriptions.S.CompleteMonsterSpawn(obj.id, obj.myObj, obj.StartAgression);
                break;
            // The item is cloned from a shop entry with its shop info cleared, or generated from a
            // template for the player. The artifacts source builds no Item and sets the artifact
            // id on the pickup instead.
            case ObjectType.ITEM:
                Item item = null;
                switch (obj.sourceType)
                {
                    case LootGroupVariant.SourceTypes.SHOPS:
                        Item cItem = ShopsManager.S.GetAnyShopItem(obj.id);

                        item = cItem.Clone();
                        item.ShopInfo = null;
                        break;
                    case LootGroupVariant.SourceTypes.TEMPLATES:
                        ItemTemplate cTemplate = ItemTemplatesManager.S.GetItemTemplate(obj.id);

                        item = cTemplate.GenerateItem(GameClient.player);
                        break;
                }
                
                // Amount is applied only when a shop or template item was built.
                if (item != null)
                {
                    item.Amount = obj.Amount;
                }

                if(obj.sourceType == LootGroupVariant.SourceTypes.ARTIFACTS)
                {
                    ArtifactPickup art = inst.GetComponent<ArtifactPickup>();
                    art.ArtId = obj.id;
                }
                else
                {
                    PickupObject objPickup = inst.GetComponent<PickupObject>();

                    objPickup.SetItemData(item);
                }

                

                break;
        }

        return inst;

    }

    /// <summary>
    /// Loads or builds the template for obj.type into obj.myObj and returns it. On failure it logs
    /// and returns null. Group and zone types only log, so myObj ends up null. An anomaly is
    /// generated directly in the scene, deactivated and parented, and CompleteSpawn later uses it
    /// without copying it.
    /// </summary>
    private static GameObject CreateObjectOnline(StreamingObject obj)
    {
        GameObject inst = null;
        switch (obj.type)
        {
            case ObjectType.PREFAB:
                inst = ResourcesLoader.LoadGameObject(obj.prefab);

                if (inst == null)
                {
                    Debug.LogError("Could not load prefab: " + obj.prefab);
                    return null;
                }
                break;
            case ObjectType.ANOMALY:
                RandomAnomalyGeneratorServer anomGenerator = AnomaliesDescriptions.S.GetGeneratorByID(obj.id);

                inst = anomGenerator.GenerateAndSpawn(obj.Name);

                if (inst == null)
                {
                    Debug.LogError("Could not create anomaly " + obj.id);
                    return null;
                }

                inst.SetActive(false);
                inst.transform.parent = G.S.GetObjectParent(inst);
                break;
            case ObjectType.ARTIFACT:
                string artPath = ArtifactsDescriptions.S.GetItemPrefabByID(obj.id);

                inst = ResourcesLoader.LoadGameObject(artPath);


                if (inst == null)
                {
                    Debug.LogError("Could not create artifact with ID " + obj.id + " at " + artPath);
                    return null;
                }

                break;
            case ObjectType.DROPLIST:
            
                // Drop lists all share one loot-bag prefab and are told apart only by the id
                // CompleteSpawn assigns.
                inst = ResourcesLoader.LoadGameObject("Pickups/LootBag");
                break;

            case ObjectType.MONSTER:
                    
                    inst = MonstersDescriptions.S.GenerateMonsterById(obj.id);
                    break;

            // The prefab path depends on the item source. Shop items get a "Pickups/" prefix. A
            // template item is generated here only to read its prefab name, and CompleteSpawn
            // generates another one for the pickup.
            case ObjectType.ITEM:
                string prefabPath = string.Empty;

                switch (obj.sourceType)
                {
                    case LootGroupVariant.SourceTypes.ARTIFACTS:

                        prefabPath =  ArtifactsDescriptions.S.GetItemPrefabByID(obj.id);
                    break;
                    case LootGroupVariant.SourceTypes.SHOPS:
                        Item cItem = ShopsManager.S.GetAnyShopItem(obj.id);
                        prefabPath = "Pickups/" + cItem.PrefabName;
                        break;
                    case LootGroupVariant.SourceTypes.TEMPLATES:
                        ItemTemplate cTemplate = ItemTemplatesManager.S.GetItemTemplate(obj.id);
                        Item item = cTemplate.GenerateItem(GameClient.player);
                        prefabPath = item.PrefabName;
                        break;
                }
                    


                inst = ResourcesLoader.LoadGameObject(prefabPath);

                if (inst == null)
                {
                    Debug.LogError("Could not create item with ID " + obj.id + " from prefab " + prefabPath);
                    return null;
                }

                
                break;
            case ObjectType.MOBGROUP:
                Debug.LogError("trying to spawn a group of monsters. You should tranlate it to simple monsters");
                break;
            case ObjectType.SPAWNZONE:
                Debug.LogError("You are trying to spawn a spawnzone. It should be automaticaly translated to separate objects");
                break;
            case ObjectType.PREFABGROUP:
                Debug.LogError("trying to spawn a group of prefabs. You should tranlate it to simple prefabs");
                break;
        }

        obj.myObj = inst;

        return inst;
    }

    /// <summary>
    /// Adds one to the count for the object's id or prefab with no limit check. It is used for
    /// objects that already exist, whether loaded or registered.
    /// </summary>
    private static void JustCountItem(StreamingObject strObj)
    {
        switch (strObj.type)
        {
            case ObjectType.ITEM:
            case ObjectType.ARTIFACT:
                if (ItemsCounts.ContainsKey(strObj.id))
                {
                    ItemsCounts[strObj.id]++;
                }
                else
                {
                    ItemsCounts.Add(strObj.id, 1);
                }
                break;
            case ObjectType.MONSTER:
                if (MonstersCounts.ContainsKey(strObj.id))
                {
                    MonstersCounts[strObj.id]++;
                }
                else
                {
                    MonstersCounts.Add(strObj.id, 1);
                }
                break;
            case ObjectType.PREFAB:
                if (PrefabsCounts.ContainsKey(strObj.prefab))
                {
                    PrefabsCounts[strObj.prefab]++;
                }
                else
                {
                    PrefabsCounts.Add(strObj.prefab, 1);
                }
                break;
        }
    }

    /// <summary>
    /// Reserves a slot for a new object. When the map sets a limit for its id or prefab, a count at
    /// the limit returns false, a count below it is raised by one, and a missing count starts at 1.
    /// With a limit of 3, a count of 2 becomes 3 and returns true, and the next call returns false.
    /// Ids with no limit entry return true and are not counted.
    /// </summary>
    private bool CheckSpawnLimitations(StreamingObject strObj, MapDescription curMapDescription)
    {
        switch (strObj.type)
        {
            case ObjectType.ITEM:
            case ObjectType.ARTIFACT:
                {
                    int maxAmount;
                    int curAmount;
                    if (curMapDescription.ItemLimitations.TryGetValue(strObj.id, out maxAmount))
                    {
                        if (ItemsCounts.TryGetValue(strObj.id, out curAmount))
                        {
                            if (curAmount < maxAmount)
                            {
                                ItemsCounts[strObj.id]++;
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            ItemsCounts.Add(strObj.id, 1);
                        }
                        return true;
                    }
                }
                break;
            case ObjectType.MONSTER:
                {
                    int maxAmount;
                    int curAmount;
                    if (curMapDescription.MonsterLimitations.TryGetValue(strObj.id, out maxAmount))
                    {
                        if (MonstersCounts.TryGetValue(strObj.id, out curAmount))
                        {
                            if (curAmount < maxAmount)
                            {
                                MonstersCounts[strObj.id]++;
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            MonstersCounts.Add(strObj.id, 1);
                        }
                        return true;
                    }
                }
                break;
            case ObjectType.PREFAB:
                {
                    int maxAmount;
                    int curAmount;
                    if (curMapDescription.PrefabLimitations.TryGetValue(strObj.prefab, out maxAmount))
                    {
                        if (PrefabsCounts.TryGetValue(strObj.prefab, out curAmount))
                        {
                            if (curAmount < maxAmount)
                            {
                                PrefabsCounts[strObj.prefab]++;
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            PrefabsCounts.Add(strObj.prefab, 1);
                        }
                        return true;
                    }
                }
                break;
        }
        return true;
    }

    /// <summary>
    /// Releases the slot taken by CheckSpawnLimitations or JustCountItem, but only for keys already
    /// present. Every monster removal, whether by death, time, quest or recheck, also reports a
    /// kill through MasterSpawner.S.PassKillToWave.
    /// </summary>
    private static void RemoveCountedItem(StreamingObject obj)
    {
        switch (obj.type)
        {
            case ObjectType.ITEM:
            case ObjectType.ARTIFACT:
                if (ItemsCounts.ContainsKey(obj.id))
                {
                    ItemsCounts[obj.id]--;
                }
                break;
            case ObjectType.MONSTER:
                if (MonstersCounts.ContainsKey(obj.id))
                {
                    MonstersCounts[obj.id]--;

                }

                MasterSpawner.S.PassKillToWave();
                break;
            case ObjectType.PREFAB:
                if (PrefabsCounts.ContainsKey(obj.prefab))
                {
                    PrefabsCounts[obj.prefab]--;
                }
                break;
        }
    }


    /// <summary>
    /// Chooses the spawner that actually spawns and returns the number of positions it generated.
    /// Close and Far start from this spawner's own distance to the player, so a child is chosen
    /// only when it is strictly nearer or farther. Otherwise this spawner spawns itself.
    /// </summary>
    public int SpawnOnline(LayerMask LayersMask, float CollisionModifier, int zoneID, bool IsInitial, bool isStreaming, byte hour, int curDay, bool questSpawn, bool newConcept)
    {

        SpawnRandomizerServer target = this;

        if (AttachedSpawners != null && AttachedSpawners.Count > 0)
        {
            int selected = -1;

            if (AttachementType == SpawnAttachementType.Close)
            {
                Vector2 location = new Vector2(FPSPlayer.Instance.CachedTransform.position.x, FPSPlayer.Instance.CachedTransform.position.z);
                // Example: player at the origin, this spawner at x 10, children at x 5 and x 20.
                // Close picks the child at 5 (25 is less than 100), and Far picks the child at 20
                // (400 is more than 100).
                float cDist = Vector2.SqrMagnitude(location - new Vector2(position.x, position.z));

                for (int i = 0; i < AttachedSpawners.Count; i++)
                {
                    float nDist = Vector2.SqrMagnitude(location - new Vector2(AttachedSpawners[i].position.x, AttachedSpawners[i].position.z));

                    if (nDist < cDist)
                    {
                        cDist = nDist;
                        selected = i;
                    }
                }
            }
            else
            if (AttachementType == SpawnAttachementType.Far)
            {
                Vector2 location = new Vector2(FPSPlayer.Instance.CachedTransform.position.x, FPSPlayer.Instance.CachedTransform.position.z);
                float cDist = Vector2.SqrMagnitude(location - new Vector2(position.x, position.z));

                for (int i = 0; i < AttachedSpawners.Count; i++)
                {
                    float nDist = Vector2.SqrMagnitude(location - new Vector2(AttachedSpawners[i].position.x, AttachedSpawners[i].position.z));

                    if (nDist > cDist)
                    {
                        cDist = nDist;
                        selected = i;
                    }
                }
            }
            else
            if (AttachementType == SpawnAttachementType.Rand)
            {
                selected = UnityEngine.Random.Range(0, AttachedSpawners.Count);
            }


            if (selected >= 0)
            {
                target = AttachedSpawners[selected];

                // The chosen child takes this spawner's timing, level and quest settings. These
                // assignments persist on the child after the call.
                target.TimeFrom = TimeFrom;
                target.TimeTo = TimeTo;
                target.DestroyOffTime = DestroyOffTime;
                target.MinLevel = MinLevel;
                target.MaxLevel = MaxLevel;
                target.SpawnType = SpawnType;
                target.MinDisappearDistance = MinDisappearDistance;
                target.MaxDotValue = MaxDotValue;
                target.RequiredQuestTaskID = RequiredQuestTaskID;
                target.RemovalQuestID = RemovalQuestID;
                target.IsAroundPlayer = IsAroundPlayer;
            }
        }

        int result = target.DoSpawnOnline(LayersMask, CollisionModifier, zoneID, IsInitial, isStreaming, hour, curDay, questSpawn, newConcept);
        // The parent records the child's result, so callers that read SomethingSpawned on the
        // parent see it.
        SomethingSpawned = target.SomethingSpawned;

        return result;
    }


    /// <summary>
    /// Returns how many positions the zone generated, not how many objects were placed, and returns
    /// 0 whenever a gate rejects the call. The quest gate runs first, then the removal gate, then
    /// the day and hour checks. Objects go through streaming, or are created directly, or are
    /// hidden until unseen.
    /// </summary>
    private int DoSpawnOnline(LayerMask LayersMask, float CollisionModifier, int zoneID, bool IsInitial, bool isStreaming, byte hour, int curDay, bool questSpawn, bool newConcept)
    {

        // A Periodic spawner drops its quest requirement permanently once the quest is reached and
        // then follows the normal time rules. Any other type with a requirement spawns only on
        // quest-triggered calls, and those count as initial and skip the time checks below.
        if (RequiredQuestTaskID >= 0)
        {
            if (SpawnType == SpawnZoneType.Periodic)
            {
                if (GameClient.player.PlayerData.IsQuestTakenOrCompleted(RequiredQuestTaskID))
                {
                    RequiredQuestTaskID = -1;
                }
                else
                {
                    return 0;
                }
            }
            else
            if (questSpawn && GameClient.player.PlayerData.IsQuestTakenOrCompleted(RequiredQuestTaskID))
            {
                IsInitial = true;
            }
            else
            {
                return 0;
            }
        }

        // A satisfied removal quest marks the spawner as done without spawning, so callers treat
        // it as handled.
        if (RemovalQuestID >= 0 && GameClient.player.PlayerData.IsQuestTakenOrCompleted(RemovalQuestID))
        {
            SomethingSpawned = true;
            return 0;
        }

        // Streaming needs a grid, so without one every object goes through direct creation.
        isStreaming = isStreaming && GridStreaming.S != null;

        if (RequiredQuestTaskID < 0)
        {

            // An initial spawn needs the day within MinLevel..MaxLevel, where negative values
            // disable a bound, and the hour inside the window. With TimeFrom 22 and TimeTo 4, hour
            // 23 passes and hour 10 fails. When TimeFrom equals TimeTo every hour fails.
            if (IsInitial && (MinLevel >= 0 && curDay < MinLevel || MaxLevel >= 0 && curDay > MaxLevel || TimeFrom <= TimeTo && (hour < TimeFrom || hour >= TimeTo) || TimeFrom > TimeTo && hour < TimeFrom && hour >= TimeTo))
            {
                return 0;
            }

            // A non-initial spawn happens only at the exact hour TimeFrom. For example, a Periodic
            // spawner with TimeFrom 6, MinLevel 2 and MaxLevel 5 spawns at hour 6 on days 2 to 5.
            if (!IsInitial)
            {
                if (TimeFrom != hour || (SpawnType != SpawnZoneType.Default || MinLevel != curDay) && (SpawnType != SpawnZoneType.Periodic || MinLevel > curDay || MaxLevel < curDay))
                {
                    return 0;
                }
            }

        }

        bool IsStatic = false;
        int seed = 0;
        // For a static zone with a drawn seed, the global Random seed is saved and replaced with
        // StaticSeed, so GenerateAsList repeats the same layout. The saved seed is restored after
        // the loop.
        if (SpawnZonesDescriptions.S.Descriptions.ContainsKey(SelectedZone) && SpawnZonesDescriptions.S.Descriptions[SelectedZone].IsStatic && IsSetStatic)
        {
            IsStatic = true;
            seed = UnityEngine.Random.seed;
            UnityEngine.Random.seed = StaticSeed;
        }

        List<SpawnZonePosition> positions = SpawnZonesDescriptions.S.GenerateAsList(SelectedZone, zoneID);

        if (positions == null)
        {
            Debug.LogError("Unknown spawn zone id used: " + SelectedZone + " Name:" + name);
            return 0;
        }

        int poslen = positions != null ? positions.Count : 0;

        if (positions == null)
        {
            Debug.LogError("Spawn zone " + name + " Has wrong zone ID " + SelectedZone);
        }

        for (int i = 0; i < poslen; i++)
        {
            // Set for every generated position, even ones later rejected by limits or placement.
            SomethingSpawned = true;

            SpawnZonePosition pos = positions[i];

            StreamingObject objToSpawn = new StreamingObject();

            objToSpawn.type = pos.type;
            objToSpawn.sourceType = pos.sourceType;
            objToSpawn.Name = name;

            objToSpawn.Center = position;

            if (IsAroundPlayer)
            {
                objToSpawn.Center += FPSPlayer.Instance.CachedTransform.position;
            }

            objToSpawn.WHD = new Vector3(Width, Height, Depth);

            objToSpawn.MaxHeight = MaxHeight;

            // MaxHeightIsOffset makes MaxHeight relative to the spawner's own height.
            if (MaxHeightIsOffset)
            {
                objToSpawn.MaxHeight += position.y;
            }

            objToSpawn.HeightMargin = HeightMargin;

            objToSpawn.LayersMask = LayersMask;

            objToSpawn.CollisionModifier = CollisionModifier;

            objToSpawn.id = pos.id;
            objToSpawn.prefab = pos.prefab;
            objToSpawn.IgnoreGrid = pos.IgnoreGrid;
            
            objToSpawn.ZoneID = zoneID;

            // By default the object expires at hour TimeTo on the current day.
            objToSpawn.ShouldDestroy = DestroyOffTime;
            objToSpawn.TimeToDestroy = TimeTo;
            objToSpawn.DayToDestroy = GameClient.player.PlayerData.Day;

            if (!IsInitial)
            {
                // When the window spans the day start, expiry moves to the next day. With
                // StartTime 6, TimeFrom 4 and TimeTo 8, 4 is before 6 and 8 is at or after 6, so
                // DayToDestroy grows by one.
                if (TimeFrom < DayController.S.StartTime && (TimeTo >= DayController.S.StartTime || TimeTo < TimeFrom)
                    || TimeFrom > DayController.S.StartTime && TimeTo < TimeFrom && TimeTo >= DayController.S.StartTime)
                {
                    objToSpawn.DayToDestroy++;
                }
            }

            objToSpawn.MaxDotValue = MaxDotValue;
            objToSpawn.MinDisappearSqrDist = MinDisappearDistance * MinDisappearDistance;

            objToSpawn.RemovalQuestID = RemovalQuestID;
            objToSpawn.NoSave = NoSave;
            objToSpawn.RotateYAxis = RotateYAxis;
            objToSpawn.JustSpawnItThere = JustSpawnItThere;
            
            objToSpawn.SpawnerID = ID;
            objToSpawn.StartAgression = StartAgression;

            // An object over its map limit is skipped, and no count was taken for it.
            if (!CheckSpawnLimitations(objToSpawn, MasterSpawner.CurrentMapDescrition))
            {
                continue;
            }

            // Prefabs with a ShadowCaster pass their ShadowSize to position generation, and every
            // other object passes -1.
            int dotSize = -1;
            if (objToSpawn.type == ObjectType.PREFAB)
            {
                ShadowCaster pref = ResourcesLoader.LoadComponent<ShadowCaster>(objToSpawn.prefab);
                if (pref != null)
                {
                    dotSize = pref.ShadowSize;
                }
            }




            // Fills Positions, Rotations and, when streaming, the matching Xs and Zs with up to
            // SpawnIterationsCount candidates. Both placement paths below walk these in order.
            objToSpawn.GeneratePositions(SpawnIterationsCount, dotSize, isStreaming);
            // Forced placement skips the ground and space checks, the chunk match and the
            // SpawnLimit budget.
            bool doNotCareAboutSpaceSpawn = JustSpawnItThere || objToSpawn.IgnoreGrid || !ConsiderCollision;




            if (isStreaming)
            {
                // With newConcept and SpawnOffChunks both set, the streaming path is skipped and
                // the object is created directly below.
                if (!newConcept || !SpawnOffChunks)
                {
                    bool IsProcessed = false;

                    for (int k = 0; k < objToSpawn.Positions.Count; k++)
                    {
                        // Stops at the first placed candidate, or once the budget is spent for
                        // space-checked objects.
                        if (IsProcessed || (SpawnLimit <= 0 && !doNotCareAboutSpaceSpawn))
                        {
                            break;
                        }

                        int x = objToSpawn.Xs[k];
                        int z = objToSpawn.Zs[k];

                        int chunkc = 0;

                        // With a forced placement the loop may run once with no active chunk, so
                        // curChunk may be null. The condition below short-circuits before curChunk
                        // is read.
                        for (int c = 0; (c < ActiveChunks.size && SpawnLimit > 0 || doNotCareAboutSpaceSpawn && c == 0) && !IsProcessed; c++)
                        {
                            TwoInts curChunk = null;

                            if (c < ActiveChunks.size)
                            {
                                curChunk = ActiveChunks[c];
                            }

                            if (IsAroundPlayer || (doNotCareAboutSpaceSpawn || (x == curChunk.x && z == curChunk.z)))
                            {

                                GameObject addGobj = TryInstantiateStreamingOjbect(objToSpawn, objToSpawn.Positions[k], objToSpawn.Rotations[k], !doNotCareAboutSpaceSpawn);

                                if (addGobj != null)
                                {

                                    // Initial and forced placements do not use up the streaming
                                    // budget.
                                    if (!IsInitial && !doNotCareAboutSpaceSpawn)
                                    {
                                        SpawnLimit--;
                                    }

                                    addGobj.transform.parent = G.S.GetObjectParent(addGobj);

                                    Vector3 objPos = addGobj.transform.position;

                                    // An object the player can see is hidden and queued for a
                                    // delayed show. Its cell is stored in Xs[0] and Zs[0] so that
                                    // UnloadChunk can settle it if that chunk goes away.
                                    if (!objToSpawn.IgnoreGrid && !JustSpawnItThere && CheckIfVisibleByPlayer(objPos, FPSPlayer.Instance.CachedTransform, objToSpawn.MinDisappearSqrDist, objToSpawn.MaxDotValue))
                                    {

                                        StreamingDelayedObject DelayedObject = new StreamingDelayedObject();

                                        objToSpawn.myObj.SetActive(false);

                                        DelayedObject.position = objPos;

                                        DelayedObject.obj = objToSpawn;

                                        DelayedObject.ToDestroy = false;

                                        objToSpawn.Xs[0] = x;
                                        objToSpawn.Zs[0] = z;

                                        DelayedActions.Add(DelayedObject);
                                        LockedTransforms.Add(addGobj.transform);
                                    }
                                    else
                                    {
                                        if (objToSpawn.IgnoreGrid)
                                            LockedTransforms.Add(objToSpawn.myObj.transform);

                                        addGobj.SetActive(true);

                                        objToSpawn.IsSpawned = true;

                                        if (!NoSave)
                                        {
                                            SpawnedObjects.Add(objToSpawn);
                                        }
                                    }

                                    IsProcessed = true;
                                }
                            }
                        }
                    }

                    // Unplaced objects keep their count and all candidates, and SpawnAt tries them
                    // as chunks arrive.
                    if (!IsProcessed)
                    {
                        ObjectsToStream.Add(objToSpawn);
                    }

                    // Skips direct creation, which is only for non-streaming cases.
                    continue;
                }
            }

            // Builds the template once, then tries each candidate until one placement succeeds.
            CreateObjectOnline(objToSpawn);

            GameObject createdGO = null;

            for(int k=0; createdGO == null && k < objToSpawn.Positions.Count; k ++)
            {
                createdGO = TryInstantiateStreamingOjbect(objToSpawn, objToSpawn.Positions[k], objToSpawn.Rotations[k], !doNotCareAboutSpaceSpawn);
            }

            // When every candidate fails, the slot reserved by CheckSpawnLimitations is released.
            if (createdGO == null)
            {
                RemoveCountedItem(objToSpawn);
            }

            if (createdGO != null)
            {
                Vector3 objPos = objToSpawn.myObj.transform.position;

                // Only non-initial spawns wait for the player to look away. Initial ones appear at
                // once, even in view.
                if (!IsInitial && CheckIfVisibleByPlayer(objPos, FPSPlayer.Instance.CachedTransform, objToSpawn.MinDisappearSqrDist, objToSpawn.MaxDotValue))
                {

                    StreamingDelayedObject DelayedObject = new StreamingDelayedObject();

                    objToSpawn.myObj.SetActive(false);

                    DelayedObject.position = objPos;

                    DelayedObject.obj = objToSpawn;

                    DelayedObject.ToDestroy = false;

                    DelayedActions.Add(DelayedObject);
                    LockedTransforms.Add(objToSpawn.myObj.transform);
                }
                else
                {

                    objToSpawn.IsSpawned = true;

                    if (!NoSave)
                    {
                        SpawnedObjects.Add(objToSpawn);
                    }

                    if (objToSpawn.IgnoreGrid)
                        LockedTransforms.Add(objToSpawn.myObj.transform);

                    objToSpawn.myObj.SetActive(true);
                }
            }
        }


        if (IsStatic)
        {
            UnityEngine.Random.seed = seed;
        }

        return poslen;

    }

    /// <summary>
    /// Finds the first taken primary quest in the loaded location. If it is an item collection that
    /// allows indication, MarkeredItems is replaced with the pickups for its target. In every other
    /// case the list is left as it was.
    /// </summary>
    public static void SetUpMarkers()
    {
        QuestTaskData qtask = null;

        foreach (QuestTaskData qt in GameClient.player.tasksManager.QuestTasks)
        {
            if (qt.IsTaken && qt.IsPrimaryQuest && qt.TakenLocationID == GameClient.player.LoadedLocationID)
            {
                qtask = qt;
                break;
            }
        }

        if (qtask != null)
        {
            if (qtask.Type == QuestTaskTypes.ItemCollection && !qtask.IsIndicationForbidden)
            {
                MarkeredItems = PickupObject.GetAllObjectsByID(qtask.TargetID);
            }
        }
    }






    /// <summary>
    /// Hides an already placed object and moves it from SpawnedObjects into DelayedActions as a
    /// pending show. ProcessDelayedActions shows it again once the player is not looking. myObj
    /// must be set.
    /// </summary>
    public static void DelayItemSpawn(StreamingObject sobj)
    {
        StreamingDelayedObject DelayedObject = new StreamingDelayedObject();

        sobj.myObj.SetActive(false);

        LockedTransforms.Add(sobj.myObj.transform);

        DelayedObject.position = sobj.myObj.transform.position;

        DelayedObject.obj = sobj;

        DelayedObject.ToDestroy = false;

        if (SpawnedObjects.Contains(sobj))
        {
            SpawnedObjects.Remove(sobj);
        }

        DelayedActions.Add(DelayedObject);
    }


    /// <summary>
    /// Only horizontal offsets count. An object is seen if it is closer than the distance or inside
    /// the view cone. With minSqrDist 400 and maxDot 0.7, an object 30 units straight ahead is seen
    /// (dot 1), one 30 units behind is not (dot -1), and one 10 units behind is seen because of the
    /// distance.
    /// </summary>
    static bool CheckIfVisibleByPlayer(Vector3 position, Transform player, float minSqrDist, float maxDot)
    {
        Vector3 posDir = position - player.position;

        posDir.y = 0;


        return (posDir.sqrMagnitude < minSqrDist || Vector3.Dot(posDir.normalized, player.forward) >= maxDot);
    }

    /// <summary>
    /// Expires objects in all three lists. isQuest handles only objects with a removal quest and
    /// removes those whose quest is reached. Otherwise it handles only the others and removes those
    /// with ShouldDestroy whose destroy day and hour have passed. Each removal releases its count.
    /// </summary>
    public static void RemoveStuff(int day, int time, bool isQuest = false)
    {

        Transform playerTrans = FPSPlayer.Instance.CachedTransform;

        int sTime = DayController.S.StartTime;

        for (int i = 0; i < SpawnedObjects.size; i++)
        {
            StreamingObject obj = SpawnedObjects[i];

            if ((isQuest && obj.RemovalQuestID < 0) || (!isQuest && obj.RemovalQuestID >= 0))
            {
                continue;
            }

            bool IsStatisfyBySome = false;

            if (isQuest)
            {
                IsStatisfyBySome = GameClient.player.PlayerData.IsQuestTakenOrCompleted(obj.RemovalQuestID);                
            }

            // Destroyed objects, reached quests and past days always go. On the destroy day
            // itself, an object goes when its hour has come and either that hour is at or after
            // the day start or the current time is at or before it. With StartTime 6 and
            // TimeToDestroy 4, time 5 removes the object and time 10 does not.
            if (obj.myObj == null || (isQuest && IsStatisfyBySome) ||
                (!isQuest &&
                    (obj.ShouldDestroy &&
                        (obj.DayToDestroy < day ||
                            (obj.DayToDestroy == day &&
                                obj.TimeToDestroy <= time
                                && (obj.TimeToDestroy >= sTime || time <= sTime))))))
            {
                RemoveCountedItem(obj);

                SpawnedObjects.RemoveAt(i);
                i--;

                // Objects that are gone, quest-removed, inactive or out of view are destroyed now.
                // Visible ones are locked and queued for a delayed destroy.
                if (obj.myObj == null || isQuest || !obj.myObj.activeSelf || !CheckIfVisibleByPlayer(obj.myObj.transform.position, playerTrans, obj.MinDisappearSqrDist, obj.MaxDotValue))
                {
                    if (obj.myObj != null)
                    {
                        GameObject.Destroy(obj.myObj);
                    }
                }
                else
                {
                    StreamingDelayedObject DelayedObject = new StreamingDelayedObject();

                    DelayedObject.obj = obj;
                    DelayedObject.position = obj.myObj.transform.position;

                    DelayedObject.ToDestroy = true;

                    DelayedActions.Add(DelayedObject);
                    LockedTransforms.Add(obj.myObj.transform);
                }

            }
        }

        for (int i = 0; i < DelayedActions.size; i++)
        {
            StreamingDelayedObject Delayed = DelayedActions[i];

            if ((isQuest && Delayed.obj.RemovalQuestID < 0) || (!isQuest && Delayed.obj.RemovalQuestID >= 0))
            {
                continue;
            }

            bool IsStatisfyBySome = false;

            if (isQuest)
            {
                IsStatisfyBySome = GameClient.player.PlayerData.IsQuestTakenOrCompleted(Delayed.obj.RemovalQuestID);
            }

            // Pending shows expire by the same quest and day rules, without the day-start clause.
            // Pending destroys are left for ProcessDelayedActions.
            if (!Delayed.ToDestroy && ((isQuest && IsStatisfyBySome) || 
                (!isQuest &&
                    (Delayed.obj.ShouldDestroy
                        && (Delayed.obj.DayToDestroy < day ||
                            (Delayed.obj.DayToDestroy == day
                                && Delayed.obj.TimeToDestroy <= time))))))
            {
                if (Delayed.obj.myObj != null)
                {
                    LockedTransforms.Remove(Delayed.obj.myObj.transform);
                    GameObject.Destroy(Delayed.obj.myObj);
                }

                RemoveCountedItem(Delayed.obj);

                DelayedActions.RemoveAt(i);
                i--;
            }
        }

        // Queued objects are not in the scene, so any template they hold is destroyed and their
        // counts are released.
        for (int i = 0; i < ObjectsToStream.size; i++)
        {
            StreamingObject obj = ObjectsToStream[i];

            if ((isQuest && obj.RemovalQuestID < 0) || (!isQuest && obj.RemovalQuestID >= 0))
            {
                continue;
            }

            bool IsStatisfyBySome = false;

            if (isQuest)
            {
                IsStatisfyBySome = GameClient.player.PlayerData.IsQuestTakenOrCompleted(obj.RemovalQuestID);

            }

            if ((isQuest && IsStatisfyBySome) ||
                (!isQuest &&
                    (obj.ShouldDestroy &&
                        (obj.DayToDestroy < day ||
                            (obj.DayToDestroy == day &&
                                obj.TimeToDestroy <= time)))))
            {
                if (obj.myObj != null)
                {
                    GameObject.Destroy(obj.myObj);
                }

                RemoveCountedItem(obj);

                ObjectsToStream.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Meant to be called repeatedly. It first drops spawned entries whose object was destroyed
    /// elsewhere, releasing their counts, which for monsters reports a kill. It then completes each
    /// delayed action once the player does not see its recorded position.
    /// </summary>
    public static void ProcessDelayedActions()
    {
        for (int i = 0; i < SpawnedObjects.Count; i++)
        {
            if (SpawnedObjects[i].myObj == null)
            {
                RemoveCountedItem(SpawnedObjects[i]);
                SpawnedObjects.RemoveAt(i);
                i--;
            }
        }

        Transform playerTrans = FPSPlayer.Instance.CachedTransform;
        for (int i = 0; i < DelayedActions.size; i++)
        {
            StreamingDelayedObject Delayed = DelayedActions[i];
            if (Delayed.ToDestroy)
            {
                if (Delayed.obj.myObj == null || !Delayed.obj.myObj.activeSelf || !CheckIfVisibleByPlayer(Delayed.position, playerTrans, Delayed.obj.MinDisappearSqrDist, Delayed.obj.MaxDotValue))
                {
                    if (Delayed.obj.myObj != null)
                    {
                        LockedTransforms.Remove(Delayed.obj.myObj.transform);
                        GameObject.Destroy(Delayed.obj.myObj);
                    }

                    DelayedActions.RemoveAt(i);
                    i--;
                }
                
            }
            else
            {
                // The object was destroyed while waiting, so null entries are cleared from
                // LockedTransforms and the action is dropped.
                if (Delayed.obj.myObj == null)
                {


                    while (LockedTransforms.Contains(null))
                    {
                        LockedTransforms.Remove(null);
                    }

                    

                    DelayedActions.RemoveAt(i);
                    i--;

                    continue;
                }

                // The visibility test uses the position recorded when the action was queued, not
                // the object's current position.
                if (!CheckIfVisibleByPlayer(Delayed.position, playerTrans, Delayed.obj.MinDisappearSqrDist, Delayed.obj.MaxDotValue))
                {
                    Delayed.obj.myObj.SetActive(true);

                    LockedTransforms.Remove(Delayed.obj.myObj.transform);

                    Delayed.obj.IsSpawned = true;

                    if (!Delayed.obj.NoSave)
                    {
                        SpawnedObjects.Add(Delayed.obj);
                    }

                    
                    DelayedActions.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Creates the template if needed, then places the object at pos and rot. It returns the placed
    /// GameObject, or null on failure. Anomalies and flying saucers are placed without ground
    /// checks. Every other object must pass RepositionIteration unless checkPosition is false or
    /// the object is forced.
    /// </summary>
    public static GameObject TryInstantiateStreamingOjbect(StreamingObject obj, Vector3 pos, Vector3 rot, bool checkPosition = true)
    {

        if (obj.myObj == null)
        {
            CreateObjectOnline(obj);
        }


        if (obj.myObj != null)
        {

            if (obj.type == ObjectType.ANOMALY)
            {
                RandomAnomalyGenerator anomGen = obj.myObj.GetComponent<RandomAnomalyGenerator>();
                CripplingAnomaly spAnom = obj.myObj.GetComponent<CripplingAnomaly>();

                // A component without a generator is handled as a moving anomaly. It roams a box
                // of Center plus or minus WHD/2 and starts at a random point in it.
                if (anomGen == null)
                {
                    MovingAnomaly mvAnom = (MovingAnomaly)spAnom;

                    mvAnom.Center = obj.Center;

                    Vector3 hwd = obj.WHD / 2;

                    mvAnom.LowBounds = mvAnom.Center - hwd;
                    mvAnom.HighBounds = mvAnom.Center + hwd;
                    mvAnom.ReCenter();
                    mvAnom.RandomizePosition();

                    obj.myObj.SetActive(true);
                }
                else
                {
                    anomGen.Center = obj.Center;
                    anomGen.HWD = obj.WHD / 2;
                    anomGen.CachedTransform.position = obj.Center;
                    anomGen.ReCenter();

                    obj.myObj.SetActive(true);
                }
            }
            else if (obj.type == ObjectType.PREFAB && obj.myObj.GetComponent<FlyingSaucer>() != null)
            {
                Quaternion rotation = Quaternion.Euler(rot);
                if (obj.myObj != null)
                {
                    // The candidate rotation is combined with the template's own rotation, so a
                    // tilted template keeps its tilt.
                    rotation *= obj.myObj.transform.rotation;
                }
                CompleteSpawn(obj, pos, rotation);

                obj.myObj.SetActive(true);
                LockedTransforms.Add(obj.myObj.transform);
            }
            else
            {
                if (!checkPosition || obj.JustSpawnItThere || RepositionIteration(ref pos, obj))
                {
                    Quaternion rotation = Quaternion.Euler(rot);
                    if (obj.myObj != null)
                    {
                        rotation *= obj.myObj.transform.rotation;
                    }  
                    CompleteSpawn(obj, pos, rotation);

                    RespawnableObject respOnj = obj.myObj.GetComponent<RespawnableObject>();

                    if (respOnj != null)
                    {
                        // RespawnableObject restores its defaults and is activated only if it is
                        // not disposed.
                        respOnj.OverrideDefaults();

                        if (!respOnj.IsDisposed)
                        {
                            respOnj.CachedGameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        obj.myObj.SetActive(true);
                    }
                }
                else
                {
                    // A failed placement clears myObj, so the null return signals failure and the
                    // next attempt reloads the template.
                    obj.myObj = null;                   
                }

            }
        }

        return obj.myObj;
    }


    /// <summary>
    /// Adds the cell even if it is already listed; UnloadChunk removes every matching entry.
    /// </summary>
    public static void LoadChunk(int x, int z)
    {
        ActiveChunks.Add(new TwoInts(x, z));
    }

    /// <summary>
    /// Pending shows whose recorded cell is this one are unlocked, marked spawned and tracked in
    /// SpawnedObjects immediately, without waiting for the player to look away. Then the cell is
    /// removed from ActiveChunks.
    /// </summary>
    public static void UnloadChunk(int x, int z)
    {
        for (int i = 0; i < DelayedActions.size; i++)
        {
            StreamingDelayedObject Delayed = DelayedActions[i];
            if (!Delayed.ToDestroy && Delayed.obj.myObj != null && Delayed.obj.Xs[0] == x && Delayed.obj.Zs[0] == z)
            {
                LockedTransforms.Remove(Delayed.obj.myObj.transform);

                Delayed.obj.IsSpawned = true;

                if (!Delayed.obj.NoSave)
                {
                    SpawnedObjects.Add(Delayed.obj);
                }
                DelayedActions.RemoveAt(i);
                i--;
            }
        }

		
		for (int i = 0; i < ActiveChunks.size; i ++)
		{
			TwoInts tmp = ActiveChunks.buffer[i];
			if (tmp.x == x && tmp.z == z)
			{
				ActiveChunks.RemoveAt(i);
				i--;
			}
		}
		

    }

    /// <summary>
    /// Drops entries whose object is gone or whose CharacterDamage hit points are at or below zero.
    /// Counts are not changed here. SaveScene uses this so dead characters are not saved.
    /// </summary>
    private static void ClearSpawnedObjects()
    {
        for (int i = 0; i < SpawnedObjects.size; i++)
        {
            if (SpawnedObjects[i].myObj == null)
            {
                SpawnedObjects.RemoveAt(i);
                i--;
            }
            else
            {
                CharacterDamage dmgScr = SpawnedObjects[i].myObj.GetComponent<CharacterDamage>();

                if (dmgScr != null && dmgScr.hitPoints <= 0)
                {
                    SpawnedObjects.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Resolves every pending action at once. Pending destroys are destroyed, and pending shows are
    /// unlocked, marked spawned and tracked, and then the queue is emptied.
    /// </summary>
    private static void FlushDelayedActions()
    {
        for (int i = 0; i < DelayedActions.size; i++)
        {
            StreamingDelayedObject Delayed = DelayedActions[i];
            if (Delayed.obj != null && Delayed.obj.myObj != null && Delayed.ToDestroy)
            {
                LockedTransforms.Remove(Delayed.obj.myObj.transform);
                GameObject.Destroy(Delayed.obj.myObj);
            }
            else if (Delayed.obj != null && Delayed.obj.myObj != null)
            {
                LockedTransforms.Remove(Delayed.obj.myObj.transform);

                Delayed.obj.IsSpawned = true;

                if (!Delayed.obj.NoSave)
                {
                    SpawnedObjects.Add(Delayed.obj);
                }
            }
        }

        DelayedActions.Clear();
    }


    /// <summary>
    /// Places at most one queued object whose candidate cell is (x, z) and returns true when it
    /// did. Callers repeat the call to place more, and the budget SpawnLimit stops it. Failed
    /// candidates are removed from all four parallel lists together so their indices stay aligned.
    /// An object with no candidates left is dropped and its count released.
    /// </summary>
    public static bool SpawnAt(int x, int z)
    {
        for (int i = 0; i < ObjectsToStream.size && SpawnLimit > 0; i++)
        {
            StreamingObject obja = ObjectsToStream[i];

            for (int c = 0; c < obja.Positions.Count && SpawnLimit > 0; c++)
            {
                if (x == obja.Xs[c] && z == obja.Zs[c])
                {


                    GameObject createdGO = TryInstantiateStreamingOjbect(obja, obja.Positions[c], obja.Rotations[c]);

                    if (createdGO != null)
                    {
                        SpawnLimit--;

                        // Clearing Positions marks that the queued candidates are used up.
                        obja.Positions.Clear();
                        createdGO.SetActive(true);


                        obja.IsSpawned = true;

                        ObjectsToStream.RemoveAt(i);

                        if (!obja.NoSave)
                        {
                            SpawnedObjects.Add(obja);
                        }
                        i--;
                        return true;
                    }
                    else
                    {
                        obja.Positions.RemoveAt(c);
                        obja.Rotations.RemoveAt(c);
                        obja.Xs.RemoveAt(c);
                        obja.Zs.RemoveAt(c);
                        c--;
                    }
                }
            }

            if (obja.Positions.Count == 0)
            {
                RemoveCountedItem(obja);
                ObjectsToStream.RemoveAt(i);
                i--;
            }

        }

        return false;
    }


    /// <summary>
    /// Removes queued and placed objects whose SpawnerID is not in spawnerIDs, destroying their
    /// GameObjects and releasing counts. Objects with SpawnerID -1, such as registered ones, are
    /// kept. With the list {3, 7}, an object from spawner 5 is removed and one from spawner 3
    /// stays.
    /// </summary>
    public static void RecheckObjects(List<int> spawnerIDs)
    {

        if (ObjectsToStream != null)
        {
            for (int i = 0; i < ObjectsToStream.Count; i++)
            {
                StreamingObject cObj = ObjectsToStream[i];

                if (cObj.SpawnerID >= 0)
                {
                    if (!spawnerIDs.Contains(cObj.SpawnerID))
                    {

                        if (cObj.myObj != null)
                        {
                            GameObject.Destroy(cObj.myObj);
                        }

                        RemoveCountedItem(cObj);

                        ObjectsToStream.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        for (int i = 0; i < SpawnedObjects.Count; i++)
        {
            StreamingObject cObj = SpawnedObjects[i];
            if (cObj.SpawnerID >= 0)
            {
                if (!spawnerIDs.Contains(cObj.SpawnerID))
                {
                    GameObject.Destroy(cObj.myObj);

                    RemoveCountedItem(cObj);
                    SpawnedObjects.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Empties all shared state and destroys every tracked object through DestroySelf. The counts
    /// are cleared directly and RemoveCountedItem is not called, so no monster kills are reported.
    /// </summary>
    public static void CompleteSpawnDestruction()
    {
        MarkeredItems.Clear();

        LockedTransforms.Clear();

        ActiveChunks.Clear();

        MonstersCounts.Clear();
        ItemsCounts.Clear();
        PrefabsCounts.Clear();

        for (int i = 0; i < SpawnedObjects.size; i++)
        {
            SpawnedObjects[i].DestroySelf();
        }
        SpawnedObjects.Clear();

        for (int i = 0; i < DelayedActions.size; i++)
        {
            StreamingDelayedObject obj = DelayedActions[i];
            if (obj.obj != null)
            {
                obj.obj.DestroySelf();                
            }
        }
        DelayedActions.Clear();

        for (int i = 0; i < ObjectsToStream.size; i++)
        {
            ObjectsToStream[i].DestroySelf();
        }
        ObjectsToStream.Clear();

    }
}
