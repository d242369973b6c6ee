using System;
using UnityEngine;

namespace AIHelpers
{
	/// <summary>
	/// A mob with the special kick may, when it strikes, open a short window in which the player can
	/// kick it back (the HUD shows the kick button and calls KickMe).
	/// </summary>
	[Serializable]
	public class AISpecialKickControls
	{
		public bool UseSpecialKick;
		public float Chance = 30f;
		public float KickWindow = 1.5f;
		public float PushDistance = 3f;

		[NonSerialized]
		private BetterAI ai;

		[NonSerialized]
		private float windowEndTime;

		[NonSerialized]
		private bool active;

		public void Init(BetterAI ai)
		{
			this.ai = ai;
		}

		/// <summary>
		/// A strike opens the window with Chance percent.
		/// </summary>
		public void ProcessAttack()
		{
			if (!UseSpecialKick || active || UnityEngine.Random.Range(0f, 100f) >= Chance)
			{
				return;
			}
			active = true;
			windowEndTime = Time.time + KickWindow;
			ai.SpecialKickActive(true, KickMe);
		}

		public void Update()
		{
			if (active && Time.time >= windowEndTime)
			{
				active = false;
				ai.SpecialKickActive(false, KickMe);
			}
		}

		/// <summary>
		/// The player's kick: the mob is knocked back PushDistance away from the player.
		/// </summary>
		public void KickMe()
		{
			if (!active)
			{
				return;
			}
			active = false;
			ai.SpecialKickActive(false, KickMe);
			ai.StopAttacking();
			ai.ProcessSpecialHit(true);
			Transform trans = ai.CachedTransform;
			Vector3 away = trans.position - FPSPlayer.Instance.CachedTransform.position;
			away.y = 0f;
			ai.WarpTo(trans.position + away.normalized * PushDistance, trans.rotation);
		}
	}
}
