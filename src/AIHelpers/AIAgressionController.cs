using System;
using UnityEngine;

namespace AIHelpers
{
	/// <summary>
	/// A mob's aggression (0..MaxAgression): it grows while the mob sees the player, with the sounds
	/// it hears and when it is hit, and fades otherwise. The levels decide the mob's behaviour:
	/// unrest, then searching, then attacking. LastKnownPosition is where the player was last seen
	/// or heard.
	/// </summary>
	[Serializable]
	public class AIAgressionController
	{
		public float Agression;
		public float MaxAgression = 100f;
		public float SightAgressionRate = 40f;
		public float FadeRate = 3f;
		public float HearingModifier = 1f;
		public float UnrestLevel = 10f;
		public float SearchLevel = 30f;
		public float AttackLevel = 60f;

		[NonSerialized]
		public Vector3 LastKnownPosition;

		[NonSerialized]
		private BetterAI ai;

		public void Init(BetterAI ai)
		{
			this.ai = ai;
			LastKnownPosition = ai.CachedTransform.position;
		}

		private void change(float amount)
		{
			Agression = Mathf.Clamp(Agression + amount, 0f, MaxAgression);
		}

		public void ProcessVision(bool seesPlayer, Vector3 lastSeenPosition)
		{
			if (seesPlayer)
			{
				change(SightAgressionRate * Time.deltaTime);
				LastKnownPosition = lastSeenPosition;
				ai.CurrentTarget = FPSPlayer.Instance.CachedTransform;
			}
			else
			{
				change(-FadeRate * Time.deltaTime);
				if (Agression < AttackLevel)
				{
					ai.CurrentTarget = null;
				}
			}
		}

		/// <summary>
		/// A sound within its range adds its points, fewer the farther it was.
		/// </summary>
		public void HearSound(HeardSoundData data)
		{
			float range = data.SoundHearingRange * HearingModifier;
			float distance = (data.SoundPosition - ai.CachedTransform.position).magnitude;
			if (range <= 0f || distance > range)
			{
				return;
			}
			change(data.AggresionPoints * (1f - distance / range));
			LastKnownPosition = data.SoundPosition;
		}

		/// <summary>
		/// A share of a nearby mob's alarm, pointing at where it came from.
		/// </summary>
		public void GetSplittedAgression(float amount, Vector3 position)
		{
			change(amount);
			LastKnownPosition = position;
		}

		public void WasHit(bool bAttackedByPlayer)
		{
			if (bAttackedByPlayer && FPSPlayer.Instance != null)
			{
				Agression = MaxAgression;
				LastKnownPosition = FPSPlayer.Instance.CachedTransform.position;
				ai.CurrentTarget = FPSPlayer.Instance.CachedTransform;
			}
		}
	}
}
