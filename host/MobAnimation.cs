using UnityEngine;

namespace Host
{
	/// <summary>
	/// Stands in for a creature's animation clips (art that is not here): the walk blend carries the
	/// body forward at the Animator's Speed and turns it at its Rotation (root motion), and an
	/// attack clip raises its damage event partway through, as the clips' events call DamageEvent.
	/// </summary>
	public class MobAnimation : MonoBehaviour
	{
		/// <summary>Metres a second at Speed 1 (a walk; 2 is a run).</summary>
		public float MetresPerSpeed = 1.5f;
		public float DegreesPerRotation = 180f;
		/// <summary>Seconds from an attack's start to its damage event.</summary>
		public float HitTime = 0.4f;

		static readonly string[] attacks = { "Attack1", "Attack2", "Attack3", "RangedAttack1", "RangedAttack2" };

		Animator animator;
		CharacterController body;
		float hitTime = -1f;

		void Awake()
		{
			animator = GetComponent<Animator>();
			body = GetComponent<CharacterController>();
		}

		void Update()
		{
			float dt = Time.deltaTime;
			transform.Rotate(0f, animator.GetFloat("Rotation") * DegreesPerRotation * dt, 0f);
			Vector3 forward = transform.forward;
			forward.y = 0f;
			Vector3 step = forward.normalized * animator.GetFloat("Speed") * MetresPerSpeed * dt;
			if (body != null && body.enabled)
				body.Move(step + Physics.gravity * dt * dt);
			else
				transform.position += step;

			foreach (string attack in attacks)
			{
				if (animator.GetBool(attack))
				{
					animator.ResetTrigger(attack);
					hitTime = Time.time + HitTime;
				}
			}
			if (animator.GetBool("StopAttack"))
			{
				animator.ResetTrigger("StopAttack");
				hitTime = -1f;
			}
			if (hitTime >= 0f && Time.time >= hitTime)
			{
				hitTime = -1f;
				SendMessage("DamageEvent", 1f);
			}
		}
	}
}
