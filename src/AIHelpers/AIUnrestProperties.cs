using System;

namespace AIHelpers
{
	/// <summary>
	/// A disturbed mob stands and turns toward what disturbed it.
	/// </summary>
	[Serializable]
	public class AIUnrestProperties
	{
		public float Acceleration = 1f;
	}
}
