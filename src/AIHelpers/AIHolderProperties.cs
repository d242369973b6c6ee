using System;

namespace AIHelpers
{
	/// <summary>
	/// A holder stays in place and grabs a player who comes within GrabDistance, holding them for
	/// HoldTime seconds, then lets go for at least GrabDelay seconds.
	/// </summary>
	[Serializable]
	public class AIHolderProperties
	{
		public float GrabDistance = 2f;
		public float HoldTime = 3f;
		public float GrabDelay = 4f;
	}
}
