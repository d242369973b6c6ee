using UnityEngine;

namespace AIHelpers
{
	/// <summary>
	/// A ranged attacker that backs away whenever the player comes closer than MinDistance.
	/// </summary>
	public class AIKitingState : AIAttackingState
	{
		public AIKitingState(BetterAI ai) : base(AIStateType.Kiting, ai, ai.RangedAttackingProperties, true)
		{
		}

		protected override AIState attack(Vector3 target, float sqrDist)
		{
			AIKitingProperties kiting = ai.KitingProperties;
			if (sqrDist >= kiting.MinDistance * kiting.MinDistance)
			{
				return base.attack(target, sqrDist);
			}
			leaveRange();
			Vector3 away = ai.CachedTransform.position - target;
			away.y = 0f;
			ai.MoveTowards(ai.CachedTransform.position + away.normalized * kiting.MinDistance, kiting.Acceleration, kiting.Speed, 0.5f, true, false);
			return this;
		}
	}
}
