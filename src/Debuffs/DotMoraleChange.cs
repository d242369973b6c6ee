namespace Debuffs
{
	/// <summary>
	/// Changes the player's morale by moraleAmount in total (negative lowers it), spread over the
	/// duration. From parameters, Damage is the morale lost.
	/// </summary>
	public class DotMoraleChange : TimeDependentDebuff
	{
		public float moraleAmount;

		public DotMoraleChange()
		{
			type = DebuffType.MORALE;
		}

		public override void FromParams(AllDebuffParameters parameters)
		{
			base.FromParams(parameters);
			moraleAmount = -parameters.Damage;
			isBuff = moraleAmount > 0f;
		}

		protected override float MainAmount
		{
			get { return moraleAmount; }
		}

		protected override void OnTick()
		{
			if (owner.Player != null)
			{
				owner.Player.ChangeMorale(moraleAmount * TickShare, DeathReason.DEMORALIZATION);
			}
		}
	}
}
