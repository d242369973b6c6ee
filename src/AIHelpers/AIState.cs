using UnityEngine;

namespace AIHelpers
{
	/// <summary>
	/// One behaviour of a BetterAI. Each frame Act runs the behaviour and returns the state to be in
	/// next (itself to stay). By default the mob's aggression picks it: attacking at the attack
	/// level, then searching, then unrest, else the calm state.
	/// </summary>
	public abstract class AIState
	{
		public readonly AIStateType Type;

		protected readonly BetterAI ai;

		protected AIState attackState;
		protected AIState searchState;
		protected AIState unrestState;
		protected AIState calmState;

		protected AIState(AIStateType type, BetterAI ai)
		{
			Type = type;
			this.ai = ai;
		}

		/// <summary>
		/// Finds the states this one can hand over to; every state exists by then.
		/// </summary>
		public virtual void InitTransitions()
		{
			attackState = find(AIStateType.Kiting) ?? find(AIStateType.RangedAttacking) ?? find(AIStateType.MeleeAttacking);
			searchState = find(AIStateType.Searching);
			unrestState = find(AIStateType.Unrest);
			calmState = find(AIStateType.Wandering) ?? ai.possibleStates[0];
		}

		protected AIState find(AIStateType type)
		{
			for (int i = 0; i < ai.possibleStates.Count; i++)
			{
				if (ai.possibleStates[i].Type == type)
				{
					return ai.possibleStates[i];
				}
			}
			return null;
		}

		public virtual void StateStart()
		{
		}

		public virtual void StateEnd()
		{
		}

		public abstract AIState Act();

		/// <summary>
		/// Damage the mob just took.
		/// </summary>
		public virtual void ProcessDamaging(float amount)
		{
		}

		protected AIState selectByAgression()
		{
			AIAgressionController agression = ai.AgressionProperties;
			if (attackState != null && agression.Agression >= agression.AttackLevel)
			{
				return attackState;
			}
			if (searchState != null && agression.Agression >= agression.SearchLevel)
			{
				return searchState;
			}
			if (unrestState != null && agression.Agression >= agression.UnrestLevel)
			{
				return unrestState;
			}
			return calmState;
		}

		/// <summary>
		/// Where the mob believes the player is: in sight, or last seen or heard.
		/// </summary>
		protected Vector3 targetPosition()
		{
			return ai.CurrentTarget != null ? ai.CurrentTarget.position : ai.AgressionProperties.LastKnownPosition;
		}
	}
}
