using UnityEngine;

namespace Debuffs
{
	/// <summary>
	/// Damage every period: a random amount between MinDamage and MaxDamage (or Damage when no
	/// range is set), until DamageLimit in total is dealt (0 is no limit).
	/// </summary>
	public class DotDamage : TimeDependentDebuff
	{
		public float Damage;
		public float MinDamage;
		public float MaxDamage;
		public float DamageLimit;

		private float dealtDamage;

		public DotDamage()
		{
			type = DebuffType.DOTDAMAGE;
		}

		public override void FromParams(AllDebuffParameters parameters)
		{
			base.FromParams(parameters);
			type = parameters.type;
			Damage = parameters.Damage;
			MinDamage = parameters.MinDamage;
			MaxDamage = parameters.MaxDamage;
			DamageLimit = parameters.DamageLimit;
		}

		protected override float MainAmount
		{
			get { return MaxDamage > 0f ? MaxDamage : Damage; }
		}

		protected override void OnTick()
		{
			float amount = MaxDamage > 0f ? Random.Range(MinDamage, MaxDamage) : Damage;
			if (DamageLimit > 0f)
			{
				amount = Mathf.Min(amount, DamageLimit - dealtDamage);
			}
			if (amount > 0f)
			{
				dealtDamage += amount;
				owner.Damage(amount, damageType, DRSource);
			}
		}
	}
}
