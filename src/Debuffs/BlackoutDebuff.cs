/*
 * While held, sets the player's BlackoutSpeedFactor to Level and starts the HUD blinking. When it
 * ends, it resets the factor to 1 and stops the blinking. An owner without a Player gets no
 * effect.
 */
namespace Debuffs
{
	/// <summary>
	/// Blinks the player's screen dark. Level runs from 0.5 (worst: quick, deep blinks) to 1.
	/// </summary>
	public class BlackoutDebuff : TimeDependentDebuff
	{
		private const float FADE_LENGTH = 1f;
		private const float DELAY_BETWEEN_BLINKS = 2f;

		public BlackoutTypes BlackoutType = BlackoutTypes.DEFAULT;
		public float Level = 1f;

		public BlackoutDebuff()
		{
			type = DebuffType.BLACKOUT;
		}

		public BlackoutDebuff(BlackoutTypes blackoutType, float level, float duration, float delay, float period) : base(duration, delay, period)
		{
			type = DebuffType.BLACKOUT;
			BlackoutType = blackoutType;
			Level = level;
		}

		public override void FromParams(AllDebuffParameters parameters)
		{
			base.FromParams(parameters);
			// From parameters, Damage carries the level.
			Level = parameters.Damage;
		}

		public override void UpgradeDebuff(float value)
		{
			// Only the speed factor follows an upgrade; a blink already running keeps the strength
			// it started with.
			Level = value;
			if (owner != null && owner.Player != null)
			{
				owner.Player.BlackoutSpeedFactor = Level;
			}
		}

		protected override void OnStart()
		{
			if (owner.Player != null)
			{
				owner.Player.BlackoutSpeedFactor = Level;
				if (HUD.Instance != null)
				{
					// Blink strength is 1.5 minus Level: Level 1 gives 0.5, and the worst Level of
					// 0.5 gives 1.
					HUD.Instance.StartBlackout(1.5f - Level, FADE_LENGTH, DELAY_BETWEEN_BLINKS, BlackoutType);
				}
			}
		}

		protected override void OnEnd()
		{
			if (owner.Player != null)
			{
				owner.Player.BlackoutSpeedFactor = 1f;
				if (HUD.Instance != null)
				{
					HUD.Instance.StopBlackout();
				}
			}
		}
	}
}
