using UnityEngine;

namespace AIHelpers
{
	/// <summary>
	/// A holder never moves: it grabs a player who comes within GrabDistance and holds them (the
	/// player cannot move) for HoldTime, striking meanwhile, then lets go for GrabDelay.
	/// </summary>
	public class AIHolderState : AIState
	{
		private bool holding;
		private float holdEndTime;
		private float nextGrabTime;

		public AIHolderState(BetterAI ai) : base(AIStateType.Holder, ai)
		{
		}

		public override void StateStart()
		{
			ai.State = MobState.Idle;
		}

		public override AIState Act()
		{
			FPSPlayer player = FPSPlayer.Instance;
			if (holding)
			{
				if (Time.time >= holdEndTime || player == null || player.IsDead)
				{
					release();
				}
				return this;
			}

			AIAgressionController agression = ai.AgressionProperties;
			ai.State = agression.Agression >= agression.UnrestLevel ? MobState.LookingForPlayer : MobState.Idle;
			AIHolderProperties properties = ai.HolderProperties;
			if (player != null && !player.IsDead && Time.time >= nextGrabTime && ai.SqrDistToPlayer <= properties.GrabDistance * properties.GrabDistance)
			{
				holding = true;
				holdEndTime = Time.time + properties.HoldTime;
				GameClient.player.PlayerData.MovementBlocksCount++;
				ai.State = MobState.Attacking;
				ai.StartAttack(1, false, null);
			}
			return this;
		}

		private void release()
		{
			holding = false;
			nextGrabTime = Time.time + ai.HolderProperties.GrabDelay;
			GameClient.player.PlayerData.MovementBlocksCount--;
			ai.StopAttacking();
			ai.State = MobState.Idle;
		}

		public override void StateEnd()
		{
			if (holding)
			{
				release();
			}
		}

		/// <summary>
		/// A dying holder lets go.
		/// </summary>
		public void Die()
		{
			if (holding)
			{
				release();
			}
		}
	}
}
