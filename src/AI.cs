/*
 * Runs each frame by aggression thresholds. Update raises aggression while canSee passes and lets
 * it fade otherwise. Below AttackAgression the mob is Idle or walks to lastKnownPosition as
 * LookingForPlayer; outside AttackRange it runs there as Angry; in range it is Attacking, turning
 * and firing through NPCAttack at most once per AttackDelay. Awake fills the static NPCsList and
 * OnDestroy empties it, which lets the statics reach every instance. MobStatesCounter tallies mobs
 * per MobState, and after Awake the State setter must make every change so the tally stays
 * balanced.
 */
using UnityEngine;

/// <summary>
/// The older mob AI, for mobs without BetterAI's states: it grows aggressive while it sees the
/// player and with the sounds it hears, chases on its NavMeshAgent and strikes through NPCAttack.
/// Its statics also spread the world's sounds to every listener.
/// </summary>
public class AI : CachedMonoBehaviour
{
	/// <summary>
	/// One slot per MobState value cast to int, so any state whose int is 4 or more would index
	/// past the end.
	/// </summary>
	public static int[] MobStatesCounter = new int[4];

	private static BetterList<AI> NPCsList = new BetterList<AI>();

	public AnomalyTypes[] AnomalyResistances = new AnomalyTypes[0];
	public bool IsRanged;
	public float Agression;
	public float MaxAgression = 100f;
	public float AttackAgression = 60f;
	public float SightAgressionRate = 40f;
	public float AgressionFadeRate = 3f;
	public float SightDistance = 20f;
	public float EyeHeight = 1.6f;
	public float AttackRange = 2f;
	public float AttackDelay = 1.5f;
	public float WalkSpeed = 1.5f;
	public float RunSpeed = 4f;

	private MobState state;
	private NavMeshAgent agent;
	private NPCAttack npcAttack;
	private CharacterDamage characterDamage;
	private Vector3 lastKnownPosition;
	private float nextAttackTime;

	public MobState State
	{
		get
		{
			return state;
		}
		// Moves this mob's count from the old state's slot to the new one; assigning the current
		// state does nothing, so Update can assign every frame.
		set
		{
			if (state != value)
			{
				MobStatesCounter[(int)state]--;
				state = value;
				MobStatesCounter[(int)state]++;
			}
		}
	}

	#region STATIC
	/// <summary>
	/// Spreads a sound to everything that listens: these mobs, BetterAI mobs, anomalies and the
	/// player.
	/// </summary>
	public static void OnHeardSound(HeardSoundData data)
	{
		for (int i = 0; i < NPCsList.size; ++i)
		{
			NPCsList.buffer[i].hearSound(data.SoundPosition, data.SoundHearingRange, data.AggresionPoints);
		}
		BetterAI.OnHeardSound(data);
		CripplingAnomaly.ProcessSounds(data);
		FPSPlayer.OnHeardSound(data);
	}

	/// <summary>
	/// Gives initAmount aggression toward position to these mobs within dist of myPos, except the
	/// one at myPos.
	/// </summary>
	public static void SplitAgression(float initAmount, float dist, Vector3 myPos, Vector3 position)
	{
		float maxSqDist = dist * dist;
		for (int i = 0; i < NPCsList.size; ++i)
		{
			AI ai = NPCsList.buffer[i];
			Vector3 pos = ai.CachedTransform.position;
			// The caller is excluded by position; Vector3 equality is approximate, so any mob
			// standing on the same spot is skipped too. Squared distances skip the square root:
			// dist 5 gives maxSqDist 25.
			if (pos != myPos && (pos - myPos).sqrMagnitude < maxSqDist)
			{
				ai.changeAgression(initAmount);
				ai.lastKnownPosition = position;
			}
		}
	}

	/// <summary>
	/// Appends to npcsDataList without clearing it; maxSquareDistance is squared, so 100 means 10
	/// units.
	/// </summary>
	public static void GetNPCSNearPlayer(float maxSquareDistance, bool bIgnoreRanged, ref BetterList<NearbyMobData> npcsDataList)
	{
		Vector3 playerPos = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < NPCsList.size; ++i)
		{
			AI ai = NPCsList.buffer[i];
			// && binds tighter than ||, so this skips inactive mobs, ranged mobs when
			// bIgnoreRanged is set, and mobs whose CharacterDamage is disposed.
			if (!ai.CachedGameObject.activeSelf || bIgnoreRanged && ai.IsRanged || ai.characterDamage != null && ai.characterDamage.IsDisposed)
			{
				continue;
			}
			float sqrDist = (playerPos - ai.CachedTransform.position).sqrMagnitude;
			if (sqrDist <= maxSquareDistance)
			{
				npcsDataList.Add(new NearbyMobData(ai.CachedTransform, ai.State, sqrDist, ai.EyeHeight));
			}
		}
	}
	#endregion

	public bool IsResistantToAnomaly(AnomalyTypes anomalyType)
	{
		return System.Array.IndexOf(AnomalyResistances, anomalyType) >= 0;
	}

	void Awake()
	{
		// Counts the starting state so the decrement in OnDestroy balances it.
		MobStatesCounter[(int)state]++;
		agent = GetComponent<NavMeshAgent>();
		npcAttack = GetComponent<NPCAttack>();
		characterDamage = GetComponent<CharacterDamage>();
		lastKnownPosition = CachedTransform.position;
		NPCsList.Add(this);
	}

	void OnDisable()
	{
		// Only the tally changes; Agression and lastKnownPosition are kept while disabled.
		State = MobState.Idle;
	}

	void OnDestroy()
	{
		MobStatesCounter[(int)state]--;
		NPCsList.Remove(this);
	}

	void Update()
	{
		FPSPlayer player = FPSPlayer.Instance;
		if (player == null || characterDamage != null && characterDamage.hitPoints <= 0f)
		{
			State = MobState.Idle;
			agent.ResetPath();
			return;
		}

		Vector3 playerPos = player.CachedTransform.position;
		Vector3 offset = playerPos - CachedTransform.position;
		if (canSee(player, offset))
		{
			changeAgression(SightAgressionRate * Time.deltaTime);
			lastKnownPosition = playerPos;
		}
		else
		{
			changeAgression(-AgressionFadeRate * Time.deltaTime);
		}

		// Example: from 0, seeing the player at SightAgressionRate 40 per second reaches
		// AttackAgression 60 after 1.5 s; unseen, it fades at 3 per second.
		if (Agression < AttackAgression)
		{
			State = Agression > 0f ? MobState.LookingForPlayer : MobState.Idle;
			if (Agression > 0f)
			{
				agent.speed = WalkSpeed;
				agent.SetDestination(lastKnownPosition);
			}
			else
			{
				agent.ResetPath();
			}
			return;
		}

		if (offset.sqrMagnitude > AttackRange * AttackRange)
		{
			State = MobState.Angry;
			agent.speed = RunSpeed;
			agent.SetDestination(lastKnownPosition);
			return;
		}

		State = MobState.Attacking;
		agent.ResetPath();
		// Flattened so the mob only turns about the vertical axis; a zero offset is skipped
		// because LookRotation needs a nonzero direction.
		offset.y = 0f;
		if (offset.sqrMagnitude > 0f)
		{
			CachedTransform.rotation = Quaternion.LookRotation(offset);
		}
		if (Time.time >= nextAttackTime)
		{
			nextAttackTime = Time.time + AttackDelay;
			npcAttack.FireDirect(IsRanged, 1f);
		}
	}

	private bool canSee(FPSPlayer player, Vector3 offset)
	{
		if (player.IsDead || offset.sqrMagnitude > SightDistance * SightDistance)
		{
			return false;
		}
		Vector3 eyes = CachedTransform.position + Vector3.up * EyeHeight;
		// Casts from this mob's eye height to the same height above the player's position; only
		// colliders on layer 10 block sight.
		return !Physics.Linecast(eyes, player.CachedTransform.position + Vector3.up * EyeHeight, 1 << 10);
	}

	private void hearSound(Vector3 position, float range, float points)
	{
		float distance = (position - CachedTransform.position).magnitude;
		if (range > 0f && distance <= range)
		{
			// Linear falloff: points 30, range 10, distance 4 gives 30 × 0.6 = 18. The range > 0
			// check keeps the division defined.
			changeAgression(points * (1f - distance / range));
			lastKnownPosition = position;
		}
	}

	private void changeAgression(float amount)
	{
		Agression = Mathf.Clamp(Agression + amount, 0f, MaxAgression);
	}
}
