/*
 * Maps each AIStateType to a new state object bound to the given BetterAI. Both attacking types
 * share one class, which is told apart by the properties it gets and by a ranged flag.
 */
namespace AIHelpers
{
	/// <summary>
	/// Builds a BetterAI's states from its UsedStates.
	/// </summary>
	public static class AIStateFactory
	{
		public static AIState GetStateByType(AIStateType type, BetterAI ai)
		{
			switch (type)
			{
				case AIStateType.Unrest:
					return new AIUnrestState(ai);
				case AIStateType.Searching:
					return new AISearchingState(ai);
				case AIStateType.MeleeAttacking:
					return new AIAttackingState(type, ai, ai.MeleeAttackingProperties, false);
				case AIStateType.RangedAttacking:
					return new AIAttackingState(type, ai, ai.RangedAttackingProperties, true);
				case AIStateType.Kiting:
					return new AIKitingState(ai);
				case AIStateType.Nightmare:
					return new AINightmareState(ai);
				case AIStateType.Flying:
					return new AIFlyingState(ai);
				case AIStateType.Holder:
					return new AIHolderState(ai);
				// Wandering, and any value not listed above, falls through to the wandering state.
				default:
					return new AIWanderingState(ai);
			}
		}
	}
}
