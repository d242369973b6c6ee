namespace AIHelpers
{
	/// <summary>
	/// A disturbed mob: it stands uneasy, turned toward where it noticed the player.
	/// </summary>
	public class AIUnrestState : AIState
	{
		public AIUnrestState(BetterAI ai) : base(AIStateType.Unrest, ai)
		{
		}

		public override void StateStart()
		{
			ai.State = MobState.LookingForPlayer;
			ai.StopMoving();
			ai.SetUnrest(true);
		}

		public override AIState Act()
		{
			AIState next = selectByAgression();
			if (next == this)
			{
				ai.RotateTowards(targetPosition(), 0f);
			}
			return next;
		}

		public override void StateEnd()
		{
			ai.SetUnrest(false);
		}
	}
}
