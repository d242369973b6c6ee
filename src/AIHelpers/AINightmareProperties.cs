using System;

namespace AIHelpers
{
	/// <summary>
	/// A nightmare rushes the player, strikes once within AttackDistance and vanishes, or vanishes
	/// after LifeTime seconds.
	/// </summary>
	[Serializable]
	public class AINightmareProperties
	{
		public float Speed = 6f;
		public float AttackDistance = 1.5f;
		public float Damage = 20f;
		public float LifeTime = 20f;
	}
}
