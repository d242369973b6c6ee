/*
 * On activation, kills the entering object by applying damage equal to its hit points plus 100,
 * with a fall as the death reason. It tries CharacterDamage first, then FPSPlayer, and destroys
 * any other object outright.
 */
using UnityEngine;

namespace Triggers
{
	public class DeathTrigger : BaseTrigger
	{
		public override void OnTriggerActivation(Collider col)
		{
			var player = col.GetComponent<CharacterDamage>();
			if (player != null)
			{
				player.ApplyDamage(null, player.hitPoints + 100, Debuffs.DamageType.NOTYPE, false, DeathReason.FALL);
				return;
			}
			var fpsPlayer = col.GetComponent<FPSPlayer>();
			if (fpsPlayer != null)
			{
				fpsPlayer.ApplyDamage(null, fpsPlayer.hitPoints + 100, Debuffs.DamageType.NOTYPE, DeathReason.FALL,false, CharacterDamage.DamageDirection.UNKNOWN_SIDE);
				return;
			}
			GameObject.Destroy(col.gameObject);
		}

		public override void OnTriggerDeactivation(Collider col)
		{
		}

		public override void Start()
		{
			base.Start();
			return;
		}
	}
}
