/*
 * A buff that heals a player or creature through its DebuffsController.
 */
namespace Debuffs
{
	/// <summary>
	/// Heals HealAmount in total, spread over the duration.
	/// </summary>
	public class DotHeal : TimeDependentDebuff
	{
		public float HealAmount;

		public DotHeal()
		{
			type = DebuffType.DOTHEAL;
			isBuff = true;
		}

		public override void FromParams(AllDebuffParameters parameters)
		{
			base.FromParams(parameters);
			// From parameters, Damage carries the total heal.
			HealAmount = parameters.Damage;
		}

		protected override float MainAmount
		{
			// Shows the total heal, not the share given per tick.
			get { return HealAmount; }
		}

		protected override void OnTick()
		{
			owner.Heal(HealAmount * TickShare, DRSource);
		}
	}
}
