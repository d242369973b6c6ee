using System;

namespace AIHelpers
{
	/// <summary>
	/// A searching mob goes where it last saw or heard the player, listens there, then looks around
	/// within SearchRadius.
	/// </summary>
	[Serializable]
	public class AISearchingProperties
	{
		public float Speed = 1.5f;
		public float Acceleration = 1f;
		public float StoppingDistance = 1f;
		public float ListenTime = 3f;
		public float SearchRadius = 6f;
	}
}
