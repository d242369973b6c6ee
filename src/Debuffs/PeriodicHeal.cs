/*
 * A buff that heals by a fixed amount on every tick, rather than by a share of a total.
 */
namespace Debuffs
{
	/// <summary>
	/// Heals HealAmount every period.
	/// </summary>
	public class PeriodicHeal : TimeDependentDebuff
	{
		public float HealAmount;

		public PeriodicHeal()
		{
			type = DebuffType.PERIODICHEAL;
			isBuff = true;
		}

		public override void FromParams(AllDebuffParameters parameters)
		{
			base.FromParams(parameters);
			HealAmount = parameters.Damage;
		}

		protected override float MainAmount
		{
			get { return HealAmount; }
		}

		protected override void OnTick()
		{
			// Heal caps a player's healing at MaxHP minus HP and skips nonpositive amounts, so a
			// player at full health gets nothing.
			owner.Heal(HealAmount, DRSource);
		}
	}
}
