using UnityEngine;

/// <summary>
/// A mob's strikes and sounds: a melee or ranged hit on the player (the attack animation's damage
/// event calls FireDirect), its footsteps and its idle sounds.
/// </summary>
public class NPCAttack : CachedMonoBehaviour
{
	public float MeleeDamage = 10f;
	public float MeleeRange = 2.5f;
	public float RangedDamage = 8f;
	public float RangedRange = 30f;
	public int RangedObstaclesMask = 1 << 10;

	public AudioClip[] DirtSteps = new AudioClip[0];
	public AudioClip[] IdleSounds = new AudioClip[0];
	public float MinIdleSoundPeriod = 5f;
	public float MaxIdleSoundPeriod = 15f;

	/// <summary>
	/// Applies the debuffs of the mob's explosion (a kamikaze's).
	/// </summary>
	public DebuffsManager debuffsManagerExplosion;

	private AudioSource audioSource;
	private int lastStepIndex = -1;
	private int lastIdleIndex = -1;
	private float nextIdleSoundTime;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		nextIdleSoundTime = Time.time + Random.Range(MinIdleSoundPeriod, MaxIdleSoundPeriod);
	}

	/// <summary>
	/// Hits the player when within reach; a ranged hit also needs a clear line.
	/// </summary>
	public void FireDirect(bool isRanged, float mod)
	{
		FPSPlayer player = FPSPlayer.Instance;
		if (player == null || player.IsDead)
		{
			return;
		}
		Vector3 from = CachedTransform.position + Vector3.up;
		Vector3 to = player.CachedTransform.position + Vector3.up;
		float range = isRanged ? RangedRange : MeleeRange;
		if ((to - from).sqrMagnitude > range * range || isRanged && Physics.Linecast(from, to, RangedObstaclesMask))
		{
			return;
		}
		CharacterDamage.DamageDirection direction = Vector3.Dot(player.CachedTransform.right, from - to) >= 0f ? CharacterDamage.DamageDirection.RIGHT_SIDE : CharacterDamage.DamageDirection.LEFT_SIDE;
		player.ApplyDamage(CachedTransform, (isRanged ? RangedDamage : MeleeDamage) * mod, Debuffs.DamageType.PHYSICAL, DeathReason.MONSTER, false, direction, isRanged);
	}

	public void PlayStepSound()
	{
		play(ref DirtSteps, ref lastStepIndex);
	}

	public void IdleSoundTick()
	{
		if (Time.time < nextIdleSoundTime)
		{
			return;
		}
		nextIdleSoundTime = Time.time + Random.Range(MinIdleSoundPeriod, MaxIdleSoundPeriod);
		play(ref IdleSounds, ref lastIdleIndex);
	}

	private void play(ref AudioClip[] clips, ref int lastIndex)
	{
		if (audioSource == null || clips.Length == 0)
		{
			return;
		}
		AudioClip clip = Useful.GetRandomSound(ref clips, ref lastIndex);
		if (clip != null)
		{
			audioSource.PlayOneShot(clip);
		}
	}
}
