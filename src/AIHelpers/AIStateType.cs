namespace AIHelpers
{
	/// <summary>
	/// The behaviours a BetterAI can be given (its UsedStates); AIStateFactory builds each.
	/// </summary>
	public enum AIStateType
	{
		Wandering,
		Unrest,
		Searching,
		MeleeAttacking,
		RangedAttacking,
		Kiting,
		Nightmare,
		Flying,
		Holder
	}
}
