using System;
using UnityEngine;
using Debuffs;

/// <summary>
/// Hit points, damage, debuffs and death of a creature. A creature with BetterAI is told of its
/// hits and dies through it (a flying one calls Die back when it has fallen).
/// </summary>
public class CharacterDamage : CachedMonoBehaviour
{
	public enum DamageDirection
	{
		UNKNOWN_SIDE,
		LEFT_SIDE,
		RIGHT_SIDE,
	}

	/// <summary>
	/// The creature's MobIdentifiers ID; -1 for none.
	/// </summary>
	public int ID = -1;
	public float hitPoints = 100f;
	/// <summary>
	/// Height of the head above the creature's origin.
	/// </summary>
	public float MinDistanceToHead = 1f;

	[NonSerialized]
	public bool IsDisposed;

	private float maxHitPoints;
	private bool bDying;
	private bool bKilledByPlayer;
	private BetterAI ai;
	private DebuffsController debuffsController;

	/// <summary>
	/// True while the creature is angry or attacking.
	/// </summary>
	public bool IsAggressive { get; private set; }

	public bool IsVisibleByPlayer
	{
		get
		{
			Camera camera = Camera.main;
			if (camera == null)
			{
				return false;
			}
			Vector3 viewLoc = camera.WorldToViewportPoint(CachedTransform.position);
			return viewLoc.z > 0 && viewLoc.x > 0 && viewLoc.x < 1 && viewLoc.y > 0 && viewLoc.y < 1;
		}
	}

	void Awake()
	{
		maxHitPoints = hitPoints;
		ai = GetComponent<BetterAI>();
		debuffsController = new DebuffsController(this);
	}

	void Update()
	{
		debuffsController.Tick();
	}

	public void onStateChange(MobState state)
	{
		IsAggressive = state == MobState.Angry || state == MobState.Attacking;
	}

	public void ApplyDebuff(BaseDebuff debuff)
	{
		if (!bDying)
		{
			debuffsController.ApplyDebuff(debuff);
		}
	}

	/// <summary>
	/// A hit by the player's weapon or throw. criticalFactor adds that share of the damage (1 doubles
	/// it); a direct hit plays the creature's hit reaction by chance, an indirect one always.
	/// </summary>
	public void ApplyDamage(float damage, Vector3 direction, Transform attacker, DamageType damageType, float criticalFactor, bool bDirectHit)
	{
		if (bDying)
		{
			return;
		}
		damage *= 1f + criticalFactor;
		if (ai != null)
		{
			ai.ProcessHit(bDirectHit ? attacker : null, true);
		}
		PlayerStats stats = GameClient.player.PlayerStatistics;
		stats.TotalInflictedDamage += damage;
		if (damage > stats.MaxInflictedDamage)
		{
			stats.MaxInflictedDamage = damage;
		}
		bKilledByPlayer = true;
		ApplyDamage(attacker, damage, damageType, false, DeathReason.MONSTER);
	}

	/// <summary>
	/// Damage of any source; a negative amount heals up to the starting hit points.
	/// </summary>
	public void ApplyDamage(Transform attacker, float damage, DamageType damageType, bool bFromDebuff, DeathReason reason)
	{
		if (bDying)
		{
			return;
		}
		hitPoints = Mathf.Min(hitPoints - damage, Mathf.Max(maxHitPoints, hitPoints));
		if (damage > 0f && ai != null)
		{
			ai.ProcessDamaging(damage);
		}
		if (hitPoints <= 0f)
		{
			hitPoints = 0f;
			bDying = true;
			debuffsController.ClearDebuffs();
			if (ai == null || ai.Die())
			{
				Die();
			}
		}
	}

	/// <summary>
	/// Ends the creature: counts the player's kill (statistics and tasks) and leaves the body to its
	/// AI, or removes the object.
	/// </summary>
	public void Die()
	{
		if (IsDisposed)
		{
			return;
		}
		IsDisposed = true;
		if (bKilledByPlayer && GameClient.HasPlayer)
		{
			GameClient.player.PlayerStatistics.RegisterKilledMob(ID);
			GameClient.player.tasksManager.OnMobKilled(ID);
		}
		if (ai != null)
		{
			ai.PlayDead();
		}
		else
		{
			Destroy(CachedGameObject);
		}
	}
}
