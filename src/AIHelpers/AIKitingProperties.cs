using System;

namespace AIHelpers
{
	/// <summary>
	/// A kiting mob backs away to keep the player at least MinDistance away while it shoots.
	/// </summary>
	[Serializable]
	public class AIKitingProperties
	{
		public float MinDistance = 6f;
		public float Speed = 2f;
		public float Acceleration = 2f;
	}
}
