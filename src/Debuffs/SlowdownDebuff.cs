/*
 * On start, sets FPSPlayer's DisfunctionData speed factor and sprint ban; on end, resets the
 * factor to 1 and allows sprinting again. It acts only when the owner is a player and FPSPlayer
 * exists.
 */
namespace Debuffs
{
	/// <summary>
	/// Slows the player down to SpeedFactor of the walking speed and forbids sprinting.
	/// </summary>
	public class SlowdownDebuff : TimeDependentDebuff
	{
		public float SpeedFactor = 1f;

		public SlowdownDebuff()
		{
			type = DebuffType.SLOWDOWN;
		}

		public SlowdownDebuff(float speedFactor, float duration, float delay, float period) : base(duration, delay, period)
		{
			type = DebuffType.SLOWDOWN;
			SpeedFactor = speedFactor;
		}

		public override void FromParams(AllDebuffParameters parameters)
		{
			base.FromParams(parameters);
			// From parameters, Damage carries the speed factor.
			SpeedFactor = parameters.Damage;
		}

		public override void UpgradeDebuff(float value)
		{
			SpeedFactor = value;
			// Calls OnStart again so the new factor takes effect at once; a factor of 1 or more
			// lifts the sprint ban.
			OnStart();
		}

		protected override void OnStart()
		{
			if (owner != null && owner.Player != null && FPSPlayer.Instance != null)
			{
				FPSPlayer.Instance.DisfunctionData.SpeedFactor = SpeedFactor;
				FPSPlayer.Instance.DisfunctionData.DisableSprint = SpeedFactor < 1f;
			}
		}

		protected override void OnEnd()
		{
			if (owner.Player != null && FPSPlayer.Instance != null)
			{
				FPSPlayer.Instance.DisfunctionData.SpeedFactor = 1f;
				FPSPlayer.Instance.DisfunctionData.DisableSprint = false;
			}
		}
	}
}
