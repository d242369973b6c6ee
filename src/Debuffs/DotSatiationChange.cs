namespace Debuffs
{
	/// <summary>
	/// Changes the player's satiation by satiationAmount in total (negative lowers it), spread over
	/// the duration. From parameters, Damage is the satiation lost.
	/// </summary>
	public class DotSatiationChange : TimeDependentDebuff
	{
		public float satiationAmount;

		public DotSatiationChange()
		{
			type = DebuffType.SATIATION;
		}

		public override void FromParams(AllDebuffParameters parameters)
		{
			base.FromParams(parameters);
			satiationAmount = -parameters.Damage;
			isBuff = satiationAmount > 0f;
		}

		protected override float MainAmount
		{
			get { return satiationAmount; }
		}

		protected override void OnTick()
		{
			if (owner.Player != null)
			{
				owner.Player.ChangeSatiation(satiationAmount * TickShare, DeathReason.STARVATION);
			}
		}
	}
}
