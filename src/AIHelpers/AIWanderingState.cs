/*
 * Makes a calm mob idle for a random time, then walk to a random point within Radius of where it
 * stood when the state was built, and repeat. Each tick it first hands control to whatever state
 * selectByAgression picks.
 */
using UnityEngine;

namespace AIHelpers
{
	/// <summary>
	/// The calm behaviour: walk to a random point around home, idle a while, repeat.
	/// </summary>
	public class AIWanderingState : AIState
	{
		private Vector3 home;
		private Vector3 destination;
		private bool walking;
		private float idleEndTime;

		public AIWanderingState(BetterAI ai) : base(AIStateType.Wandering, ai)
		{
			// Home is fixed when the state is built, so wandering circles that spot rather than
			// the mob's current position.
			home = ai.CachedTransform.position;
		}

		public override void StateStart()
		{
			ai.State = MobState.Idle;
			walking = false;
			idleEndTime = Time.time + Random.Range(ai.WanderingProperties.MinIdleTime, ai.WanderingProperties.MaxIdleTime);
		}

		public override AIState Act()
		{
			AIState next = selectByAgression();
			if (next != this)
			{
				return next;
			}
			AIWanderingProperties properties = ai.WanderingProperties;
			if (walking)
			{
				if (ai.MoveTowards(destination, properties.Acceleration, properties.Speed, properties.StoppingDistance, true, false))
				{
					walking = false;
					ai.StopMoving();
					idleEndTime = Time.time + Random.Range(properties.MinIdleTime, properties.MaxIdleTime);
				}
			}
			else if (Time.time >= idleEndTime)
			{
				// Picks a random point in a flat disc; with Radius 10, offset (0.5, -0.2) gives
				// home plus (5, 0, -2).
				Vector2 offset = Random.insideUnitCircle * properties.Radius;
				destination = home + new Vector3(offset.x, 0f, offset.y);
				walking = true;
			}
			return this;
		}

		public override void StateEnd()
		{
			ai.StopMoving();
		}
	}
}
