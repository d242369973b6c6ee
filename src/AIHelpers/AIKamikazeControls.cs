using System;
using UnityEngine;

namespace AIHelpers
{
	/// <summary>
	/// A kamikaze blows itself up instead of striking (and, with ExplodeOnDeath, when it dies): the
	/// blast hurts the player within ExplosionRadius, less with distance, and applies the mob's
	/// explosion debuffs.
	/// </summary>
	[Serializable]
	public class AIKamikazeControls
	{
		public bool IsKamikaze;
		public bool ExplodeOnDeath;
		public float ExplosionRadius = 4f;
		public float ExplosionDamage = 50f;

		[NonSerialized]
		public DebuffsManager debuffsManager;

		[NonSerialized]
		private bool exploded;

		/// <summary>
		/// True when the mob exploded, so its ordinary attack is skipped.
		/// </summary>
		public bool ProcessAttack(CharacterDamage characterDamage, Vector3 position, bool onDeath)
		{
			if (!IsKamikaze || exploded || onDeath && !ExplodeOnDeath)
			{
				return false;
			}
			exploded = true;

			if (debuffsManager != null)
			{
				debuffsManager.ProcessExplosion(characterDamage.gameObject, null);
			}

			FPSPlayer player = FPSPlayer.Instance;
			if (player != null)
			{
				float distance = (player.CachedTransform.position - position).magnitude;
				if (distance < ExplosionRadius)
				{
					player.ApplyDamage(characterDamage.transform, ExplosionDamage * (1f - distance / ExplosionRadius), Debuffs.DamageType.PHYSICAL, DeathReason.EXPLOSION, false);
				}
			}

			if (!onDeath)
			{
				characterDamage.Die();
			}
			return true;
		}
	}
}
