using System;

namespace AIHelpers
{
	/// <summary>
	/// A flying mob circles at FlyHeight over where it spawned, dives at the player to attack and
	/// falls to the ground when it dies.
	/// </summary>
	[Serializable]
	public class AIFlyingProperties
	{
		public float FlyHeight = 6f;
		public float CircleRadius = 8f;
		public float FlySpeed = 4f;
		public float DiveSpeed = 8f;
		public float AttackDistance = 2f;
		public float AttackDelay = 1.5f;
		public float FallSpeed = 9.81f;
	}
}
