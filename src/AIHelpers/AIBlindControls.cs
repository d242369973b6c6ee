using System;

namespace AIHelpers
{
	/// <summary>
	/// A blind mob sees nothing and finds the player by hearing alone.
	/// </summary>
	[Serializable]
	public class AIBlindControls
	{
		public bool IsBlind;

		public void Init(BetterAI ai)
		{
			if (IsBlind)
			{
				ai.VisionProperties.ViewDistance = 0f;
			}
		}
	}
}
