using UnityEngine;

namespace Debuffs
{
	/// <summary>
	/// Radiation (the virus): spreads sourceRadiation over the duration into the player's radiation
	/// level (a buff takes it away), deals Damage each period, and keeps curRadationState, the
	/// grade of the player's level on RadiationController's scale.
	/// </summary>
	public class RadiationDamage : TimeDependentDebuff
	{
		/// <summary>
		/// The player's current virus grade, 0 when healthy.
		/// </summary>
		public static int curRadationState = 0;

		public float sourceRadiation;
		public float Damage;

		public RadiationDamage()
		{
			type = DebuffType.RADIATION;
			damageType = DamageType.RADIATION;
		}

		public RadiationDamage(float sourceRadiation, GameObject sourceObj, float damage, float duration, float delay, float period) : base(duration, delay, period)
		{
			type = DebuffType.RADIATION;
			damageType = DamageType.RADIATION;
			this.sourceRadiation = sourceRadiation;
			this.sourceObj = sourceObj;
			Damage = damage;
		}

		public override void FromParams(AllDebuffParameters parameters)
		{
			base.FromParams(parameters);
			sourceRadiation = parameters.Damage;
			Damage = parameters.MaxDamage;
		}

		protected override float MainAmount
		{
			get { return sourceRadiation; }
		}

		protected override void OnTick()
		{
			PlayerData data = owner.Player;
			if (data != null)
			{
				float change = sourceRadiation * TickShare;
				RadiationController controller = RadiationController.Contoroller;
				float maxRadiation = controller != null ? controller.MaxRadiation : 100f;
				data.RadiationLevel = Mathf.Clamp(data.RadiationLevel + (isBuff ? -change : change * data.RadiationModificator), 0f, maxRadiation);
				curRadationState = controller != null ? controller.GetGrade(data.RadiationLevel) : 0;
			}
			if (Damage > 0f && !isBuff)
			{
				owner.Damage(Damage, damageType, DRSource);
			}
		}
	}
}
