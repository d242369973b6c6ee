/*
 * Each Act defers first to selectByAgression and leaves once aggression no longer picks an attack
 * state. Otherwise it measures the flat distance to targetPosition and does one of three things:
 * hand over to the paired attack state, walk closer, or stop, turn and start an attack animation
 * on the AttackDelay cooldown. inRange records that an attack is under way, so leaveRange stops it
 * once.
 */
using UnityEngine;

namespace AIHelpers
{
	/// <summary>
	/// The mob closes in on the player and strikes within its attack distance, melee or ranged (a
	/// ranged strike needs the player in sight). A mob with both switches to melee up close and back
	/// to ranged when the player gets away.
	/// </summary>
	public class AIAttackingState : AIState
	{
		protected readonly AIAttackingProperties properties;
		protected readonly bool ranged;

		private AIState otherAttackState;
		private float nextAttackTime;
		private bool inRange;

		public AIAttackingState(AIStateType type, BetterAI ai, AIAttackingProperties properties, bool ranged) : base(type, ai)
		{
			this.properties = properties;
			this.ranged = ranged;
		}

		public override void InitTransitions()
		{
			base.InitTransitions();
			// ?? binds tighter than ?:, so a ranged state pairs with melee and a melee state with
			// Kiting, else RangedAttacking.
			otherAttackState = ranged ? find(AIStateType.MeleeAttacking) : find(AIStateType.Kiting) ?? find(AIStateType.RangedAttacking);
		}

		public override void StateStart()
		{
			ai.State = MobState.Angry;
			inRange = false;
		}

		public override AIState Act()
		{
			AIState next = selectByAgression();
			// Compared with attackState rather than this, so either state of an attack pair stays
			// active while aggression holds at the attack level.
			if (next != attackState)
			{
				return next;
			}
			Vector3 target = targetPosition();
			Vector3 offset = target - ai.CachedTransform.position;
			offset.y = 0f;
			float sqrDist = offset.sqrMagnitude;
			if (otherAttackState != null)
			{
				float meleeDistance = ai.MeleeAttackingProperties.AttackDistance;
				// Hysteresis: with melee distance 2, ranged switches to melee at 2 or closer, and
				// melee switches back only beyond 4, since the squared test uses 4×. The gap stops
				// the switch from flipping every frame.
				if (ranged ? sqrDist <= meleeDistance * meleeDistance : sqrDist > 4f * meleeDistance * meleeDistance)
				{
					return otherAttackState;
				}
			}
			return attack(target, sqrDist);
		}

		protected virtual AIState attack(Vector3 target, float sqrDist)
		{
			if (sqrDist > properties.AttackDistance * properties.AttackDistance || ranged && !ai.VisionProperties.CanSeePlayerTarget())
			{
				leaveRange();
				// Stops at 80% of the attack distance so the mob ends up inside range.
				ai.MoveTowards(target, properties.Acceleration, properties.Speed, properties.AttackDistance * 0.8f, true, false);
				return this;
			}
			inRange = true;
			ai.State = MobState.Attacking;
			ai.StopMoving();
			ai.RotateTowards(target, sqrDist);
			if (Time.time >= nextAttackTime)
			{
				nextAttackTime = Time.time + properties.AttackDelay;
				// The integer Random.Range excludes its upper bound, giving variants
				// 1..AttackVariants.
				ai.StartAttack(Random.Range(1, properties.AttackVariants + 1), ranged, null);
			}
			return this;
		}

		protected void leaveRange()
		{
			if (inRange)
			{
				inRange = false;
				ai.StopAttacking();
				ai.State = MobState.Angry;
			}
		}

		public override void StateEnd()
		{
			leaveRange();
			ai.StopMoving();
		}
	}
}
