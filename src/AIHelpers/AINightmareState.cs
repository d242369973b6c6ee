using UnityEngine;

namespace AIHelpers
{
	/// <summary>
	/// A nightmare needs neither animations nor aggression: it rushes straight at the player,
	/// strikes once and vanishes, or vanishes when its time is up.
	/// </summary>
	public class AINightmareState : AIState
	{
		private float vanishTime;

		public AINightmareState(BetterAI ai) : base(AIStateType.Nightmare, ai)
		{
		}

		public override void StateStart()
		{
			ai.State = MobState.Angry;
			vanishTime = Time.time + ai.NightmareProperties.LifeTime;
		}

		public override AIState Act()
		{
			FPSPlayer player = FPSPlayer.Instance;
			if (player == null || Time.time >= vanishTime)
			{
				Object.Destroy(ai.CachedGameObject);
				return this;
			}
			AINightmareProperties properties = ai.NightmareProperties;
			Transform trans = ai.CachedTransform;
			Vector3 offset = player.CachedTransform.position - trans.position;
			offset.y = 0f;
			if (offset.magnitude <= properties.AttackDistance)
			{
				ai.State = MobState.Attacking;
				player.ApplyDamage(trans, properties.Damage, Debuffs.DamageType.PSI, DeathReason.MONSTER, false);
				Object.Destroy(ai.CachedGameObject);
				return this;
			}
			trans.rotation = Quaternion.LookRotation(offset);
			trans.position += offset.normalized * Mathf.Min(properties.Speed * Time.deltaTime, offset.magnitude);
			return this;
		}
	}
}
