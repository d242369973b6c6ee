namespace Debuffs
{
	/// <summary>
	/// Acts once: takes every harmful, non-isolated debuff off its target.
	/// </summary>
	public class DebuffsCanceller : BaseDebuff
	{
		public DebuffsCanceller()
		{
			type = DebuffType.CANCELLER;
			isBuff = true;
		}

		public override bool OnApply(DebuffsController controller)
		{
			base.OnApply(controller);
			controller.CancelDebuffs();
			return false;
		}
	}
}
