/*
 * Update reads input, then stamina, then breath each frame, storing inputX, inputY, sprinting and
 * jumpRequested, which FixedUpdate turns into rigidbody velocity at the physics rate. Stamina
 * stays between 0 and 100, and once it is empty cancelSprint stays set until the sprint key is
 * released. Breath counts down from breathTime only while the water reaches eye height. Footstep
 * noise builds up from the horizontal distance moved in each physics step.
 */
using UnityEngine;

/// <summary>
/// Moves the player's rigidbody from the movement input (the FPSPlayer's keys, or the axes): walking,
/// sprinting on stamina, jumping, slowed by water. It makes the footstep noise the mobs hear, and
/// under water the player holds their breath, then drowns.
/// </summary>
public class FPSRigidBodyWalker : CachedMonoBehaviour
{
	public float walkSpeed = 4f;
	public float sprintSpeed = 7f;
	public float jumpSpeed = 5f;
	public LayerMask groundMask = 1 << 0 | 1 << 10;

	public float staminaDrainRate = 15f;
	public float staminaRecoveryRate = 10f;

	public float eyeHeight = 1.6f;
	public float breathTime = 15f;
	public float drownDamagePerSecond = 10f;

	public float walkNoiseRange = 8f;
	public float sprintNoiseRange = 16f;
	public float stepNoiseAgression = 5f;
	public float stepNoiseMemoryTime = 5f;
	public float stepDistance = 2f;
	public AudioClip[] footsteps = new AudioClip[0];

	[HideInInspector]
	public SmoothMouseLook SmoothMouseLookComponent;
	[HideInInspector]
	public float inputX;
	[HideInInspector]
	public float inputY;
	[HideInInspector]
	public bool cancelSprint;
	[HideInInspector]
	public bool holdingBreath;
	[HideInInspector]
	public bool drowning;
	public bool flyMode;

	private FPSPlayer player;
	private Rigidbody body;
	private AudioSource audioSource;
	private bool sprinting;
	private bool jumpRequested;
	private float stamina = 100f;
	private int shownStamina = -1;
	private float breath;
	private float nextDrownDamageTime;
	private float stepProgress;
	private int lastFootstepIndex = -1;

	void Awake()
	{
		player = GetComponent<FPSPlayer>();
		body = GetComponent<Rigidbody>();
		audioSource = GetComponent<AudioSource>();
		SmoothMouseLookComponent = GetComponentInChildren<SmoothMouseLook>();
		breath = breathTime;
	}

	void Update()
	{
		readInput();
		updateStamina();
		updateBreath();
	}

	private void readInput()
	{
		// In these states input and sprint are zeroed, so FixedUpdate sets the horizontal velocity
		// to zero.
		if (player.IsDead || player.IsKnockedDown || player.QTEMode || GameClient.player.PlayerData.MovementBlocksCount > 0)
		{
			inputX = 0f;
			inputY = 0f;
			sprinting = false;
			return;
		}
		if (player.useAxisInput)
		{
			inputX = Input.GetAxis("Horizontal");
			inputY = Input.GetAxis("Vertical");
		}
		else
		{
			inputX = (Input.GetKey(player.strafeRight) ? 1f : 0f) - (Input.GetKey(player.strafeLeft) ? 1f : 0f);
			inputY = (Input.GetKey(player.moveForward) ? 1f : 0f) - (Input.GetKey(player.moveBack) ? 1f : 0f);
		}
		// Releasing sprint clears cancelSprint, so after stamina runs out the key must be pressed
		// again to sprint.
		if (!Input.GetKey(player.sprint))
		{
			cancelSprint = false;
		}
		sprinting = Input.GetKey(player.sprint) && !cancelSprint && inputY > 0f && stamina > 0f && !player.DisfunctionData.DisableSprint;
		if (Input.GetKeyDown(player.jump) && !flyMode)
		{
			jumpRequested = true;
		}
	}

	private void updateStamina()
	{
		// With the defaults, sprinting empties full stamina in about 6.7 seconds (100 / 15), and
		// recovery refills it in 10 seconds.
		stamina = Mathf.Clamp(stamina + (sprinting ? -staminaDrainRate : staminaRecoveryRate) * Time.deltaTime, 0f, 100f);
		if (stamina <= 0f)
		{
			cancelSprint = true;
		}
		// The HUD is told only when the rounded percent changes.
		int percent = Mathf.RoundToInt(stamina);
		if (percent != shownStamina && HUD.Instance != null)
		{
			shownStamina = percent;
			HUD.Instance.UpdateStamina(percent);
		}
	}

	private void updateBreath()
	{
		bool headUnderWater = player.IsInWater && player.WaterDepth >= eyeHeight;
		if (!headUnderWater)
		{
			// Leaving the water refills breath fully at once rather than gradually.
			breath = breathTime;
			holdingBreath = false;
			drowning = false;
			return;
		}
		breath -= Time.deltaTime;
		holdingBreath = breath > 0f;
		drowning = !holdingBreath;
		// With the defaults, 15 seconds of held breath pass, then 10 damage is dealt at once and
		// again each second after.
		if (drowning && Time.time >= nextDrownDamageTime)
		{
			nextDrownDamageTime = Time.time + 1f;
			player.ApplyDamage(null, drownDamagePerSecond, Debuffs.DamageType.NOTYPE, DeathReason.UNKNOWN, false);
		}
	}

	void FixedUpdate()
	{
		body.useGravity = !flyMode;
		Vector3 forward = SmoothMouseLookComponent.CachedTransform.forward;
		forward.y = 0f;
		forward.Normalize();
		// Forward turned 90 degrees about the up axis, for example forward (0,0,1) gives right
		// (1,0,0).
		Vector3 right = new Vector3(forward.z, 0f, -forward.x);
		// Clamping keeps diagonal input from being faster: (1,1) has length about 1.41 and is
		// scaled down to 1 before speed and the water modifier apply.
		Vector3 move = Vector3.ClampMagnitude(forward * inputY + right * inputX, 1f) * (sprinting ? sprintSpeed : walkSpeed) * player.WaterSpeedModifier;

		Vector3 velocity = body.velocity;
		// Only x and z are replaced, so y keeps gravity's effect unless a jump sets it.
		velocity.x = move.x;
		velocity.z = move.z;
		if (jumpRequested)
		{
			// The request is used up in the next physics step even when not grounded, so a press
			// in mid-air does not jump on landing.
			jumpRequested = false;
			if (isGrounded())
			{
				velocity.y = jumpSpeed;
			}
		}
		body.velocity = velocity;

		makeStepNoise(move.magnitude * Time.fixedDeltaTime);
	}

	private bool isGrounded()
	{
		return Physics.Raycast(CachedTransform.position, Vector3.down, player.Collision.height * 0.5f + 0.2f, groundMask.value);
	}

	/// <summary>
	/// Every stepDistance walked is a footstep: its sound plays and the mobs may hear it, farther
	/// when sprinting.
	/// </summary>
	private void makeStepNoise(float distance)
	{
		// For example, walking at 4 per second with a 0.02 second physics step adds 0.08 a step,
		// so a footstep comes every 25 steps at stepDistance 2.
		stepProgress += distance;
		if (stepProgress < stepDistance)
		{
			return;
		}
		// Resetting to zero drops any distance moved past stepDistance.
		stepProgress = 0f;
		if (audioSource != null && footsteps.Length > 0)
		{
			AudioClip clip = Useful.GetRandomSound(ref footsteps, ref lastFootstepIndex);
			if (clip != null)
			{
				audioSource.PlayOneShot(clip);
			}
		}
		// Boosts scale only the noise's aggression, not its range.
		float noiseFactor = GameClient.player.PlayerData.Boosts.MovementNoiseFactor;
		AI.OnHeardSound(new HeardSoundData(sprinting ? sprintNoiseRange : walkNoiseRange, CachedTransform.position, stepNoiseMemoryTime, stepNoiseAgression * noiseFactor, false));
	}
}
