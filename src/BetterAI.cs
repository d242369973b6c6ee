/*
 * Runs one enemy's behaviour. Awake checks the required components, builds one state object per
 * entry in UsedStates, starts at the first one and adds the mob to a static registry. Each frame,
 * Update feeds vision into aggression and runs the current state's Act; a different returned state
 * gets StateEnd on the old state and StateStart on the new one. Update then eases the animator
 * Speed and Rotation values toward targets set by MoveTowards and RotateTowards. Static queries
 * scan the registry for other systems. Dying goes through Die and then PlayDead; after that Update
 * only counts down BodyStayTime before destroying the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class BetterAI : CachedMonoBehaviour
{
    /// <summary>
    /// Backing value for State. Its default is counted into MobStatesCounter in Awake, before any
    /// setter call.
    /// </summary>
    private MobState mobState;

    /// <summary>
    /// Live number of mobs per MobState, indexed by the enum cast to int, so every MobState value
    /// must fall in 0..3. Awake adds one, the State setter moves one between slots, and OnDestroy
    /// removes one.
    /// </summary>
    public static int[] MobStatesCounter = new int[4];

    /// <summary>
    /// Setting the same value returns early, so the counters are not shifted and the helpers are
    /// not notified twice. Clicker is given both the old and the new value; Invisible and
    /// characterDamage run after the field changes and see only the new one.
    /// </summary>
    public MobState State
    {
        get
        {
            return this.mobState;
        }
        set
        {
            if (this.mobState == value)
            {
                return;
            }
            this.Clicker.StateChange(mobState, value);
            // Decrements the slot of the old state before the field is overwritten; the two
            // counter lines must stay on either side of the assignment.
            BetterAI.MobStatesCounter[(int)this.mobState]--;
            this.mobState = value;
            BetterAI.MobStatesCounter[(int)this.mobState]++;
            this.Invisible.StateChange(this.myTransform, this.mobState, this.isAttacking);
            this.characterDamage.onStateChange(this.mobState);
        }
    }

    public float Agression
    {
        get
        {
            return this.AgressionProperties.Agression;
        }
    }

    /// <summary>
    /// Reflects the flag from the most recent StartAttack. StopAttacking does not clear it, so it
    /// keeps describing the last attack type used.
    /// </summary>
    public bool IsRanged
    {
        get
        {
            return this.isRangeAttacking;
        }
    }

    public static Transform QTEMob = null;

    public bool HasDeathAnim;
    
    [NonSerialized]
    [HideInInspector]
    public List<AIHelpers.AIState> possibleStates = new List<AIHelpers.AIState>();

    /// <summary>
    /// The first entry also decides the Nightmare handling in Awake and PlayDead. An empty list
    /// makes Awake destroy the object.
    /// </summary>
    public List<AIHelpers.AIStateType> UsedStates = new List<AIHelpers.AIStateType>();

    public AIHelpers.AIAgressionController AgressionProperties = new AIHelpers.AIAgressionController();

    public AIHelpers.AIVisionController VisionProperties = new AIHelpers.AIVisionController();

    public AIHelpers.AIWanderingProperties WanderingProperties = new AIHelpers.AIWanderingProperties();

    public AIHelpers.AIUnrestProperties UnrestProperties = new AIHelpers.AIUnrestProperties();

    public AIHelpers.AISearchingProperties SearchingProperties = new AIHelpers.AISearchingProperties();

    public AIHelpers.AIAttackingProperties MeleeAttackingProperties = new AIHelpers.AIAttackingProperties();

    public AIHelpers.AIAttackingProperties RangedAttackingProperties = new AIHelpers.AIAttackingProperties();

    public AIHelpers.AIKitingProperties KitingProperties = new AIHelpers.AIKitingProperties();

    public AIHelpers.AINightmareProperties NightmareProperties = new AIHelpers.AINightmareProperties();

    public AIHelpers.AIFlyingProperties FlyingProperties = new AIHelpers.AIFlyingProperties();
    
    public AIHelpers.AIHolderProperties HolderProperties = new AIHelpers.AIHolderProperties();
    
    public AIHelpers.AIInvisibleControls Invisible = new AIHelpers.AIInvisibleControls();

    public AIHelpers.AIBlindControls Blind = new AIHelpers.AIBlindControls();

    public AIHelpers.AIClickerControls Clicker = new AIHelpers.AIClickerControls();

    public AIHelpers.AIKamikazeControls Kamikaze = new AIHelpers.AIKamikazeControls();

    public AIHelpers.AISpecialKickControls SpecialKick = new AIHelpers.AISpecialKickControls();

    /// <summary>
    /// Animator parameter hashes are computed once; the other triggers in this class are set by
    /// string name.
    /// </summary>
    private readonly static int StopAttack = Animator.StringToHash("StopAttack");
    private readonly static int Speed = Animator.StringToHash("Speed");
    private readonly static int Rotation = Animator.StringToHash("Rotation");
    private readonly static int PickStuff = Animator.StringToHash("PickStuff");
    private readonly static int Hit = Animator.StringToHash("Hit");

    [NonSerialized]
    [HideInInspector]
    public int MyMobType = -1;

    [NonSerialized]
    [HideInInspector]
    public bool WasJustHit;

    [NonSerialized]
    [HideInInspector]
    public CharacterDamage characterDamage;

    [NonSerialized]
    [HideInInspector]
    public NPCAttack npcAttack;

    [NonSerialized]
    [HideInInspector]
    public CharacterController characterController;

    [NonSerialized]
    [HideInInspector]
    public NavMeshAgent navMeshAgent;

    public bool ShowDebugData;

    /// <summary>
    /// Percent chance, compared against Random.Range(0, 100) in ProcessHit. The default of 30 plays
    /// the hit animation on about three hits in ten.
    /// </summary>
    public float HitAnimationChance = 30f;

    /// <summary>
    /// Seconds that a mob may stay measured as nearly still during MoveTowards before the move is
    /// abandoned and reported as finished.
    /// </summary>
    public float UnstuckCheckDelay = 3f;

    /// <summary>
    /// Counted down in Update once PlayDead has set isDead; the field itself is decremented, so it
    /// is not restored.
    /// </summary>
    public float BodyStayTime = 15f;

    public bool UseAStar;

    public bool AllignToSurface;

    /// <summary>
    /// True selects a sign-only turn with a speed falloff that reaches zero at 40 degrees. False
    /// selects a turn proportional to the angle with a cosine speed factor and target locking.
    /// </summary>
    public bool UseOldRotationSystem = true;

    public float RotationSpeed = 1f;

    public float MaxRotationVal = 1f;

    /// <summary>
    /// Multiplies the footstep timer while curSpeed is above 1. With the default period of 2π, one
    /// step sounds about every 0.33 s at full speed.
    /// </summary>
    public float StepSoundRunMultiplier = 19f;

    /// <summary>
    /// Walking multiplier. At animator speed 1 the timer gains 12 per second, so a step sounds
    /// about every 0.52 s; half speed halves the rate.
    /// </summary>
    public float StepSoundWalkMultiplier = 12f;

    public float FootstepsSoundPeriod = 6.2831855f;

    /// <summary>
    /// Minimum seconds between samples of the horizontal speed stored in curRealSqrSpeed.
    /// </summary>
    public float RealSpeedMeasureDelay = 0.03f;

    private Vector3 prevPos = Vector3.zero;

    [NonSerialized]
    [HideInInspector]
    public AudioSource audioSource;

    /// <summary>
    /// Overwritten on each MoveTowards call. Update uses it to ease curSpeed, and MoveTowards uses
    /// it for the braking-distance estimate.
    /// </summary>
    private float acceleration = 1f;

    private float rotationAcceleration = 1f;

    private Transform myTransform;

    private Animator myAnimator;

    public bool AdjustSpeed = true;

    [NonSerialized]
    [HideInInspector]
    public bool CantBeDeactivated;

    [NonSerialized]
    [HideInInspector]
    public Transform CurrentTarget;

    [NonSerialized]
    [HideInInspector]
    public int EnemyType;

    /// <summary>
    /// Hash of the layer-0 animator state. It is -1 until Awake reads it, and Update compares
    /// against it to detect a state change.
    /// </summary>
    private int curAnimState = -1;

    private AIHelpers.AIState currentState;
   
    private Action<float, float> pickupCallback;

    /// <summary>
    /// Last destination given to the NavMeshAgent; a differing position restarts pathing. It is
    /// reset to Vector3.zero on arrival, and LockTarget makes Update face it.
    /// </summary>
    private Vector3 savedDest;

    private Vector3 lookAt;

    private float prevTime;

    /// <summary>
    /// Animator Speed value that Update moves toward targetSpeed at up to acceleration per second.
    /// </summary>
    private float curSpeed;

    private float targetSpeed;

    /// <summary>
    /// Squared horizontal speed in units per second, measured from actual transform motion.
    /// MoveTowards reads it for stuck detection and braking.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public float curRealSqrSpeed;

    private float targetRotation;

    /// <summary>
    /// Eased toward targetRotation only in the UseAStar branch of Update; the other branch drives
    /// lastRotation instead.
    /// </summary>
    private float curRotation;

    private bool isRangeAttacking;

    private bool isAttacking;

    private bool bDead;

    private float curAnimLength;

    private float curAnimStartTime;

    /// <summary>
    /// Raised by Update when the layer-0 state hash changes; the animStateChanged getter consumes
    /// it.
    /// </summary>
    private bool _animStateChanged;

    private float lastRotation;

    /// <summary>
    /// While true, Update turns the transform each frame toward savedDest at its own height.
    /// </summary>
    private bool LockTarget;

    private float stepsTimer;

    public AnomalyTypes[] AnomalyResistances;

    /// <summary>
    /// Registry of every instance whose Awake finished. It is added to at the end of Awake and
    /// removed from in OnDestroy, and all static queries iterate it.
    /// </summary>
    private static BetterList<BetterAI> NPCsList = new BetterList<BetterAI>();

    /// <summary>
    /// Set by PlayDead and switches Update to the corpse countdown. bDead is set earlier, by Die,
    /// and is what the static queries filter on.
    /// </summary>
    private bool isDead;

    /// <summary>
    /// True when UsedStates contains Flying or Holder. Such mobs may lack a NavMeshAgent, and
    /// Update skips driving the animator Speed and Rotation for them.
    /// </summary>
    private bool noNavmeshOrAnimations;

    /// <summary>
    /// Set on the first disable, so OnEnable re-fires TakeOff only when coming back from a disable,
    /// not on first activation.
    /// </summary>
    private bool wasActive;

    private Action<float, float> OnDamageAction;

    private float LastDiff;

    /// <summary>
    /// These hold the inputs and result of the most recent MoveTowards arrival test.
    /// </summary>
    private bool sClose;

    private int sCorners;

    private float sSqrMag;

    private float sDistX;

    private float sDistY;

    /// <summary>
    /// Stuck-detection times: movementStart ends a 0.5 s grace period after a new destination, and
    /// movementStop is when the stillness timeout expires.
    /// </summary>
    private float movementStart;

    private float movementStop;

    /// <summary>
    /// Read-once flag: the first read after a state change returns true and clears it, so only one
    /// caller per animator state sees it. DamageEvent relies on this to invoke OnDamageAction once
    /// per attack animation.
    /// </summary>
    public bool animStateChanged
    {
        get
        {
            if (this._animStateChanged)
            {
                this._animStateChanged = false;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Forwards the sound to every registered mob, with no active or dead check.
    /// </summary>
    public static void OnHeardSound(HeardSoundData data)
    {
        for (int i = 0; i < NPCsList.size; ++i)
        {
            BetterAI ai = NPCsList.buffer[i];
            ai.AgressionProperties.HearSound(data);
        }
    }

    /// <summary>
    /// Only active, living, shown and non-disposed mobs that report IsAggressive count. The
    /// distance test is inclusive, and the loop returns on the first match.
    /// </summary>
    public static bool IsDangerousMobNearPlayer(float maxSquareDistance)
    {
        Vector3 playerPos = FPSPlayer.Instance.CachedTransform.position;
        for (int i = 0; i < NPCsList.size; ++i)
        {
            BetterAI ai = NPCsList.buffer[i];

            if (ai.myTransform == null || !ai.CachedGameObject.activeSelf || ai.bDead || !ai.Invisible.ShowStuff || ai.characterDamage == null || ai.characterDamage.IsDisposed || !ai.characterDamage.IsAggressive)
                continue;

            float sqrDist = (playerPos - ai.myTransform.position).sqrMagnitude;
            if (sqrDist <= maxSquareDistance)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Appends matches to rv without clearing it. Each offset is flattened to XZ, rotated by rot
    /// and divided by divider; for example, a mob 10 units along +X with an identity rot and
    /// divider 2 adds (5, 0). With showDisabled true, only a null transform or an unsupported ID
    /// excludes a mob.
    /// </summary>
    public static void GetCloseNPCS(Vector3 position, float sqrDistance, float divider, Quaternion rot, HashSet<int> supportedIdentifiers, bool showDisabled, ref BetterList<Vector2> rv)
    {
        for (int i = 0; i < NPCsList.size; ++i)
        {
            BetterAI ai = NPCsList.buffer[i];

            if (ai.myTransform == null || (!showDisabled && (!ai.CachedGameObject.activeSelf || ai.bDead || !ai.Invisible.ShowStuff || ai.characterDamage == null || ai.characterDamage.IsDisposed)) || !supportedIdentifiers.Contains(ai.characterDamage.ID))
                continue;

            Vector3 dif = ai.myTransform.position - position;
            dif.y = 0f;

            if (dif.sqrMagnitude <= sqrDistance)
            {
                dif = rot * dif;
                rv.Add(new Vector2(dif.x / divider, dif.z / divider));
            }
        }
    }

    /// <summary>
    /// Mobs qualify when their squared distance is below maxSqrDistance + 1; with max 100, a mob at
    /// 100.5 is still returned. Returns null if none qualifies. Mobs without a CharacterDamage are
    /// not excluded here.
    /// </summary>
    public static BetterAI GetClosestNPC(Vector3 position, float maxSqrDistance)
    {
        BetterAI closestAI = null;
        float closestSqrDistance = maxSqrDistance + 1f;
        for (int i = 0; i < NPCsList.size; ++i)
        {
            BetterAI ai = NPCsList.buffer[i];

            if (ai.myTransform == null || !ai.CachedGameObject.activeSelf || ai.bDead || !ai.Invisible.ShowStuff || (ai.characterDamage != null && ai.characterDamage.IsDisposed))
                continue;

            float sqrDist = (position - ai.myTransform.position).sqrMagnitude;
            if (sqrDist < closestSqrDistance)
            {
                closestSqrDistance = sqrDist;
                closestAI = ai;
            }
        }

        return closestAI;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals", Justification = "heh")]
    public static void GetNPCSNearPlayer(float maxSquareDistance, bool bIgnoreRanged, ref BetterList<NearbyMobData> npcsDataList)
    {
        Vector3 playerPos = FPSPlayer.Instance.CachedTransform.position; 
        for (int i = 0; i < NPCsList.size; ++i)
        {
            BetterAI ai = NPCsList.buffer[i];

            if (ai.myTransform == null || !ai.CachedGameObject.activeSelf || ai.bDead || !ai.Invisible.ShowStuff || bIgnoreRanged && ai.IsRanged || ai.characterDamage != null && ai.characterDamage.IsDisposed)
                continue;

            float sqrDist = (playerPos - ai.myTransform.position).sqrMagnitude;
            if (sqrDist <= maxSquareDistance)
                npcsDataList.Add(new NearbyMobData(ai.myTransform, ai.State, sqrDist, ai.VisionProperties.eyeHeight));
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals", Justification = "heh")]
    public static BetterAI GetClosestToPlayerVisibleNPC(float maxDistance, out float closestNPCSquareDistance)
    {
        Vector3 playerPos = FPSPlayer.Instance.CachedTransform.position;
        float height = FPSPlayer.Instance.Collision.height * 0.5f;
        float maxSqrDistance = maxDistance * maxDistance;
        playerPos += Vector3.up * height;
        // Layers whose hit blocks the line of sight.
        LayerMask seenMask = 1610617856;
        BetterAI closesAI = null;
        float closestSqrDistance = 0f;
        for (int i = 0; i < NPCsList.size; ++i)
        {
            BetterAI ai = NPCsList.buffer[i];

            if (ai.myTransform == null || !ai.CachedGameObject.activeSelf || ai.bDead || !ai.Invisible.ShowStuff || ai.characterDamage != null && ai.characterDamage.IsDisposed)
                continue;

            float sqrDist = (playerPos - ai.myTransform.position).sqrMagnitude;
            if (sqrDist > maxSqrDistance || sqrDist >= 25f && !ai.characterDamage.IsVisibleByPlayer)
                continue;

            RaycastHit hit;
            // Aim point at the vertical centre of the mob's CharacterController, measured along
            // the mob's own up axis.
            Vector3 point = ai.myTransform.position + ai.myTransform.up * (ai.characterController.height * 0.5f + ai.characterController.center.y);
            if (Physics.Linecast(playerPos, point, out hit, seenMask.value))
                continue;

            // The null test is needed because closestSqrDistance starts at 0, which no real
            // distance would beat.
            if (closesAI == null || sqrDist < closestSqrDistance)
            {
                closestSqrDistance = sqrDist;
                closesAI = ai;
            }
        }
        closestNPCSquareDistance = closestSqrDistance;
        return closesAI;
    }

    /// <summary>
    /// Appends world positions to positionsList without clearing it. showDisabled true keeps every
    /// mob that has a transform.
    /// </summary>
    public static void GetMiniMapNPCPositions(ref BetterList<Vector3> positionsList, bool showDisabled)
    {
        for (int i = 0; i < NPCsList.size; ++i)
        {
            BetterAI ai = NPCsList.buffer[i];

            if (ai.myTransform == null || !showDisabled && (!ai.CachedGameObject.activeSelf || ai.bDead || !ai.Invisible.ShowStuff || ai.characterDamage == null || ai.characterDamage.IsDisposed))
                continue;

            positionsList.Add(ai.myTransform.position);
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals", Justification = "heh")]
    public static void SplitAgression(float initAmount, float dist, Vector3 myPos, Vector3 position)
    {
        float maxSqDist = dist * dist;
        Vector3 pos = myPos;
        for (int i = 0; i < NPCsList.size; ++i)
        {
            BetterAI ai = NPCsList.buffer[i];

            if (ai == null || ai.myTransform == null || ai.myTransform.position == myPos || ai.characterDamage != null && ai.characterDamage.IsDisposed || MasterSpawner.S.AllTriggerableObjects.Contains(ai.CachedGameObject) || (ai.myTransform.position - pos).sqrMagnitude >= maxSqDist)
                continue;
            ai.AgressionProperties.GetSplittedAgression(initAmount, position);
        }
        AI.SplitAgression(initAmount, dist, myPos, position);
    }

    /// <summary>
    /// Unlike the queries above, it does not check Invisible.ShowStuff, so hidden mobs are passed
    /// to the action too.
    /// </summary>
    public static void ForeachActiveMob(Action<BetterAI> action)
    {
        for (int i = 0; i < NPCsList.size; ++i)
        {
            BetterAI ai = NPCsList.buffer[i];

            if (ai.myTransform == null || !ai.CachedGameObject.activeSelf || ai.bDead || ai.characterDamage != null && ai.characterDamage.IsDisposed)
                continue;

            action(ai);
        }
    }

    public bool IsResistantToAnomaly(AnomalyTypes anomalyType)
    {
        for (int i = 0; i < this.AnomalyResistances.Length; ++i)
        {
            AnomalyTypes type = this.AnomalyResistances[i];
            if (type == anomalyType)
                return true;
        }
        return false;
    }

    /// <summary>
    /// The counter increment comes first so the decrement in OnDestroy stays balanced even when a
    /// failed check below destroys the object. Each failed check destroys the object and returns
    /// before it is registered.
    /// </summary>
    private void Awake()
    {
        BetterAI.MobStatesCounter[(int)this.mobState]++;
        this.myAnimator = base.GetComponent<Animator>();
        if (this.myAnimator == null && this.UsedStates[0] != AIHelpers.AIStateType.Nightmare)
        {
            Debug.LogError(base.name + " has no Animator, so he is not an NPC");
            UnityEngine.Object.Destroy(this.CachedGameObject);
            return;
        }
        this.UseAStar = false;
        if (this.UsedStates.Count < 1)
        {
            Debug.LogError(base.name + " has no Possible AI States, so he does not exist");
            UnityEngine.Object.Destroy(this.CachedGameObject);
            return;
        }
        this.noNavmeshOrAnimations = this.UsedStates.Contains(AIHelpers.AIStateType.Flying) || this.UsedStates.Contains(AIHelpers.AIStateType.Holder);
        this.navMeshAgent = base.GetComponent<NavMeshAgent>();
        if (this.navMeshAgent == null && !this.noNavmeshOrAnimations)
        {
            Debug.LogError(base.name + " has no NavMeshAgent, so he is not an NPC");
            UnityEngine.Object.Destroy(this.CachedGameObject);
            return;
        }
        if (this.navMeshAgent != null)
        {
            // The agent only plans the path and gives steering targets; it neither moves nor
            // rotates the transform itself.
            this.navMeshAgent.updateRotation = false;
            this.navMeshAgent.updatePosition = false;
        }
        this.characterDamage = base.GetComponent<CharacterDamage>();
        if (this.characterDamage == null)
        {
            Debug.LogError(base.name + " has no character controller, so we will Coup De Grace him for you");
            UnityEngine.Object.Destroy(this.CachedGameObject);
            return;
        }
        this.npcAttack = base.GetComponent<NPCAttack>();
        if (this.npcAttack == null)
        {
            Debug.LogError(base.name + " has no npcAttack component, so here comes Miss guillotina");
            UnityEngine.Object.Destroy(this.CachedGameObject);
            return;
        }
        this.characterController = base.GetComponent<CharacterController>();
        this.audioSource = base.audio;
        // States are built in one pass and linked in a second, so each InitTransitions runs after
        // every state object exists.
        for (int i = 0; i < this.UsedStates.Count; ++i)
        {
            this.possibleStates.Add(AIHelpers.AIStateFactory.GetStateByType(this.UsedStates[i], this));
        }
        for (int j = 0; j < this.possibleStates.Count; ++j)
        {
            this.possibleStates[j].InitTransitions();
        }
        this.currentState = this.possibleStates[0];
        this.myTransform = this.CachedTransform;
        this.prevPos = this.myTransform.position;
        this.SpecialKick.Init(this);
        this.AgressionProperties.Init(this);
        this.VisionProperties.Init(this);
        if (this.myAnimator != null)
        {
            this.curAnimState = this.myAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
        }
        this.Clicker.Init(this);
        this.Blind.Init(this);
        // Registration is the last step, so a mob that failed validation never enters the static
        // queries.
        NPCsList.Add(this);
    }

    /// <summary>
    /// Places non-flying mobs on the navmesh. With no navmesh within 5 units, the object is
    /// destroyed; if the nearest point is more than about 0.71 units away (0.5 squared), the mob
    /// snaps there and is lifted by 0.3. The first state's StateStart then runs.
    /// </summary>
    public void Start()
    {
        this.Kamikaze.debuffsManager = this.npcAttack.debuffsManagerExplosion;
        if (this.navMeshAgent != null)
        {
            this.navMeshAgent.enabled = true;
        }
        // A random starting phase keeps mobs spawned together from stepping in unison.
        this.stepsTimer = Random.Range(0f, this.FootstepsSoundPeriod);
        if (!this.noNavmeshOrAnimations)
        {
            NavMeshHit hit;
            if (!NavMesh.SamplePosition(this.myTransform.position, out hit, 5f, int.MaxValue))
            {
                Debug.LogError("Monster spawned somewhere far away: " + base.name);
                UnityEngine.Object.Destroy(this.CachedGameObject);
            }
            else if ((hit.position - this.myTransform.position).sqrMagnitude > 0.5f)
            {
                this.myTransform.position = hit.position + Vector3.up * 0.3f;
            }
        }
        this.currentState.StateStart();
    }

    /// <summary>
    /// Corpses only count down BodyStayTime here. For living mobs, the order is: feed vision to
    /// aggression, detect animator state changes, run the state machine, ease the animator values,
    /// sample the real speed, apply LockTarget, then tick SpecialKick.
    /// </summary>
    public void Update()
    {
        if (this.isDead)
        {
            this.BodyStayTime -= Time.deltaTime;
            if (this.BodyStayTime <= 0f)
            {
                UnityEngine.Object.Destroy(this.CachedGameObject);
            }
            return;
        }
        this.AgressionProperties.ProcessVision(this.VisionProperties.CanSeePlayerTarget(), this.VisionProperties.LastSeenPosition);
        if (this.myAnimator != null)
        {
            AnimatorStateInfo info = this.myAnimator.GetCurrentAnimatorStateInfo(0);
            int hashCode = info.nameHash;
            if (hashCode != this.curAnimState)
            {
                this.curAnimState = hashCode;
                this._animStateChanged = true;
                // The start time and length are passed to the damage and pickup callbacks so they
                // can time their effects.
                this.curAnimStartTime = Time.time;
                this.curAnimLength = info.length;
            }
        }
        AIHelpers.AIState nextState = this.currentState.Act();
        if (nextState != this.currentState)
        {
            this.currentState.StateEnd();
            this.currentState = nextState;
            this.currentState.StateStart();
        }
        if (this.myAnimator != null && !this.noNavmeshOrAnimations)
        {
            float diff = this.targetSpeed - this.curSpeed;
            float absDiff = Mathf.Abs(diff);
            if (absDiff > 0.01f)
            {
                // Moves at most acceleration × deltaTime per frame without overshooting. From 0
                // toward 1 with acceleration 2 and a 0.1 s frame, curSpeed becomes 0.2.
                this.curSpeed += Mathf.Min(absDiff, this.acceleration * Time.deltaTime) * Mathf.Sign(diff);
                this.myAnimator.SetFloat(Speed, this.curSpeed);
            }
            if (this.UseAStar)
            {
                diff = this.targetRotation - this.curRotation;
                absDiff = Mathf.Abs(diff);
                if (absDiff > 0.01f)
                {
                    // Faster movement turns more slowly: the rate is 5 per second at speed 0 and 1
                    // at speed 2.
                    this.rotationAcceleration = 5f - (this.curSpeed * 4f / 2f);
                    this.curRotation += Mathf.Min(absDiff, this.rotationAcceleration * Time.deltaTime) * Mathf.Sign(diff);
                    this.myAnimator.SetFloat(Rotation, this.curRotation);
                }
            }
            else
            {
                // A target of smaller magnitude than curRotation is applied at once. Otherwise
                // lastRotation ramps toward the target at RotationSpeed per second; with speed 1
                // and a 0.1 s frame, it goes from 0 to 0.1 toward 0.5.
                if (Mathf.Abs(this.targetRotation) < Mathf.Abs(this.curRotation))
                {
                    this.lastRotation = this.targetRotation;
                }
                else if (this.targetRotation < 0f)
                {
                    this.lastRotation = Mathf.Max(this.targetRotation, this.lastRotation - this.RotationSpeed * Time.deltaTime);
                }
                else
                {
                    this.lastRotation = Mathf.Min(this.targetRotation, this.lastRotation + this.RotationSpeed * Time.deltaTime);
                }
                this.myAnimator.SetFloat(Rotation, this.lastRotation);
            }

            if (Time.time - prevTime > RealSpeedMeasureDelay)
            {
                float dt = Time.time - prevTime;
                Vector3 velMagnitude = myTransform.position - prevPos;
                velMagnitude.y = 0f;
                // Divides the squared horizontal displacement by the squared interval. Moving 0.06
                // units in 0.03 s gives a speed of 2 and stores 4.
                curRealSqrSpeed = velMagnitude.sqrMagnitude / (dt * dt);
                prevPos = myTransform.position;
                prevTime = Time.time;
            }
        }
        if (this.LockTarget)
        {
            Vector3 lookPos = savedDest;
            lookPos.y = this.myTransform.position.y;
            this.myTransform.LookAt(lookPos);
        }
        this.SpecialKick.Update();
    }

    /// <summary>
    /// Footstep timing is skipped while time is paused. The idle sound ticks every frame, and
    /// surface alignment is skipped during attacks.
    /// </summary>
    public void LateUpdate()
    {
        if (Time.timeScale > 0f && Time.deltaTime > 0f && this.npcAttack.DirtSteps.Length > 0)
        {
            float mul = (this.curSpeed > 1f) ? this.StepSoundRunMultiplier : this.StepSoundWalkMultiplier;
            float fakeSpeed = Mathf.Clamp01(this.curSpeed);
            this.stepsTimer += mul * fakeSpeed * Time.deltaTime;
            // Subtracting the period rather than resetting keeps the leftover progress, so step
            // spacing stays even.
            if (this.stepsTimer > this.FootstepsSoundPeriod && (this.curSpeed > 0.01 || this.targetSpeed > 0.01f || this.curRotation > 0.01f))
            {
                this.stepsTimer -= this.FootstepsSoundPeriod;
                this.npcAttack.PlayStepSound();
            }
        }
        this.npcAttack.IdleSoundTick();
        if (this.AllignToSurface && !this.isAttacking)
        {
            AllignRotation();
        }
    }

    private void OnEnable()
    {
        if (this.wasActive && this.currentState.Type == AIHelpers.AIStateType.Flying)
        {
            this.SetTrigger("TakeOff", true);
        }
    }

    /// <summary>
    /// Forces Idle while disabled, so the per-state counters and the helper controls treat inactive
    /// mobs as idle.
    /// </summary>
    private void OnDisable()
    {
        this.State = MobState.Idle;
        this.wasActive = true;
    }

    public void SpecialKickActive(bool activated, Action callback)
    {
        if (HUD.Instance != null)
        {
            HUD.Instance.OnMobKickStateChange(this.CachedTransform, activated, callback);
        }
    }

    private void SetSpeed(float speed)
    {
        this.targetSpeed = speed;
    }

    /// <summary>
    /// Returns the signed yaw difference in degrees from the current facing to the target, wrapped
    /// by DeltaAngle into the range -180 to 180; positive means the target is toward +X of the
    /// facing. For a mob facing +Z with the target along +X, the result is 90. Differences within 3
    /// degrees return 0 as a dead zone. LastDiff keeps the raw value.
    /// </summary>
    public float CheckRotation(Vector3 position)
    {
        Vector3 dif = position - myTransform.position;
        // This is yaw in degrees, measured from +Z toward +X.
        float angle = Mathf.Atan2(dif.x, dif.z) * Mathf.Rad2Deg;
        float myAngle = Mathf.Atan2(myTransform.forward.x, myTransform.forward.z) * Mathf.Rad2Deg;
        float angleDiff = Mathf.DeltaAngle(myAngle, angle);
        this.LastDiff = angleDiff;
        if (Mathf.Abs(angleDiff) <= 3f)
        {
            return 0f;
        }
        return angleDiff;
    }

    private void SetRotation(float trg)
    {
        this.targetRotation = trg;
    }

    /// <summary>
    /// Sets the turn target and returns a 0 to 1 speed factor. Within the dead zone it snaps with
    /// LookAt and returns 1. The old system turns at ±1 and scales speed by 1 − |angle|/40, so 20°
    /// gives 0.5 and anything past 40° gives 0. The new system uses angle × MaxRotationVal / 180
    /// and the clamped cosine, so 60° gives 0.5 and anything past 90° gives 0.
    /// </summary>
    public float RotateTowards(Vector3 position, float sqrDist)
    {
        float angle = this.CheckRotation(position);
        if (angle == 0f)
        {
            if (this.UseAStar)
            {
                this.SetRotation(0f);
            }
            else
            {
                this.myAnimator.SetFloat(Rotation, 0f);
            }
            this.myTransform.LookAt(position);
            this.lastRotation = 0f;
            return 1f;
        }
        float rot = 0f;
        if (this.UseOldRotationSystem)
        {
            rot = Mathf.Sign(angle);
        }
        else
        {
            rot = angle * this.MaxRotationVal / 180f;
        }
        this.targetRotation = rot;
        if (this.UseOldRotationSystem)
        {
            if (Mathf.Abs(angle) > 40f)
            {
                return 0f;
            }
            return 1f - Mathf.Abs(angle) / 40f;
        }
        else
        {
            return Mathf.Clamp01(Mathf.Cos(angle * Mathf.Deg2Rad));
        }
    }

    /// <summary>
    /// Casts down up to 10 units from just above the feet. On a hit, it rotates a fraction of the
    /// way, 8 × deltaTime per frame, from the current up vector toward the ground normal.
    /// </summary>
    private void AllignRotation()
    {
        RaycastHit hitInfo;
        Vector3 pos = myTransform.position;
        LayerMask mask = 5120;
        pos.y += 0.1f;
        if (Physics.Raycast(pos, -Vector3.up, out hitInfo, 10f, mask.value))
        {
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.FromToRotation(myTransform.up, hitInfo.normal) * myTransform.rotation, 8f * Time.deltaTime);
        }
    }

    /// <summary>
    /// Returns true when the mob has arrived and faces the target, or when stuck detection gives
    /// up; false while still moving or turning. Call it every frame with the same position, because
    /// changing the position restarts pathing and the 0.5 s grace period.
    /// </summary>
    public bool MoveTowards(Vector3 position, float acceleration, float maxSpeed, float stoppingDistance, bool adjustSpeed, bool rotationMatters = true)
    {
        this.acceleration = acceleration;
        bool result = true;
        this.LockTarget = false;
        if (position != this.savedDest)
        {
            this.navMeshAgent.stoppingDistance = stoppingDistance;
            this.navMeshAgent.SetDestination(position);
            this.savedDest = position;
            movementStart = Time.time + 0.5f;
            movementStop = 0f;
        }
        // After the grace period, a measured speed below about 0.32 (0.1 squared) arms a timer of
        // UnstuckCheckDelay seconds. If the mob is still that slow when the timer expires, it
        // stops and reports done. With both times reset to 0, later slow calls to the same
        // destination return true at once.
        if (movementStart < Time.time && curRealSqrSpeed < 0.1f)
        {
            if (movementStop < movementStart)
            {
                movementStop = Time.time + UnstuckCheckDelay;
            }
            else if (Time.time > movementStop)
            {
                SetSpeed(0f);
                SetRotation(0f);
                movementStart = 0f;
                movementStop = 0f;
                curRotation = 0f;
                targetRotation = 0f;
                return true;
            }
        }
        int cornerCount = this.navMeshAgent.path.corners.Length;
        if (cornerCount > 0 && !this.navMeshAgent.pathPending)
        {
            // Aims at the path's last corner instead of the requested point, so a partial path
            // ends where the agent can reach.
            position = this.navMeshAgent.path.corners[cornerCount - 1];
        }
        Vector3 steering = this.navMeshAgent.steeringTarget;
        float realStopDist = stoppingDistance;
        if (adjustSpeed && steering == position)
        {
            // Extends the stop distance by a braking estimate when heading for the final point.
            // With a real speed of 2, curSpeed 1 and acceleration 2, it adds 0.5.
            realStopDist += Mathf.Sqrt(curRealSqrSpeed) * curSpeed / (2f * acceleration);
        }

        Vector3 dir = position - this.myTransform.position;
        dir.y = 0f;
        float sqrMag = dir.sqrMagnitude;
        // Arrival means either no path corners, or being within the extended stop distance
        // horizontally while the steering target is within stoppingDistance of the end on both X
        // and Z.
        bool condition = cornerCount == 0 || (sqrMag < (realStopDist * realStopDist) && (Mathf.Abs(steering.x - position.x) < stoppingDistance && Mathf.Abs(steering.z - position.z) < stoppingDistance));
        sClose = condition;
        sCorners = cornerCount;
        sSqrMag = sqrMag;
        sDistX = Mathf.Abs(steering.x - position.x);
        sDistY = Mathf.Abs(steering.z - position.z);
        steering.y = this.myTransform.position.y;
        // On arrival, speed is set to zero (and snapped immediately when adjustSpeed is false) and
        // the mob turns toward the steering point. It reports done only once facing within 3
        // degrees, unless rotationMatters is false. Clearing savedDest makes the next call
        // re-issue the destination.
        if (result && condition)
        {
            if (!adjustSpeed)
            {
                this.curSpeed = 0f;
                this.myAnimator.SetFloat(Speed, 0f);
            }
            SetSpeed(0f);
            this.RotateTowards(steering, sqrMag);
            if (!rotationMatters || CheckRotation(position) == 0f)
            {
                this.LockTarget = !this.UseOldRotationSystem;
                this.savedDest = Vector3.zero;
                this.curRotation = 0f;
                this.targetRotation = 0f;
                return true;
            }
            return false;
        }
        
        if (this.UseOldRotationSystem)
        {
            // The old system also slows near the end. With realStopDist 1 and a squared distance
            // of 1.5, the factor is 0.5; at a squared distance of 2 or more it is 1.
            SetSpeed(this.RotateTowards(steering, sqrMag) * maxSpeed * Mathf.Clamp01((sqrMag - realStopDist) / realStopDist));
        }
        else
        {
            SetSpeed(this.RotateTowards(steering, sqrMag) * maxSpeed);
        }
        return false;
    }

    /// <summary>
    /// Fires a trigger named from the attack kind and number; num 2 gives "Attack2" or
    /// "RangedAttack2". StopAttack is cleared first, and the callback is kept for DamageEvent.
    /// </summary>
    public void StartAttack(int num, bool isRangedAttack, Action<float, float> callback)
    {
        isAttacking = true;
        this.OnDamageAction = callback;
        this.LockTarget = !this.UseOldRotationSystem;
        this.isRangeAttacking = isRangedAttack;
        this.myAnimator.SetBool(StopAttack, false);
        if (!isRangedAttack)
        {
            myAnimator.SetTrigger("Attack" + num.ToString());
        }
        else
        {
            myAnimator.SetTrigger("RangedAttack" + num.ToString());
        }
        this.Invisible.StateChange(this.myTransform, this.mobState, isAttacking);
    }

    /// <summary>
    /// True fires the named trigger; false sets a bool parameter of that name to false.
    /// </summary>
    public void SetTrigger(string triggerName, bool val = true)
    {
        if (val)
        {
            this.myAnimator.SetTrigger(triggerName);
        }
        else
        {
            this.myAnimator.SetBool(triggerName, val);
        }
    }

    /// <summary>
    /// Stores the callback and fires the pickup animation. PickEvent later passes the callback the
    /// current animator state's start time and length.
    /// </summary>
    public void PickUp(Action<float, float> callback)
    {
        this.pickupCallback = callback;
        this.myAnimator.SetTrigger(PickStuff);
    }

    public void PickEvent()
    {
        if (this.pickupCallback != null)
        {
            this.pickupCallback(this.curAnimStartTime, this.curAnimLength);
        }
    }

    /// <summary>
    /// Acts only while State is Attacking; otherwise it ends the attack. Kamikaze handling takes
    /// precedence. When it does not apply, the special kick runs, the damage callback fires once
    /// per new animator state, and NPCAttack fires.
    /// </summary>
    public void DamageEvent(float mod)
    {
        if (this.State == MobState.Attacking)
        {
            if (!this.Kamikaze.ProcessAttack(this.characterDamage, this.CachedTransform.position + Vector3.up * this.VisionProperties.eyeHeight / 2f, false))
            {
                this.SpecialKick.ProcessAttack();
                if (this.animStateChanged && this.OnDamageAction != null)
                {
                    this.OnDamageAction(this.curAnimStartTime, this.curAnimLength);
                }
                this.npcAttack.FireDirect(this.isRangeAttacking, mod);
            }
        }
        else
        {
            this.StopAttacking();
        }
    }

    public void SetMovingAttack(int num)
    {
        myAnimator.SetTrigger("MovingAttack" + num.ToString());
    }

    public void StopAttacking()
    {
        this.myAnimator.SetTrigger(StopAttack);
        this.isAttacking = false;
        this.Invisible.StateChange(this.myTransform, this.mobState, isAttacking);
    }

    public void ProcessHit(Transform trans, bool bAttackedByPlayer)
    {
        // A null source always plays the hit reaction; otherwise it plays with HitAnimationChance
        // percent odds.
        if (trans == null || this.HitAnimationChance > Random.Range(0f, 100f))
        {
            this.myAnimator.SetTrigger(Hit);
        }
        this.AgressionProperties.WasHit(bAttackedByPlayer);
        this.WasJustHit = true;
    }

    public void ProcessSpecialHit(bool specialAnimation)
    {
        if (specialAnimation)
        {
            this.myAnimator.SetTrigger("SpecialHit");
        }
        else
        {
            this.myAnimator.SetTrigger(Hit);
        }
    }

    public void ProcessDamaging(float amount)
    {
        if (this.currentState != null)
        {
            this.currentState.ProcessDamaging(amount);
        }
    }

    /// <summary>
    /// Marks the mob dead for the static queries and resets it to Idle. A flying mob returns false
    /// and passes characterDamage.Die to its state to call later; other mobs run their kick,
    /// kamikaze and holder death handling and return true.
    /// </summary>
    public bool Die()
    {
        this.bDead = true;
        this.State = MobState.Idle;
        if (this.currentState.Type == AIHelpers.AIStateType.Flying)
        {
            ((AIHelpers.AIFlyingState)this.currentState).Die(this.characterDamage.Die);
            return false;
        }
        else
        {
            if (this.SpecialKick.UseSpecialKick)
            {
                this.SpecialKickActive(false, this.SpecialKick.KickMe);
            }
            this.Kamikaze.ProcessAttack(this.characterDamage, this.CachedTransform.position + Vector3.up * this.VisionProperties.eyeHeight / 2f, true);
            if (this.currentState.Type == AIHelpers.AIStateType.Holder)
            {
                ((AIHelpers.AIHolderState)this.currentState).Die();
            }
        }
        return true;
    }

    /// <summary>
    /// Nightmare mobs are destroyed at once. Others freeze any rigidbody, stop moving and set
    /// isDead so that Update starts the BodyStayTime countdown; the death animation plays only if
    /// HasDeathAnim is set.
    /// </summary>
    public void PlayDead()
    {
        if (this.characterController != null)
        {
            this.characterController.enabled = false;
        }
        if (this.UsedStates[0] == AIHelpers.AIStateType.Nightmare)
        {
            UnityEngine.Object.Destroy(this.CachedGameObject);
            return;
        }
        Rigidbody rb = base.rigidbody;
        if (rb != null)
        {
            rb.isKinematic = true;
            rb.constraints = RigidbodyConstraints.FreezeAll;
        }
        this.StopMoving();
        this.isDead = true;
        if (this.HasDeathAnim)
        {
            this.myAnimator.SetTrigger("Die");
        }
    }

    public void StartListening()
    {
        this.myAnimator.SetTrigger("Listen");
    }

    public void SetUnrest(bool val)
    {
        this.myAnimator.SetBool("Unrest", val);
    }

    /// <summary>
    /// Removes the count for whatever state the mob is in at destruction; the setter keeps that
    /// slot accurate.
    /// </summary>
    public void OnDestroy()
    {
        NPCsList.Remove(this);
        BetterAI.MobStatesCounter[(int)this.mobState]--;
    }

    /// <summary>
    /// The old system keeps curSpeed so Update eases the animation down to zero. The new system
    /// zeroes the animator Speed at once, except for mobs without navmesh or animations.
    /// </summary>
    public void StopMoving()
    {
        this.SetSpeed(0f);
        if (!this.UseOldRotationSystem)
        {
            if (!this.noNavmeshOrAnimations)
            {
                this.myAnimator.SetFloat(Speed, 0f);
            }
            this.curSpeed = 0f;
        }
        if (this.UseAStar)
        {
            this.SetRotation(0f);
        }
        else if (!this.noNavmeshOrAnimations)
        {
            this.myAnimator.SetFloat(Rotation, 0f);
        }
        this.lastRotation = 0f;
    }

    /// <summary>
    /// Casts down from 300 units above the target point over 800 units, so ground from 300 above to
    /// 500 below the given height is found. Without a hit, the given y is kept.
    /// </summary>
    public void WarpTo(Vector3 pos, Quaternion rot)
    {
        RaycastHit hitInfo;
        if (Physics.Raycast(pos + Vector3.up * 300f, Vector3.down, out hitInfo, 800f, 5120))
        {
            pos.y = hitInfo.point.y;
        }
        this.myTransform.position = pos;
        this.myTransform.rotation = rot;
    }

    public float SqrDistToPlayer { get { return (FPSPlayer.Instance.CachedTransform.position - this.CachedTransform.position).sqrMagnitude; } }
}
