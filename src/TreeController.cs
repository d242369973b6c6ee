/*
 * A choppable tree entity. ApplyDamage lowers HP, and at zero StartFalling adds a Rigidbody pushed
 * horizontally and enables the fall detector. The fall ends either when the detector calls
 * OnFallen or when MaxFallTime elapses in Update. OnFallen freezes the body and schedules death
 * after TTLAfterFall, at which point Update reports the kill, spawns items and disposes the tree.
 * Reset, OnResetSettings and OnMovedToCache restore the collider, layer, timers and detector so
 * the object can be reused.
 */
using UnityEngine;

public class TreeController : EntityController
{
	public float FallSpeed = 10f;
	public float MaxFallTime = 10f;
	public float CollisionCenterCompensation;
	public float TTLAfterFall = 0.5f;
	public AudioClip fallSound;
	public AudioClip groundHitSound;
	
	private Rigidbody rb;
	private TreeFallDetector detector;
	private EntityIndicator indicator;
	
	private int defaultLayer;
	private float defaultCapsuleColliderCenterY;
	/// <summary>
	/// Both timers use zero to mean not scheduled.
	/// </summary>
	private float deathTime;
	private float definiteFallTime;
	
	protected override void Awake()
	{
		detector = GetComponentInChildren<TreeFallDetector>();
		indicator = GetComponentInChildren<EntityIndicator>();
		defaultLayer = CachedGameObject.layer;
		
		base.Awake();
		
		if (capsuleCollider != null)
		{
			defaultCapsuleColliderCenterY = capsuleCollider.center.y;
		}
	}
	
	protected override void Update()
	{
		base.Update();
		
		if (definiteFallTime > 0f && Time.time >= definiteFallTime)
		{
			// Marks the detector so a late contact does not call OnFallen again. OnFallen clears
			// definiteFallTime, so this branch runs once.
			detector.MarkAsTriggered();
			OnFallen();
		}
		
		if (deathTime > 0f && Time.time >= deathTime)
		{
			// Cleared first so the death handling runs only once.
			deathTime = 0f;
			GameClient.player.tasksManager.OnDestroyedInteractiveObject(Type);
			SpawnItems();
			Dispose();
		}
	}
	
	public override IRespawnableObjectState OnMovedToCache()
	{
		IRespawnableObjectState state = base.OnMovedToCache();
		detector.Reset();
		deathTime = 0f;
		definiteFallTime = 0f;
		
		if (indicator != null)
		{
			indicator.IsHidden = false;
		}
		
		if (capsuleCollider != null)
		{
			Vector3 center = capsuleCollider.center;
			center.y = defaultCapsuleColliderCenterY;
			capsuleCollider.center = center;
		}
		
		return state;
	}
	
	protected override void OnResetSettings()
	{
		base.OnResetSettings();
		detector.Reset();
		
		deathTime = 0f;
		definiteFallTime = 0f;
		
		if (indicator != null)
		{
			indicator.IsHidden = false;
		}
	}
	
	protected override void Reset()
	{
		base.Reset();
		
		// Removes the physics body added by StartFalling, restores the original layer and hides
		// the detector again.
		if (rb != null)
		{
			Destroy(rb);
			rb = null;
		}
		
		CachedGameObject.layer = defaultLayer;
		
		if (capsuleCollider != null)
		{
			capsuleCollider.enabled = true;
		}
		
		detector.CachedGameObject.SetActive(false);
	}
	
	public void ApplyDamage(float damage, Vector3 attackDirection)
	{
		// Hits after death are ignored, so the fall and the statistics are counted once.
		if (HP <= 0f)
		{
			return;
		}
		
		HP -= damage;
		OnDamageTaken(damage);
		
		//меняем на плоский вектор
		Vector3 dir = attackDirection;
		// An attack of (3, 4, 0) becomes (1, 0, 0). A purely vertical attack normalizes to zero
		// and gives no push.
		dir.y = 0f;
		dir.Normalize();
		
		if (HP <= 0f)
		{
			StartFalling(dir);
			
			GameClient.player.PlayerStatistics.DestroyedInteractiveTreesPerDay++;
			GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveTrees++;
			GameClient.player.PlayerStatistics.TotalChoppedTrees++;
		}
		else
		{
			IsProgressBarActive = true;
			
			if (hitSound)
			{
				audioSource.PlayOneShot(hitSound);
			}
		}
	}
	
	public void OnFallen()
	{
		if (rb != null)
		{
			rb.constraints = RigidbodyConstraints.FreezeAll;
			rb.freezeRotation = true;
		}
		
		if (capsuleCollider != null)
		{
			Vector3 center = capsuleCollider.center;
			center.y = defaultCapsuleColliderCenterY;
			capsuleCollider.center = center;
		}
		
		if (groundHitSound)
		{
			audioSource.PlayOneShot(groundHitSound);
		}
		
		// A fall landing at Time.time 20 with TTLAfterFall 0.5 dies at 20.5.
		deathTime = Time.time + TTLAfterFall;
		definiteFallTime = 0f;
	}
	
	private void StartFalling(Vector3 direction)
	{
		IsProgressBarActive = false;
		
		if (fallSound)
		{
			audioSource.PlayOneShot(fallSound);
		}
		
		if (capsuleCollider != null)
		{
			Vector3 center = capsuleCollider.center;
			//в связи с тем что при повалке дерево слегка наклоняется, при коллайдер приемлет новый центр с учетом компенсации заранее
			center.y = defaultCapsuleColliderCenterY - CollisionCenterCompensation;
			capsuleCollider.center = center;
		}
		
		CachedGameObject.layer = 29;
		
		rb = CachedGameObject.AddComponent<Rigidbody>();
		rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		// Freezing Y rotation keeps the tree from spinning around its trunk while it tips.
		rb.constraints = RigidbodyConstraints.FreezeRotationY;
		rb.drag = 1f;
		rb.angularDrag = 1f;
		
		rb.AddForce(direction * FallSpeed);
		
		detector.CachedGameObject.SetActive(true);
		// This is the fallback time that ends the fall if the detector never fires.
		definiteFallTime = Time.time + MaxFallTime;
		
		if (indicator != null)
		{
			indicator.IsHidden = true;
		}
	}
}
