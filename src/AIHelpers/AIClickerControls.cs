using System;
using UnityEngine;

namespace AIHelpers
{
	/// <summary>
	/// A clicker gives itself away: it clicks each time it becomes more alert.
	/// </summary>
	[Serializable]
	public class AIClickerControls
	{
		public bool IsClicker;
		public AudioClip[] ClickSounds = new AudioClip[0];

		[NonSerialized]
		private BetterAI ai;

		[NonSerialized]
		private int lastSoundIndex = -1;

		public void Init(BetterAI ai)
		{
			this.ai = ai;
		}

		public void StateChange(MobState oldState, MobState newState)
		{
			if (!IsClicker || newState <= oldState || newState > MobState.Attacking || ai.audioSource == null)
			{
				return;
			}
			AudioClip clip = Useful.GetRandomSound(ref ClickSounds, ref lastSoundIndex);
			if (clip != null)
			{
				ai.audioSource.PlayOneShot(clip);
				// The HUD shows the click among its notices for as long as the sound lasts.
				if (HUD.Instance != null)
					HUD.Instance.OnClickerSound(ai.transform, clip.length);
			}
		}
	}
}
