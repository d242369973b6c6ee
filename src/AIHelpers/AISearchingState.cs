/*
 * Walks to the LastKnownPosition taken at StateStart, then stops and listens for ListenTime. After
 * that it picks a random point within SearchRadius of the current LastKnownPosition, walks there
 * and listens again, repeating. On any frame, aggression can hand over to another state.
 */
using UnityEngine;

namespace AIHelpers
{
	/// <summary>
	/// The mob goes where the player was last seen or heard, listens there, then looks around it.
	/// </summary>
	public class AISearchingState : AIState
	{
		private Vector3 destination;
		private float listenEndTime;

		public AISearchingState(BetterAI ai) : base(AIStateType.Searching, ai)
		{
		}

		public override void StateStart()
		{
			ai.State = MobState.LookingForPlayer;
			destination = ai.AgressionProperties.LastKnownPosition;
			listenEndTime = 0f;
		}

		public override AIState Act()
		{
			AIState next = selectByAgression();
			if (next != this)
			{
				return next;
			}
			AISearchingProperties properties = ai.SearchingProperties;
			// Zero means walking; a positive value means listening until that time.
			if (listenEndTime > 0f)
			{
				if (Time.time >= listenEndTime)
				{
					listenEndTime = 0f;
					Vector2 offset = Random.insideUnitCircle * properties.SearchRadius;
					destination = ai.AgressionProperties.LastKnownPosition + new Vector3(offset.x, 0f, offset.y);
				}
			}
			else if (ai.MoveTowards(destination, properties.Acceleration, properties.Speed, properties.StoppingDistance, true, false))
			{
				ai.StopMoving();
				ai.StartListening();
				listenEndTime = Time.time + properties.ListenTime;
			}
			return this;
		}

		public override void StateEnd()
		{
			ai.StopMoving();
		}
	}
}
