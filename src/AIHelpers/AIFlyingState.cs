/*
 * Moves a flying mob by writing its transform directly. Below AttackLevel, or while the climb-back
 * timer runs, it circles FlyHeight above home, or above LastKnownPosition once uneasy. Otherwise
 * it dives at the target's eye height and attacks within AttackDistance, then sets climbEndTime so
 * it circles again for AttackDelay seconds. After Die, Act only runs the fall until the body
 * lands.
 */
using System;
using UnityEngine;

namespace AIHelpers
{
	/// <summary>
	/// A flying mob moves by itself, without a navigation mesh: it circles over home while calm,
	/// dives at the player to strike when aggressive, climbs back after each strike, and falls to
	/// the ground when it dies.
	/// </summary>
	public class AIFlyingState : AIState
	{
		/// <summary>
		/// Layer mask for the downward raycast in fall.
		/// </summary>
		private const int GROUND_MASK = 5120;

		private Vector3 home;
		private float circleAngle;
		private float climbEndTime;
		private Action deathCallback;
		private bool dead;
		private bool falling;

		public AIFlyingState(BetterAI ai) : base(AIStateType.Flying, ai)
		{
			// Home is fixed at construction and never updated.
			home = ai.CachedTransform.position;
		}

		public override void StateStart()
		{
			ai.State = MobState.Idle;
		}

		public override AIState Act()
		{
			AIFlyingProperties properties = ai.FlyingProperties;
			Transform trans = ai.CachedTransform;
			if (dead)
			{
				if (falling)
				{
					fall(trans, properties);
				}
				return this;
			}

			AIAgressionController agression = ai.AgressionProperties;
			if (agression.Agression < agression.AttackLevel || Time.time < climbEndTime)
			{
				ai.State = agression.Agression >= agression.UnrestLevel ? MobState.LookingForPlayer : MobState.Idle;
				// Angular speed is linear speed over radius: FlySpeed 4 and radius 8 give 0.5
				// rad/s. The 0.1 floor avoids dividing by zero.
				circleAngle += properties.FlySpeed / Mathf.Max(properties.CircleRadius, 0.1f) * Time.deltaTime;
				Vector3 center = agression.Agression >= agression.UnrestLevel ? agression.LastKnownPosition : home;
				Vector3 point = center + new Vector3(Mathf.Cos(circleAngle), 0f, Mathf.Sin(circleAngle)) * properties.CircleRadius;
				point.y = center.y + properties.FlyHeight;
				flyTo(trans, point, properties.FlySpeed);
				return this;
			}

			Vector3 target = targetPosition() + Vector3.up * ai.VisionProperties.eyeHeight;
			if ((target - trans.position).sqrMagnitude > properties.AttackDistance * properties.AttackDistance)
			{
				ai.State = MobState.Angry;
				flyTo(trans, target, properties.DiveSpeed);
				return this;
			}
			ai.State = MobState.Attacking;
			ai.StartAttack(1, false, null);
			climbEndTime = Time.time + properties.AttackDelay;
			return this;
		}

		private void flyTo(Transform trans, Vector3 point, float speed)
		{
			Vector3 offset = point - trans.position;
			if (offset.sqrMagnitude < 0.0001f)
			{
				return;
			}
			Vector3 flat = new Vector3(offset.x, 0f, offset.z);
			if (flat.sqrMagnitude > 0.0001f)
			{
				trans.rotation = Quaternion.LookRotation(flat);
			}
			// Min keeps the step from overshooting the point, so the mob settles on it instead of
			// oscillating.
			trans.position += offset.normalized * Mathf.Min(speed * Time.deltaTime, offset.magnitude);
		}

		private void fall(Transform trans, AIFlyingProperties properties)
		{
			RaycastHit hit;
			Vector3 position = trans.position;
			position.y -= properties.FallSpeed * Time.deltaTime;
			// The ray starts 0.1 above the body so ground it rests on is still hit. The body lands
			// when no ground lies within 1000 below, or when this step reaches the hit point. Only
			// a real hit snaps the height.
			bool landed = !Physics.Raycast(trans.position + Vector3.up * 0.1f, Vector3.down, out hit, 1000f, GROUND_MASK) || position.y <= hit.point.y;
			if (landed && hit.collider != null)
			{
				position.y = hit.point.y;
			}
			trans.position = position;
			if (landed)
			{
				falling = false;
				// Runs once, since falling is cleared and Act skips fall from then on.
				deathCallback();
			}
		}

		/// <summary>
		/// Starts the fall; callback runs once the body reaches the ground.
		/// </summary>
		public void Die(Action callback)
		{
			ai.SetTrigger("Fall", true);
			deathCallback = callback;
			dead = true;
			falling = true;
		}
	}
}
