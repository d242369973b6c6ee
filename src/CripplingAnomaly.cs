/*
 * Runs trigger-volume hazards that grow and shrink along animation curves, track the player and
 * NPCs standing inside, and periodically apply debuffs scaled by distance and growth; two
 * int-keyed data singletons share the file. Every CripplingAnomaly joins static registries in
 * Awake and leaves them in OnDestroy, so the static queries (nearest anomaly, sound broadcast, NPC
 * death, lookup by type) see all live instances. OnTriggerEnter records victims, Update runs Grow,
 * then MoveMe, then refreshes each victim once per DebuffsRefreshPeriod, and OnTriggerExit drops
 * the victim and ends its lasting debuffs. An applied debuff can start a cooldown, during which
 * Grow winds the growth curve back and no debuffs are applied.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Debuffs;
using Shared;

public class CripplingAnomaly : CachedMonoBehaviour
{
    /// <summary>
    /// Read in Awake and OnDestroy to pick the registry list and entry counter, so it must not
    /// change in between.
    /// </summary>
    public AnomalyTypes Type = AnomalyTypes.GRAVI;
    /// <summary>
    /// TargetsLimit is checked only for the immediate application in OnTriggerEnter; Update
    /// refreshes every victim regardless.
    /// </summary>
    public bool UseTargetsLimit;
    public int TargetsLimit = 1;
    /// <summary>
    /// Update applies nothing while fewer victims than this are inside.
    /// </summary>
    public int MinTargetsToAct = 1;
    /// <summary>
    /// When set at Awake, a sound listener is created and Update applies debuffs only while its
    /// agressionLevel is at least agressionLimit.
    /// </summary>
    public bool reactOnSound;
	public float soundTimeMod = 0.1f;
    public float agressionLimit = 7f;
	/// <summary>
	/// Growth time is seconds since LastCooldownTime divided by TimeMod, so TimeMod 600 makes one
	/// curve unit last 600 seconds; the curve output is clamped to 0..1 before ScaleModCurve and
	/// DamageModCurve turn it into a scale factor and a damage multiplier.
	/// </summary>
	public bool GrowOverTime = true;
	public AnimationCurve GrowCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	public WrapMode GrowPostWrapMode = WrapMode.PingPong;
	public float TimeMod = 600.0f;
	public AnimationCurve ScaleModCurve = AnimationCurve.Linear(0f, 1f, 1f, 2f);
	public AnimationCurve DamageModCurve = AnimationCurve.Linear(0f, 1f, 1f, 2f);
	public bool UseCooldown = true;
	public float CooldownTime = 2.0f;
	/// <summary>
	/// A screw nut starts the cooldown only when DamageEffect is also assigned.
	/// </summary>
	public bool CooldownOnScrewNut = false;
    
	/// <summary>
	/// Such anomalies feed RadiationFactor in GetNearestAnomalySqrDistance.
	/// </summary>
	public bool UseRadiationEffect = false;
	public GameObject Effect;
	public BoxCollider Collision;
	public ParticleSystem DamageEffect;
	public float damageEffectLength;
	/// <summary>
	/// An undetectable anomaly is never returned as nearest but still adds to radiation.
	/// </summary>
	public bool IsDetectable = true;

	private AnomalyPassiveVisuals myPassiveVisuals;

	private bool usePassiveVisuals = false;

	public AudioSource AnomalyAudioSource;
	public AudioSource PlayerDamageAudioSource;
    /// <summary>
    /// When true, every debuff type takes the one-shot path in RefreshEffects instead of being kept
    /// as a lasting debuff.
    /// </summary>
    public bool EffectsEndInAnomaly = false;

	[SerializeField]
    [HideInInspector]
	public float DebuffsRefreshPeriod = 1f;
	[SerializeField]
	[HideInInspector]
	public bool ApplyOnEnter = false;
	/// <summary>
	/// Order matters: lasting debuffs are matched to victim slots by their position among the
	/// non-skipped, non-one-shot entries.
	/// </summary>
	[SerializeField]
    [HideInInspector]
	public List<AllDebuffCurvyParameters> possibleDebuffs = new List<AllDebuffCurvyParameters>();
	[SerializeField]
    [HideInInspector]
	public int amountOfDebuffs = 0;

	protected Vector3 myOrigScale;
	protected Vector3 myOrigPosition;
	/// <summary>
	/// Last DamageModCurve value; it is updated only outside cooldown and multiplies debuff damage
	/// and the damage effect's size and emission.
	/// </summary>
	private float DamageGrowCoeff;
	/// <summary>
	/// Origin of growth time; Awake sets a random negative offset and cooldown end resets it to the
	/// current time.
	/// </summary>
	private float LastCooldownTime;
	/// <summary>
	/// Zero means the current cooldown has not been set up yet; otherwise the amount
	/// CurrentCooldown drops per second.
	/// </summary>
	private float CooldownStep;
	private float CurrentCooldown;

    [HideInInspector]
	public bool onCooldown = false;

    /// <summary>
    /// Radius in world units, rescaled by ApplyGrowth; victim distances are divided by it so 1
    /// marks the edge.
    /// </summary>
    [HideInInspector]
    public float mySize = 0;
    private float myOrigSize = 0;

	/// <summary>
	/// One entry per player or NPC currently inside, each carrying the lasting debuffs this anomaly
	/// gave it.
	/// </summary>
	private BetterList<AnomalyVictimData> victimsList = new BetterList<AnomalyVictimData>();

    // static movable stuff

    private static BetterList<CripplingAnomaly> anomaliesList = new BetterList<CripplingAnomaly>();

    /// <summary>
    /// Type to live instances, split by IsMovingAnomaly; a list is removed once empty, so lookups
    /// give null rather than an empty list.
    /// </summary>
    private static Dictionary<AnomalyTypes, List<CripplingAnomaly>> anomaliesMap = new Dictionary<AnomalyTypes, List<CripplingAnomaly>>();
    private static Dictionary<AnomalyTypes, List<CripplingAnomaly>> movingAnomaliesMap = new Dictionary<AnomalyTypes, List<CripplingAnomaly>>();

    /// <summary>
    /// Player enters minus exits per type, indexed by the enum's integer value, so AnomalyTypes
    /// values must run from 0 without gaps.
    /// </summary>
    private static int[] enteredTypedAnomalies = new int[System.Enum.GetValues(typeof(AnomalyTypes)).Length];
    private static int[] enteredTypedMovingAnomalies = new int[System.Enum.GetValues(typeof(AnomalyTypes)).Length];

    private static int noiseShaderPropertyID = -1;

    /// <summary>
    /// Stays -1 until the nearest-anomaly query first writes a value, which is then between 0 and
    /// 1.
    /// </summary>
    private static float radiationFactor = -1f;
    public static float RadiationFactor
    {
        get { return radiationFactor; }
        set
        {
            if (value != radiationFactor)
            {
                radiationFactor = value;
            }
        }
    }

    // used for informer/detector icon display
    public static float GetNearestAnomalySqrDistance(Vector3 fromPosition, float maxDistance, bool bRadioactiveOnly, out CripplingAnomaly nearestAnomaly, bool updateRadiation = true)
    {
        // The value tracked is the distance to an anomaly's edge, not a squared one;
        // float.MaxValue comes back when no detectable anomaly exists.
        float minSqrDistance = float.MaxValue;
        nearestAnomaly = null;
        float temprad = 0f;
        for (int i = 0; i < anomaliesList.size; i++)
        {
            CripplingAnomaly anom = anomaliesList[i];
            if (bRadioactiveOnly && anom.Type != AnomalyTypes.RADIATION) { continue; }
            // so we won't detect anomaly if the player is not on the same level
            fromPosition.y = anom.CachedTransform.position.y;
            // Distance to the edge, clamped to 0 inside: 12 units from the centre with mySize 5
            // gives 7.
            float tempMag = Mathf.Max((fromPosition - anom.CachedTransform.position).magnitude - anom.mySize, 0f);
            if (anom.UseRadiationEffect && !FPSPlayer.Instance.IsDead && tempMag < maxDistance)
            {
                // Each radiating anomaly in range adds one minus its normalized edge distance:
                // maxDistance 10 and edge distance 7 add 0.3, and the sum is capped at 1 below.
                temprad += 1 - tempMag / maxDistance;
            }
            if (!anom.IsDetectable) continue;
            if (tempMag < minSqrDistance)
            {
                minSqrDistance = tempMag;
                nearestAnomaly = anom;
            }
        }
        // Without a detectable anomaly found, or with updateRadiation false, RadiationFactor keeps
        // its last value.
        if (nearestAnomaly != null && updateRadiation)
        {
            if (temprad > 1) temprad = 1;
            RadiationFactor = temprad;
        }
        return minSqrDistance;
    }

    /// <summary>
    /// Lets every instance forget a dead NPC so it is not refreshed later.
    /// </summary>
    public static void OnNPCDeath(GameObject go)
    {
        for (int i = 0; i < anomaliesList.size; i++)
        {
            CripplingAnomaly anom = anomaliesList[i];
            anom.EnemyDied(go);
        }
    }

    /// <summary>
    /// Only the per-type counters are zeroed; victims and their debuffs stay as they are.
    /// </summary>
    public static void ResetCounters()
    {
        for (int i = 0; i < enteredTypedAnomalies.Length; i++)
        {
            enteredTypedAnomalies[i] = 0;
        }
        for (int i = 0; i < enteredTypedMovingAnomalies.Length; i++)
        {
            enteredTypedMovingAnomalies[i] = 0;
        }
    }

    /// <summary>
    /// Equals how many anomalies of the type hold the player, as long as every enter is matched by
    /// an exit.
    /// </summary>
    public static int GetEnteredAnomaliesCount(AnomalyTypes type, bool bMoving)
    {
        int index = (int)type;
        return bMoving ? enteredTypedMovingAnomalies[index] : enteredTypedAnomalies[index];
    }

    /// <summary>
    /// Tests only the anomaly's centre: it must be in front of Camera.main and strictly inside the
    /// viewport's 0..1 range on x and y.
    /// </summary>
    public bool IsVisibleByPlayer
    {
        get
        {
            Vector3 _viewLoc = Camera.main.WorldToViewportPoint(CachedTransform.position);
            return (_viewLoc.z > 0 && _viewLoc.x > 0 && _viewLoc.x < 1 && _viewLoc.y > 0 && _viewLoc.y < 1) ? true : false;
        }
    }

    public static void ProcessSounds(HeardSoundData data)
    {
        foreach (CripplingAnomaly anomaly in CripplingAnomaly.anomaliesList)
        {
            anomaly.HearSound(data);
        }
    }

    /// <summary>
    /// Hands back the registry's own list, so changing it changes the registry; null when no
    /// instance of the type exists.
    /// </summary>
    public static List<CripplingAnomaly> GetAnomaliesByType(AnomalyTypes type, bool bMoving)
    {
        List<CripplingAnomaly> result = null;
        Dictionary<AnomalyTypes, List<CripplingAnomaly>> map = bMoving ? movingAnomaliesMap : anomaliesMap;
        return map.TryGetValue(type, out result) ? result : null;
    }
    /// <summary>
    /// Subclasses return true to be registered and counted as moving; the value must stay constant
    /// for the instance's lifetime.
    /// </summary>
    public virtual bool IsMovingAnomaly
    {
        get { return false; }
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not skip entries; the removed victim's debuffs are not
    /// unset here.
    /// </summary>
    protected virtual void EnemyDied(GameObject go)
    {
        for (int i = victimsList.size - 1; i >= 0; i--)
        {
            AnomalyVictimData whos = victimsList[i];
            if (whos.VictimObject == go)
            {
                victimsList.RemoveAt(i);
            }
        }
    }

    protected virtual void Awake()
    {
        // Unity raises trigger events only when a Rigidbody is involved; kinematic and
        // gravity-free keeps the anomaly in place.
        Rigidbody rb = gameObject.AddComponent<Rigidbody>();
        rb.useGravity = false;
        rb.isKinematic = true;
        anomaliesList.Add(this);

        List<CripplingAnomaly> anomList = null;
        Dictionary<AnomalyTypes, List<CripplingAnomaly>> map = IsMovingAnomaly ? movingAnomaliesMap : anomaliesMap;
        if (!map.TryGetValue(Type, out anomList))
        {
            anomList = new List<CripplingAnomaly>();
            map.Add(Type, anomList);
        }
        anomList.Add(this);
        // Past the last key the wrap mode decides growth, so PingPong makes the anomaly swell and
        // shrink repeatedly.
        GrowCurve.postWrapMode = GrowPostWrapMode;

        myOrigScale = CachedTransform.localScale;
        myOrigPosition = CachedTransform.position;
        if (Collision != null)
        {
            // Radius is half the bounds' x-size times the local x-scale: size 4 at scale 1 gives
            // 2.
            myOrigSize = Collision.bounds.size.x * myOrigScale.x / 2;
        }
        else
        {
            myOrigSize = collider.bounds.size.x * myOrigScale.x / 2;
        }
		mySize = myOrigSize;

		// Starts each instance at a random phase: with keys from 0 to 1 and TimeMod 600 the offset
		// lies between -1200 and 0 seconds.
		LastCooldownTime = -Random.Range(0f, GrowCurve.keys[GrowCurve.keys.Length - 1].time - GrowCurve.keys[0].time) * TimeMod * 2;

		myPassiveVisuals = (AnomalyPassiveVisuals)gameObject.GetComponent ("AnomalyPassiveVisuals");

		if (myPassiveVisuals != null) {
			usePassiveVisuals = true;
			myPassiveVisuals.Inst ();
		}

        if (reactOnSound)
        {
            // Must run after mySize is set above, since the listener is built from it.
            soundListener = new AgressionLevelSList(CachedTransform, mySize * mySize, soundTimeMod);
        }
    }

    private AgressionLevelSList soundListener;

    /// <summary>
    /// Unregisters from both static collections, dropping a type's list once empty, then ends
    /// lasting debuffs on every remaining victim.
    /// </summary>
    void OnDestroy()
    {
        anomaliesList.Remove(this);

        List<CripplingAnomaly> anomList = null;
        Dictionary<AnomalyTypes, List<CripplingAnomaly>> map = IsMovingAnomaly ? movingAnomaliesMap : anomaliesMap;
        if (map.TryGetValue(Type, out anomList))
        {
            anomList.Remove(this);
            if (anomList.Count == 0)
            {
                map.Remove(Type);
            }
        }

		for (int i = 0; i < victimsList.size; i++) {
			AnomalyVictimData whos = victimsList[i];
			UnsetEffects(whos);
		}
	}

	/// <summary>
	/// Sizes a fresh particle instance to the target's collider and the square root of
	/// DamageGrowCoeff, plays it for damageEffectLength seconds, then destroys it.
	/// </summary>
	IEnumerator PlayDamageEffect(ParticleSystem effect, Transform trans, bool canParent = true)
	{
		float dmgSqrt = Mathf.Sqrt (DamageGrowCoeff);

		// Half the world bounds per axis, divided by local scale below; y and z are swapped
		// because the effect is rotated from forward to up.
		Vector3 scale = trans.collider.bounds.size * 0.5f;
		float temp = scale.y/trans.localScale.y;

		// Each axis has a floor of 0.1 times the square root: DamageGrowCoeff 4 gives a floor of
		// 0.2, and the final scale is then doubled.
		scale.y = Mathf.Max(scale.z / trans.localScale.z, 0.1f * dmgSqrt);
		scale.x = Mathf.Max(scale.x / trans.localScale.x, 0.1f * dmgSqrt);
		scale.z = Mathf.Max(temp * 2, 0.1f * dmgSqrt);

		Transform efTrans = effect.transform;

		// Without a parent the effect stays where the target was, which the screw-nut path needs
		// because it destroys the nut at once.
		if (canParent)
		{
		    efTrans.parent = trans;
		    efTrans.localPosition = Vector3.zero;
		}
		else
		{
		    efTrans.position = trans.position;
		}

		efTrans.localRotation = Quaternion.FromToRotation (Vector3.forward, Vector3.up);

		efTrans.localScale = scale * dmgSqrt;

		// Callers pass a new instance each time, so the multiplication does not build up across
		// plays.
		effect.emissionRate *= DamageGrowCoeff;

		effect.Play ();

		yield return new WaitForSeconds (damageEffectLength);

		// A parented effect is destroyed along with its target, so it may be gone after the wait.
		if (effect != null && effect.gameObject != null) {
			effect.Stop ();
			Destroy (effect.gameObject);
		}
	}

    protected virtual void Update()
    {
        // Growth runs first so mySize and DamageGrowCoeff are current before distances are
        // normalized below.
        Grow();

        MoveMe();

        bool bCanApply = true;
        if (reactOnSound && soundListener.agressionLevel < agressionLimit)
            bCanApply = false;

		if (onCooldown || victimsList.size < MinTargetsToAct || !bCanApply) {
			return;
		}

		// Walks backwards so entries removed during the pass do not shift unvisited ones.
		for (int i = victimsList.size - 1; i >= 0; i--) {
			AnomalyVictimData whos = victimsList[i];
			if (whos == null) {
				continue;
			}
			// && binds tighter than ||: a victim refreshes when its period is up, or immediately
			// when ApplyOnEnter is set and it holds no lasting debuffs.
			if (Time.time >= whos.NextDebuffTime || ApplyOnEnter && whos.curDebuffs.Count == 0) {
				if (whos.VictimTransform != null) {
					float dist = (whos.VictimTransform.position - CachedTransform.position).magnitude;
					// 0 at the centre and 1 at the edge; RefreshEffects treats anything above 1 as
					// outside.
					float normDist = dist / mySize;
					RefreshEffects(whos, normDist);
					whos.NextDebuffTime = Time.time + DebuffsRefreshPeriod;
				}
			}
		}
	}

	/// <summary>
	/// Only x and z are scaled, height stays; the radius and both audio ranges follow the growth
	/// factor.
	/// </summary>
	protected virtual void ApplyGrowth(float growth)
	{
		CachedTransform.localScale = new Vector3(myOrigScale.x * growth, myOrigScale.y, myOrigScale.z * growth);
        mySize = myOrigSize * growth;
        if (reactOnSound) soundListener.maxMagnitude = mySize;
        if (AnomalyAudioSource != null)
            AnomalyAudioSource.maxDistance = mySize;
        if (PlayerDamageAudioSource != null)
            PlayerDamageAudioSource.maxDistance = mySize;
    }

	protected virtual void Grow(float? _realTime = null)
	{
		// An explicit time lets callers evaluate growth at a moment other than the current frame.
		float realTime = _realTime == null ? Time.time : (float)_realTime;
		realTime -= LastCooldownTime;
		if (UseCooldown && onCooldown) {
			// First frame of a cooldown: derive how much growth time must be wound back.
			if(CooldownStep == 0f)
			{
				float eval_dist = Mathf.Abs(GrowCurve.keys[GrowCurve.keys.Length - 1].time - GrowCurve.keys[0].time);

				// Both guards avoid dividing by zero; a zero TimeMod is replaced permanently.
				if (TimeMod == 0f)
				    TimeMod = 1f;

				if (eval_dist == 0f)
				    eval_dist = 1f;


				float timeInLoopTC = realTime / TimeMod;
				// With curve span 1, TimeMod 600 and realTime 1500: 1500 divided by 600 is 2.5,
				// halved and floored gives 1, so 600 is removed and CurrentCooldown is 900.
				CurrentCooldown = realTime - Mathf.Floor(timeInLoopTC / (2.0f * eval_dist)) * eval_dist * TimeMod;
                // The wind-back finishes in CooldownTime seconds: 900 over 2 seconds drops 450 per
                // second.
                CooldownStep = CurrentCooldown / CooldownTime;
			}
            CurrentCooldown -= CooldownStep * Time.deltaTime;
            if (CurrentCooldown <= 0f)
			{
                CooldownStep = 0f;
				onCooldown = false;
				// Growth restarts from the curve's start once the cooldown ends.
				LastCooldownTime = Time.time;
			}
			if (GrowOverTime) {
				// Evaluating at the shrinking remainder runs the curve backwards; DamageGrowCoeff
				// keeps its pre-cooldown value meanwhile.
				float growing = Mathf.Clamp01(GrowCurve.Evaluate(Mathf.Max(CurrentCooldown / TimeMod, 0f)));
				float scaleMod = ScaleModCurve.Evaluate (growing);

				if (usePassiveVisuals) {
					myPassiveVisuals.Refresh (growing, CachedTransform.localScale);
				}

				ApplyGrowth (scaleMod);
			}
		} else {
			if (GrowOverTime) {
				float growing = Mathf.Clamp01 (GrowCurve.Evaluate (realTime / TimeMod));
				float scaleMod = ScaleModCurve.Evaluate (growing);

                DamageGrowCoeff = DamageModCurve.Evaluate(growing);

				ApplyGrowth (scaleMod);

				if (usePassiveVisuals) {
					myPassiveVisuals.Refresh (growing, CachedTransform.localScale);
				}
			}
		}
	}

    /// <summary>
    /// Empty hook called every Update after Grow, for subclasses that move.
    /// </summary>
    protected virtual void MoveMe(float? _realTime = null)
    {

    }
	
	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject == CachedGameObject) {
			return;
		}
		// A screw nut entering outside cooldown is consumed and never becomes a victim.
		if (col.gameObject.tag == "ScrewNut" && !onCooldown) {
			ScrewNut nut = col.gameObject.GetComponent<ScrewNut>();
			

			if (DamageEffect != null) {
				StartCoroutine (PlayDamageEffect (GameObject.Instantiate (DamageEffect) as ParticleSystem, nut.CachedTransform, false));
				if (UseCooldown && this.CooldownOnScrewNut)
					onCooldown = true;
			}

			Destroy (nut.CachedGameObject);

			return;
		}

		int col_layer = col.gameObject.layer;
        // Layer 11 counts as the player and layer 13 as an NPC; other layers are ignored.
        bool colPlayer = col_layer == 11;
        if (colPlayer || col_layer == 13)
        {
            AI ai = null;
            BetterAI bai = null;
            if (col_layer == 13)
            {
                ai = col.gameObject.GetComponent<AI>();
                if (ai != null)
                {
                    // NPCs resistant to this Type, or carrying neither AI nor BetterAI, never
                    // become victims.
                    if (ai.IsResistantToAnomaly(Type)) return;
                }
                else
                {
                    bai = col.gameObject.GetComponent<BetterAI>();
                    if (bai == null  || bai.IsResistantToAnomaly(Type)) return;
                }
            }
            if (colPlayer)
            {
                // Only the player changes the entry counters and triggers the anomaly's sound and
                // visual effect.
                if (IsMovingAnomaly)
                {
                    enteredTypedMovingAnomalies[(int)Type]++;
                }
                else
                {
                    enteredTypedAnomalies[(int)Type]++;
                }
                if (AnomalyAudioSource != null && AnomalyAudioSource.clip != null)
                    AnomalyAudioSource.Play();
                if (Effect != null)
                    Effect.SetActive(true);
            }
            AnomalyVictimData victim = new AnomalyVictimData();
            victim.ExposureStartTime = Time.time;
            victim.VictimObject = col.gameObject;
            victim.VictimTransform = col.transform;
            victim.IsPlayer = colPlayer;
            // The first periodic refresh comes one full period after entry.
            victim.NextDebuffTime = Time.time + DebuffsRefreshPeriod;
            if (!colPlayer)
                victim.NPCVictimData = col.gameObject.GetComponent<CharacterDamage>();
            victimsList.Add(victim);
            if (ApplyOnEnter)
            {
                // The count includes the new victim: with TargetsLimit 1 only the first one inside
                // is hit at once. Cooldown and MinTargetsToAct are not checked here.
                if (!UseTargetsLimit || victimsList.size <= TargetsLimit)
                {
                    float dist = (victim.VictimTransform.position - CachedTransform.position).magnitude;
                    float normDist = dist / mySize;
                    RefreshEffects(victim, normDist);
                }
            }
        }
	}

	void OnTriggerExit(Collider col)
	{
		int col_layer = col.gameObject.layer;
        bool colPlayer = col_layer == 11;
        // Uses the same player and resistance filters as entering, so counters and victims are
        // undone for the same objects.
        if (colPlayer || col_layer == 13)
        {
            if (col_layer == 13)
            {
                AI ai = col.gameObject.GetComponent<AI>();
                if (ai == null)
                {
                    BetterAI bai = col.gameObject.GetComponent<BetterAI>();
                    if(bai != null && bai.IsResistantToAnomaly(Type))
                        return;
                }
                else if (ai.IsResistantToAnomaly(Type)) return;
            }
            if (colPlayer)
            {
                if (IsMovingAnomaly)
                {
                    enteredTypedMovingAnomalies[(int)Type]--;
                }
                else
                {
                    enteredTypedAnomalies[(int)Type]--;
                }
                if (AnomalyAudioSource != null && AnomalyAudioSource.clip != null)
                    AnomalyAudioSource.Stop();
                if (Effect != null)
                    Effect.SetActive(false);
            }
            // Only the first entry for the object is removed, and its lasting debuffs are ended.
            for (int i = 0; i < victimsList.size; i++)
            {
                AnomalyVictimData victim = victimsList[i];
                if (victim.VictimObject == col.gameObject)
                {
                    victimsList.RemoveAt(i);
                    //disable effects
                    UnsetEffects(victim);
                    break;
                }
            }
        }
	}
	
	private void RefreshEffects(AnomalyVictimData whos, float normDistance)
	{
		if (whos.IsPlayer)
		{
		    // A missing or dead player loses its lasting debuffs and gets no new ones.
		    if (FPSPlayer.Instance == null || FPSPlayer.Instance.hitPoints < 1f)
		    {
		        UnsetEffects(whos);
		        return;
		    }
		}

		bool itWasCanceled = false;
        // An NPC must have hit points left and be active; otherwise its debuffs are ended.
        if ((whos.IsPlayer && FPSPlayer.Instance.hitPoints >= 1f) || (whos.NPCVictimData.hitPoints > 0f && whos.VictimObject.activeSelf))
		{
			if(normDistance > 1f)
			{
				UnsetEffects(whos);
				return;
			}
			// True once earlier refreshes have created lasting debuffs, which are then updated in
			// place rather than recreated.
			bool isVictimExposedLong = whos.curDebuffs.Count != 0;
			int indToUse = 0;
			for (int i = 0; i < possibleDebuffs.Count; i++)
			{
				AllDebuffCurvyParameters parameters = possibleDebuffs[i];
				// Skipped entries take no slot among the lasting debuffs.
				if(parameters.Type == DebuffType.NONE ||
				   parameters.Type == DebuffType.NOTYETIMPLEMENTED)
					continue;
				AllDebuffParameters rParams = parameters.ToParameters(normDistance);
				// Values sampled at the victim's distance are scaled by growth: Damage 10 with
				// DamageGrowCoeff 1.5 becomes 15.
				rParams.MinDamage *= DamageGrowCoeff;
				rParams.MaxDamage *= DamageGrowCoeff;
				rParams.Damage *= DamageGrowCoeff;
				rParams.DamageLimit *= DamageGrowCoeff;
				// One-shot debuffs are rolled and applied anew on every refresh and never stored
				// on the victim, so UnsetEffects does not affect them.
				if (parameters.Type == DebuffType.CANCELLER||
				     parameters.Type == DebuffType.DOTHEAL ||
				     parameters.Type == DebuffType.DOTDAMAGE ||
				     parameters.Type == DebuffType.DOTAOE ||
					 this.EffectsEndInAnomaly) {
					BaseDebuff tempDeb = DebuffsFactory.GetDebuffByType(rParams.type);

					tempDeb.FromParams(rParams);

					if (tempDeb.Probability >= Random.Range(0f, 1f)) {
						itWasCanceled = true;
						tempDeb.source = DebuffSource.GAMEOBJECT;
						tempDeb.sourceObj = CachedGameObject;
                        tempDeb.DRSource = DeathReason.ANOMALY;
                        if (whos.IsPlayer)
                        {
                            GameClient.player.PlayerData.ApplyDebuff(tempDeb);
                        }
                        else
                        {
                            whos.NPCVictimData.ApplyDebuff(tempDeb);
                        }
					}
					// Skips the slot increment so one-shot entries do not shift lasting ones.
					continue;
				}
			    else
			    {
			        // is already debuffed
			        TimeDependentDebuff curDebuff;
			        // The lasting debuff at this entry's slot takes the new parameters; an
			        // inactive one gets another probability roll.
			        if (isVictimExposedLong)
			        {
			            curDebuff = whos.curDebuffs[indToUse];

			            curDebuff.AddParams(rParams);
			            if (!curDebuff.isActive &&
			                rParams.Probability >= Random.Range(0f, 1f))
			            {
			                curDebuff.isActive = true;
			            }
			            itWasCanceled = itWasCanceled || curDebuff.isActive;
			        }
			            // add debuff
			        else
			        {
			            curDebuff = (TimeDependentDebuff) DebuffsFactory.GetDebuffByType(parameters.Type);

			            curDebuff.FromParams(rParams);
			            curDebuff.source = DebuffSource.GAMEOBJECT;
			            curDebuff.sourceObj = CachedGameObject;
			            // Lasting with manual activation keeps it alive while the victim stays
			            // inside; UnsetEffects ends it.
			            curDebuff.LastingForever = true;
			            curDebuff.ManualActivation = true;
			            if (curDebuff.Probability >
			                Random.Range(0f, 1f))
			            {
			                curDebuff.isActive = true;
			            }
			            if (whos.IsPlayer)
			            {
			                GameClient.player.PlayerData.ApplyDebuff(curDebuff);
			            }
			            else
			            {
			                whos.NPCVictimData.ApplyDebuff(curDebuff);
			            }

			            whos.curDebuffs.Add(curDebuff);
			            itWasCanceled = itWasCanceled || curDebuff.isActive;
			        }
			        indToUse++;
			    }
			}
			// Any active or applied debuff triggers the damage sound, the particle effect on the
			// victim and, if enabled, the cooldown.
			if (itWasCanceled)
			{
				if (PlayerDamageAudioSource != null && PlayerDamageAudioSource.clip != null)
				    PlayerDamageAudioSource.Play();
				if (DamageEffect != null)
				{
					StartCoroutine(PlayDamageEffect(GameObject.Instantiate(DamageEffect) as ParticleSystem, whos.VictimTransform));
				}
				if (UseCooldown)
					onCooldown = true;
			}
		} else {
			UnsetEffects(whos);
		}
	}

	/// <summary>
	/// Clears LastingForever on each lasting debuff, with an inactive one switched on around that
	/// change and then back off, and empties the list so the next refresh builds new debuffs.
	/// </summary>
	public void UnsetEffects(AnomalyVictimData whos)
	{
		for (int i = 0; i < whos.curDebuffs.Count; i++) {
			TimeDependentDebuff debuf = whos.curDebuffs [i];
			bool wasActive = false;
			if (!debuf.isActive) {
			    debuf.isActive = true;
			    wasActive = true; // disable next operations
			}

			debuf.LastingForever = false;

			if (wasActive)
				debuf.isActive = false;
		}

		whos.curDebuffs.Clear ();
	}

	/// <summary>
	/// Does nothing unless the anomaly reacts to sound.
	/// </summary>
	protected void HearSound(HeardSoundData data)
	{
        if (reactOnSound)
            soundListener.HearSound(data, 1f, false);
	}
}

/// <summary>
/// Lazily loaded singleton of random anomaly generators keyed by int; S loads once, Reload reloads
/// the same instance.
/// </summary>
public class AnomaliesDescriptions : ISerializable
{
	public Dictionary<int, Anomalies.RandomAnomalyGeneratorServer> Descriptions = new Dictionary<int, Anomalies.RandomAnomalyGeneratorServer>();

	private static AnomaliesDescriptions _S = null;
	public static AnomaliesDescriptions S
	{
		get
		{
			if (_S == null)
			{
				_S = new AnomaliesDescriptions();
				_S.LoadData();
			}
			return _S;
		}
	}

	byte version { get { return 0; } }

	public static void Reload()
	{
		if (_S == null)
			_S = new AnomaliesDescriptions();
		_S.LoadData();
	}

	/// <summary>
	/// An existing key is kept and false returned.
	/// </summary>
	public bool AddDescription(int key, Anomalies.RandomAnomalyGeneratorServer val)
	{
		if (Descriptions.ContainsKey(key))
		    return false;
		Descriptions.Add(key, val);
        return true;
	}

	/// <summary>
	/// Returns Clone's result rather than the stored generator; null for an unknown id.
	/// </summary>
	public Anomalies.RandomAnomalyGeneratorServer GetGeneratorByID(int id) {
		if (Descriptions.ContainsKey (id))
			return Descriptions [id].Clone();
		return null;
	}

	/// <summary>
	/// Its result is ignored by S and Reload.
	/// </summary>
	protected bool LoadData()
	{
        return Useful.LoadUpdatableData("Anomalies", "Data", this, 0d);
	}

	/// <summary>
	/// Layout: version byte, Int32 count, then each Int32 key followed by the generator's own data.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write (version);
		int count = Descriptions.Count;
		writer.Write (count);
		foreach (KeyValuePair<int, Anomalies.RandomAnomalyGeneratorServer> pair in Descriptions)
		{
			writer.Write(pair.Key);
			pair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
        // Clearing first makes a reload replace the data; a repeated id in the stream throws from
        // Dictionary.Add.
        Descriptions.Clear();
        var loadedVersion = reader.ReadByte();

        var count = reader.ReadInt32();
        for (var i = 0; i < count; i++)
        {
            var id = reader.ReadInt32();
            var val = new Anomalies.RandomAnomalyGeneratorServer();
            val.Load(reader);
            Descriptions.Add(id, val);
        }
	}
}

/// <summary>
/// Lazily loaded singleton mapping an int id to a float per ItemReaction, serialized as nested
/// counted lists.
/// </summary>
public class AnomalyAggressionDescriptions : ISerializable
{
	public Dictionary<int, Dictionary<Anomalies.ItemReaction, float>> Descriptions = new Dictionary<int, Dictionary<Anomalies.ItemReaction, float>>();

	private static AnomalyAggressionDescriptions _S = null;
	public static AnomalyAggressionDescriptions S
	{
		get
		{
			if (_S == null)
			{
				_S = new AnomalyAggressionDescriptions();
				_S.LoadData();
			}
			return _S;
		}
	}

	byte version { get { return 0; } }
	
	public static void Reload()
	{
		if (_S == null)
			_S = new AnomalyAggressionDescriptions();
		_S.LoadData();
	}
	
	public bool AddDescription(int key, Dictionary<Anomalies.ItemReaction, float> val)
	{
		if (Descriptions.ContainsKey(key))
		    return false;
		Descriptions.Add(key, val);
        return true;
	}
	
	/// <summary>
	/// Creates the inner dictionary on first use; a repeated pair is left unchanged and false
	/// returned.
	/// </summary>
	public bool AddDescription(int propID, Anomalies.ItemReaction itemID, float val)
	{
        Dictionary<Anomalies.ItemReaction, float> aggrsByPropID;
		if (Descriptions.TryGetValue(propID, out aggrsByPropID))
		{
		    if (aggrsByPropID.ContainsKey(itemID)) return false;
            aggrsByPropID.Add(itemID, val);
		}
		else
		{
		    aggrsByPropID = new Dictionary<Anomalies.ItemReaction, float>();
            aggrsByPropID.Add(itemID, val);
            Descriptions.Add(propID, aggrsByPropID);
        }
        return true;
	}
	
	/// <summary>
	/// Returns the stored inner dictionary itself, or null for an unknown id.
	/// </summary>
	public Dictionary<Anomalies.ItemReaction, float> GetAggressionsByPropID(int id) {
		if (Descriptions.ContainsKey (id))
		    return Descriptions [id];
		return null;
	}
	
	protected bool LoadData()
	{
        return Useful.LoadUpdatableData("AnomalyAggresion", "Data", this, 0d);
	}
	
	/// <summary>
	/// Each entry writes its key, its Int32 sub-count, then each reaction's own data followed by
	/// its float.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write (version);
		int count = Descriptions.Count;
		writer.Write (count);
		foreach (KeyValuePair<int, Dictionary<Anomalies.ItemReaction, float>> pair in Descriptions)
		{
			writer.Write(pair.Key);
			int subCount = pair.Value.Count;
			writer.Write (subCount);
			foreach (KeyValuePair<Anomalies.ItemReaction, float> subpair in pair.Value)
			{
				subpair.Key.Save(writer);
				writer.Write(subpair.Value);
			}
		}
	}

	/// <summary>
	/// Rebuilds from scratch; a repeated id or reaction in the stream throws from Dictionary.Add.
	/// </summary>
	public void Load(BinaryReader reader)
	{
        Descriptions.Clear();
        var loadedVersion = reader.ReadByte();

        var count = reader.ReadInt32();
        for (var i = 0; i < count; i++)
        {
            var id = reader.ReadInt32();
            var val = new Dictionary<Anomalies.ItemReaction, float>();


            var subCount = reader.ReadInt32();
            for (var j = 0; j < subCount; j++)
            {
                var keyj = new Anomalies.ItemReaction();
                keyj.Load(reader);
                var val2 = reader.ReadSingle();
                val.Add(keyj, val2);
            }
            Descriptions.Add(id, val);
        }
	}
}
