using System;

namespace AIHelpers
{
	/// <summary>
	/// A calm mob walks to random points around where it spawned and idles between them.
	/// </summary>
	[Serializable]
	public class AIWanderingProperties
	{
		public float Radius = 10f;
		public float Speed = 1f;
		public float Acceleration = 1f;
		public float StoppingDistance = 0.5f;
		public float MinIdleTime = 3f;
		public float MaxIdleTime = 8f;
	}
}
