/*
 * Moves a thrown projectile (small object, javelin, grenade or molotov) along a closed-form
 * ballistic arc toward a fixed point or a tracked transform. On impact it damages, explodes or
 * hands off to a debuff manager, plays a hit sound and alerts AI. Start records the launch point
 * and solves the launch speeds. Update then places the object by elapsed time until
 * OnCollisionEnter or a grenade detonation sets bHit. After that, Update switches to showing a
 * distance-faded outline, letting a reusable item be picked up, and later removing the rigidbody
 * or destroying the object. Spawners must assign TargetPosition or TargetTransform before Start
 * runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Debuffs;

public class Throwable : CachedMonoBehaviour
{
	/// <summary>
	/// Index of the previously chosen clip for each sound array, passed by reference to
	/// Useful.GetRandomSound in playHitSound; -1 until a clip has been picked.
	/// </summary>
	private int lastHitSoundIndex = -1;
	private int lastMobHitSoundIndex = -1;
	/// <summary>
	/// Overwritten in Awake by the material's own _Outline value, which Update scales by distance
	/// once the object has landed.
	/// </summary>
	private float defaultOutlineWidth = 0.003f;
	/// <summary>
	/// Every object this projectile has touched, so OnCollisionEnter never reacts twice to the same
	/// object.
	/// </summary>
	private HashSet<GameObject> eneteredGameobjectsSet = new HashSet<GameObject>();
	/// <summary>
	/// Squared horizontal distance (100 units) at which SetUpSpeeds reaches MaxXSpeed; farther
	/// targets are clamped to that speed.
	/// </summary>
	private const float SqrMaxPossibleDist = 10000f;
	
	public enum Types
	{
		SMALL_OBJECT,
		JAVELIN,
		GRENADE,
		MOLOTOV_COCKTAIL
	}
	
	public Types Type;
	
	/// <summary>
	/// Seconds after landing before Update removes the rigidbody, or destroys grenades and
	/// molotovs; -1 never schedules that.
	/// </summary>
	public float RigidBodyTTL = -1f;
	/// <summary>
	/// Seconds after Awake at which a projectile that has not landed destroys itself.
	/// </summary>
	public float TTL = 10f;
	public float MinPickupDistance = 1.5f;
	[HideInInspector]
	[SerializeField]
	public int ItemID = -1;
	
	public MeshRenderer OutlineMesh;
	
	public float HitSoundRange = 5f;
	public float HitSoundAggressionPoints = 10f;
	public float HitSoundMemoryTime = 7f;
	public AudioClip[] HitSounds;
	public AudioClip[] MobHitSounds;
	
	public float JavelinSplashDamageRadius = 0.5f;

	[NonSerialized]
	[HideInInspector]
	public Vector3 TargetPosition = Vector3.zero; // This also serves as target position for the target transform. Position will be continously updated
	public bool CanBeReused = true;
	public LayerMask ExplosionMask = 15873;
	[NonSerialized]
	[HideInInspector]
	public Transform TargetTransform;
	/// <summary>
	/// When true, Update snaps the object onto TargetPosition once it is within Size of it, and
	/// grenades and molotovs detonate there.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public bool ShouldCheck;

	public float MinDamage { get; set; }

	public float MaxDamage { get; set; }

	public float ExplosionRadius { get; set; }

	public float ExplosionDamage { get; set; }
	public Vector3 ThrowOffset = Vector3.zero;
	public float GravityAcceleration = (float)9.8;
	public LayerMask CollisionMask = 1611150336;
	public float MinXSpeed = (float)5;
	public float MaxXSpeed = (float)40;
	public float Size = (float)0.2;
	public float AutoAimAngle = (float)10;
	public float DamagePercentageLoss = (float)1;

	[SerializeField]
	[HideInInspector]
	public int PropertyID = -1;

	private static int shaderOutlinePropertyID = -1;
	
	private void Awake()
	{
		// The shader property ID is static, so it is looked up only by the first instance.
		if (shaderOutlinePropertyID == -1)
		{
			shaderOutlinePropertyID = Shader.PropertyToID("_Outline");
		}
		
		liquidationTime = Time.time + (float)TTL;
		sqrMinPickupDistance = MinPickupDistance * MinPickupDistance;
		audioSource = GetComponent<AudioSource>();
		
		if (OutlineMesh != null)
		{
			meshRenderer = OutlineMesh;
		}
		else
		{
			meshRenderer = GetComponent<MeshRenderer>();
			
			if (meshRenderer == null)
			{
				meshRenderer = GetComponentInChildren<MeshRenderer>();
			}
		}
		
		// The material's outline width is remembered, and then a per-renderer override of 0 hides
		// the outline until the projectile lands.
		defaultOutlineWidth = meshRenderer.sharedMaterial.GetFloat(shaderOutlinePropertyID);
		
		propertyBlock = new MaterialPropertyBlock();
		propertyBlock.SetFloat(shaderOutlinePropertyID, 0f);
		meshRenderer.SetPropertyBlock(propertyBlock);
		
		if (Type == Types.MOLOTOV_COCKTAIL)
		{
			debuffsManager = GetComponent<DebuffsManager>();
		}
		
		// Read by OnCollisionEnter to ignore layer 10 contacts during the first 0.05 s after
		// spawning.
		initializationTime = Time.time;
	}

	/// <summary>
	/// Solves the arc for a target, measured from initialPos. Horizontal speed grows with squared
	/// distance, e.g. 50 units gives 2500/10000 = 0.25, so 0.25 * (40 - 5) + 5 = 13.75 with default
	/// speeds. Flight time is then t = d / speedX, and SpeedY = dy / t + g * t / 2 makes the height
	/// equal dy at that time.
	/// </summary>
	private void SetUpSpeeds(Vector3 targetPos)
	{
		TargetPosition = targetPos;
		Vector3 dist = targetPos - initialPos;
		float dy = dist.y;
		dist.y = 0;
		float distSqr = dist.sqrMagnitude;
		float speedX = Mathf.Clamp01(distSqr/SqrMaxPossibleDist) * (MaxXSpeed-MinXSpeed) + MinXSpeed;
		float distMagnitude = Mathf.Sqrt(distSqr);

		SpeedX = dist * speedX / distMagnitude;
		SpeedY = (speedX * dy)/distMagnitude + (GravityAcceleration * distMagnitude)/(speedX * 2);
	}

	private Vector3 initialPos = Vector3.zero;
	private Vector3 SpeedX = Vector3.zero;
	private float SpeedY;
	private float totalTime;
	private float liquidationTime;
	private float initializationTime;
	
	private void Start()
	{
		// The launch point is fixed here; every later position is computed from it, not from the
		// previous frame.
		initialPos = CachedTransform.position;
		
		// If this is projectile with the standard trajectory, then we should find out speed parameters at the very beginning, otherwise they will be updated constantly
		if (TargetTransform == null)
		{
			SetUpSpeeds(TargetPosition);
		}
		
		totalTime = 0;
		if (TargetTransform != null)
		{
			// Update aims at the centre of this collider's bounds rather than the transform origin
			// when a collider exists.
			targetCollider = TargetTransform.collider;
		}
	}
	
	private Vector3 lastDirection = Vector3.zero;

	private Collider targetCollider;
	private DebuffsManager debuffsManager;

	private void Update()
	{
		bInitialized = true;
		
		if (!bHit)
		{
			totalTime += Time.deltaTime;
			Vector3 move;
			// This snap branch does not set bHit for small objects or javelins, so they stay
			// pinned at the target until a collision or TTL ends them.
			if (ShouldCheck && (CachedTransform.position - TargetPosition).sqrMagnitude < Size * Size)
			{
				move = TargetPosition;
				if (!bHit)
				{
					if (Type == Types.GRENADE || Type == Types.MOLOTOV_COCKTAIL)
					{
						GrenadeExplosion();
					}
				}
			}
			else
			{
				// For a tracked target the speeds are re-solved every frame. The whole arc from
				// initialPos is then re-evaluated at the same totalTime, which bends the path
				// toward the moving target.
				if (TargetTransform != null)
				{
					if (targetCollider != null)
					{
						SetUpSpeeds(targetCollider.bounds.center);
					}
					else
					{
						SetUpSpeeds(TargetTransform.position);
					}
				}
				
				move = initialPos + SpeedX * totalTime;
				// Height is y0 + SpeedY * t - g * t * t / 2, written in factored form.
				move.y += (SpeedY - GravityAcceleration * totalTime / 2) * totalTime;
				// Kept as the travel direction for javelin facing and for the hit direction passed
				// to ApplyDamage.
				lastDirection = move - CachedTransform.position;
				if (Type == Types.JAVELIN && lastDirection != Vector3.zero)
				{
					CachedTransform.rotation = Quaternion.LookRotation(lastDirection);
				}
			}
			CachedTransform.position = move;
		}
		
		// liquidationTime is zeroed so the destroy is requested only once.
		if (!bHit && liquidationTime > 0f && Time.time >= liquidationTime)
		{
			liquidationTime = 0f;
			Destroy(CachedGameObject);
		}
		else if (CanBeReused && FPSPlayer.Instance != null && Time.realtimeSinceStartup >= nextDistanceUpdateTime && !FPSPlayer.Instance.IsDead)
		{
			Vector3 pos = CachedTransform.position;
			
			// Flat sphere to calculate distance only as 2D
			if (Mathf.Abs(FPSPlayer.Instance.CachedTransform.position.y - pos.y) <= FPSPlayer.Instance.Collision.bounds.size.y * 0.5f)
			{
				pos.y = FPSPlayer.Instance.CachedTransform.position.y;
			}
			
			float distSqr = (pos - FPSPlayer.Instance.CachedTransform.position).sqrMagnitude;
			
			// A landed object within MinPickupDistance goes to the inventory as a single clone of
			// the shop item with ItemID. If no item is found, nothing happens and the outline is
			// left as it was.
			if (bHit && distSqr <= sqrMinPickupDistance)
			{
				Item item = ShopsManager.S.GetAnyShopItem(ItemID);
				
				if (item != null)
				{
					item = item.Clone();
					item.Amount = 1;
					GameClient.player.Inventory.AddItem(item, false);
					HUD.Instance.ShowPopupMessage(HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY, item.Title, 1f, UIColors.Instance.ItemPickupMessageColor, "Items", item.IconName, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);
					
					Destroy(CachedGameObject);
				}
			}
			else
			{
				float outlineWidth = 0f;
				
				if (bHit)
				{
					if (distSqr <= GameSettings.S.SqrMaxOutlineVisibilityDistance)
					{
						outlineWidth = defaultOutlineWidth;
					}
					else if (distSqr <= GameSettings.S.SqrTotalOutlineVisibilityDistance)
					{
						outlineWidth = defaultOutlineWidth * (1f - (distSqr - GameSettings.S.SqrMaxOutlineVisibilityDistance) / (GameSettings.S.SqrTotalOutlineVisibilityDistance - GameSettings.S.SqrMaxOutlineVisibilityDistance));
					}
				}
				
				propertyBlock.Clear();
				propertyBlock.SetFloat(shaderOutlinePropertyID, outlineWidth);
				meshRenderer.SetPropertyBlock(propertyBlock);
			}
			
			nextDistanceUpdateTime = Time.realtimeSinceStartup + 0.1f;
		}
		
		// rigidBodyDeactivationTime is set only in OnCollisionEnter when RigidBodyTTL is not -1.
		if (rigidBodyDeactivationTime > 0f && Time.time >= rigidBodyDeactivationTime && bHit)
		{
			if (Type == Types.GRENADE || Type == Types.MOLOTOV_COCKTAIL)
			{
				Destroy(CachedGameObject);
			}
			else
			{
				Destroy(rigidbody);
				
				// Once the rigidbody is gone, the object is reparented under the scene parent that
				// G.S.GetObjectParent returns for it.
				CachedTransform.parent = G.S.GetObjectParent(CachedGameObject);
			}
		}
	}
	
	/// <summary>
	/// Damages and pushes everything in ExplosionMask within ExplosionRadius that the blast can
	/// reach, and marks the projectile as hit.
	/// </summary>
	private void GrenadeExplosion()
	{
		Vector3 explosionPos = CachedTransform.position;
		
		if (ExplosionSound != null)
		{
			audioSource.PlayOneShot(ExplosionSound);
		}
		
		Collider[] explosionColliders = Physics.OverlapSphere(explosionPos, ExplosionRadius, ExplosionMask.value);
		
		for (int i = 0; i < explosionColliders.Length; i++)
		{
			GameObject curObj = explosionColliders[i].gameObject;
			Vector3 objPos = curObj.transform.position;
			RaycastHit hit;
			
			// A target counts as reachable if nothing blocks the line, or if the first thing hit
			// is that target's own collider.
			if (!Physics.Linecast(explosionPos, objPos, out hit, ExplosionMask.value) || hit.collider == explosionColliders[i])
			{
				// The target is moved to the explosion's height, so falloff uses horizontal
				// distance only.
				objPos.y = explosionPos.y;
				
				// The squared distance is divided by the squared radius, so the
				// falloff is 1 - sqrt(d*d / (R*R)). Example: R = 4 and d = 1 gives 1 - sqrt(0.0625) =
				// 0.75.
				float normalizedDamageOverDistance = 1f - Mathf.Clamp01(Mathf.Sqrt((objPos - explosionPos).sqrMagnitude / (ExplosionRadius * ExplosionRadius)));
				float damage = ExplosionDamage * normalizedDamageOverDistance;
				bool bApplyImpulse = true;
				
				switch (curObj.layer)
				{
					// A character with CharacterDamage takes the damage but gets no physics
					// impulse; without that component the impulse still applies.
					case 13:
						CharacterDamage characterDamage = curObj.GetComponent<CharacterDamage>();
						
						if (characterDamage != null)
						{
							characterDamage.ApplyDamage(damage, Vector3.zero, CachedTransform, DamageType.PHYSICAL, 0f, false);
							bApplyImpulse = false;
						}
						
						break;
					case 19:
						// Only the first of BreakableObject, ExplosiveObject and MineExplosion
						// found on the object receives the damage.
						BreakableObject breakableObject = curObj.GetComponent<BreakableObject>();
						
						if (breakableObject != null)
						{
							breakableObject.ApplyDamage(damage);
						}
						else
						{
							ExplosiveObject explosiveObject = curObj.GetComponent<ExplosiveObject>();
							
							if (explosiveObject != null)
							{
								explosiveObject.ApplyDamage(damage);
							}
							else
							{
								MineExplosion mineExplosion = curObj.GetComponent<MineExplosion>();
								
								if (mineExplosion != null)
								{
									mineExplosion.ApplyDamage(damage);
								}
							}
						}
						
						break;
					case 11:
						FPSPlayer fpsPlayer = curObj.GetComponent<FPSPlayer>();

						if (fpsPlayer != null)
						{
							fpsPlayer.ApplyDamage(CachedTransform, damage, DamageType.PHYSICAL, DeathReason.EXPLOSION, false, CharacterDamage.DamageDirection.UNKNOWN_SIDE, false, null);
						}

						break;
				}
				
				Rigidbody curObjRb = curObj.rigidbody;
				
				if (curObjRb != null && bApplyImpulse)
				{
					// The damage value itself is used as the explosion force.
					curObjRb.AddExplosionForce(damage, explosionPos, ExplosionRadius);
				}
			}
		}
		
		bHit = true;
	}
	
	[SerializeField]
	[HideInInspector]
	public SelfDestroyer ExplosionEffect;
	public AudioClip ExplosionSound;
	
	private bool bInitialized;
	private bool bHit;
	private float sqrMinPickupDistance;
	private float nextDistanceUpdateTime;
	private float rigidBodyDeactivationTime;

	private AudioSource audioSource;
	private MeshRenderer meshRenderer;
	private GameObject enteredGameObject;
	private MaterialPropertyBlock propertyBlock;
	
	private void OnCollisionEnter(Collision collision)
	{
		GameObject otherObject = collision.gameObject;
		
		// The hit is ignored before the first Update, after landing, on layer 10 contact within
		// 0.05 s of spawn, and on any layer other than 10 or 13. It is also ignored while another
		// contact is open or the object was touched before.
		if (!bInitialized || bHit || (otherObject.layer == 10 && Time.time - initializationTime < 0.05f) || ((otherObject.layer != 10 && otherObject.layer != 13) || (enteredGameObject != null || eneteredGameobjectsSet.Contains(otherObject))))
		{
			return;
		}
		
		enteredGameObject = otherObject;
		eneteredGameobjectsSet.Add(otherObject);

		// Grenades and molotovs always play the surface sound, even when they strike layer 13.
		bool bHitMob = Type != Types.GRENADE && Type != Types.MOLOTOV_COCKTAIL && otherObject.layer == 13;
		playHitSound(bHitMob);

		if (Type == Types.GRENADE)
		{
			GrenadeExplosion();
		}
		else if (Type == Types.MOLOTOV_COCKTAIL)
		{
			Vector3 explosionPos = CachedTransform.position;
			
			if (ExplosionSound != null)
			{
				audioSource.PlayOneShot(ExplosionSound);
			}
			
			debuffsManager.ProcessExplosion(CachedGameObject, null);
			
			bHit = true;
		}
		else if (bHitMob)
		{
			// Damage falls by DamagePercentageLoss percent per unit of horizontal flight distance.
			// For example, 20 units at 1 percent gives 0.8, and the factor is floored at 0 from
			// 100 units.
			Vector3 moveDistance = initialPos - CachedTransform.position;
			moveDistance.y = 0f;
			float normalizedDamageFactor = 1f - moveDistance.magnitude * DamagePercentageLoss / 100f;
			
			if (normalizedDamageFactor < 0f)
			{
				normalizedDamageFactor = 0f;
			}
			
			float damage = Mathf.Round(UnityEngine.Random.Range(MinDamage, MaxDamage) * GameClient.player.PlayerData.Boosts.WeaponDamageFactor * normalizedDamageFactor);
			CharacterDamage characterDamage = otherObject.GetComponent<CharacterDamage>();
			
			if (characterDamage != null)
			{
				characterDamage.ApplyDamage(damage, lastDirection, CachedTransform, DamageType.PHYSICAL, 0f, true);
				
				// bHit is set only if CharacterDamage was found; otherwise the object falls
				// through to the landing code below.
				bHit = true;
			}
		}
		else
		{
			LayerMask mask = 8192;
			// Only the first collider the splash sphere returns receives damage, with no distance
			// falloff.
			Collider[] col = Physics.OverlapSphere(CachedTransform.position, JavelinSplashDamageRadius, mask.value);
			
			if (col.Length > 0)
			{
				float damage = Mathf.Round(UnityEngine.Random.Range(MinDamage, MaxDamage) * GameClient.player.PlayerData.Boosts.WeaponDamageFactor);
				CharacterDamage characterDamage = col[0].gameObject.GetComponent<CharacterDamage>();
				
				if (characterDamage != null)
				{
					characterDamage.ApplyDamage(damage, lastDirection, CachedTransform, DamageType.PHYSICAL, 0f, true);
					
					bHit = true;
				}
			}
		}
		
		if (ExplosionEffect != null)
		{
			SelfDestroyer explosion = (SelfDestroyer)Instantiate(ExplosionEffect);
			Transform explosionTransform = explosion.transform;
			explosionTransform.parent = G.S.GetObjectParent(explosionTransform.gameObject);
			// Adding rather than assigning keeps the effect prefab's own position as an offset
			// from the impact point.
			explosionTransform.position += CachedTransform.position;
		}
		
		// Small objects and javelins that dealt damage, or that are not reusable, are destroyed
		// here. Grenades and molotovs continue and are later removed by the rigidbody timer.
		if (bHit || !CanBeReused)
		{
			if (Type != Types.GRENADE && Type != Types.MOLOTOV_COCKTAIL)
			{
				Destroy(CachedGameObject);
				
				return;
			}
		}
		
		if (Type == Types.JAVELIN)
		{
			// A landed javelin swaps its solid collider for the first child collider found.
			Collider regularCollider = collider;
			Collider triggerCollider = null;
			
			for (int i = 0; i < CachedTransform.childCount; i++)
			{
				triggerCollider = CachedTransform.GetChild(i).collider;
				
				if (triggerCollider != null)
				{
					break;
				}
			}
			
			regularCollider.enabled = false;
			triggerCollider.enabled = true;
		}
		
		if (RigidBodyTTL != -1)
		{
			rigidBodyDeactivationTime = Time.time + RigidBodyTTL;
		}
		
		// Freeing the constraints lets physics take over the landed object.
		rigidbody.constraints = RigidbodyConstraints.None;
		
		// Reaching this point marks the object as landed, which enables the outline and pickup in
		// Update.
		bHit = true;
	}
	
	private void OnCollisionExit(Collision collision)
	{
		// Only leaving the current contact object reopens OnCollisionEnter; the set still blocks
		// that object for good.
		if (enteredGameObject != null && enteredGameObject == collision.gameObject)
		{
			enteredGameObject = null;
		}
	}
	
	private void playHitSound(bool bMobHit)
	{
		AudioClip[] array = bMobHit ? MobHitSounds : HitSounds;
		
		// With no clips or no AudioSource the method returns early, so the AI is not alerted
		// either.
		if (array.Length == 0 || audioSource == null)
		{
			return;
		}
		
		AudioClip newSound = bMobHit ? Useful.GetRandomSound(ref MobHitSounds, ref lastMobHitSoundIndex) : Useful.GetRandomSound(ref HitSounds, ref lastHitSoundIndex);
		
		if (newSound == null)
		{
			// Falls back to the first clip if the random pick returned null.
			newSound = array[0];
		}
		
		if (newSound != null)
		{
			audioSource.PlayOneShot(newSound);
		}
		
		// Noise strength is scaled by the player's MovementNoiseFactor boost before the AI is told
		// of the sound at the impact point.
		float aggresionPoints = HitSoundAggressionPoints * GameClient.player.PlayerData.Boosts.MovementNoiseFactor;
		AI.OnHeardSound(new HeardSoundData(HitSoundRange, CachedTransform.position, HitSoundMemoryTime, aggresionPoints, false));
	}
}
