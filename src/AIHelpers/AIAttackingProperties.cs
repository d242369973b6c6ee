using System;

namespace AIHelpers
{
	/// <summary>
	/// How a mob closes in and attacks, melee or ranged: attacks start within AttackDistance, one of
	/// AttackVariants animations at most every AttackDelay seconds.
	/// </summary>
	[Serializable]
	public class AIAttackingProperties
	{
		public float AttackDistance = 2f;
		public float Speed = 2f;
		public float Acceleration = 2f;
		public int AttackVariants = 1;
		public float AttackDelay = 1.5f;
	}
}
