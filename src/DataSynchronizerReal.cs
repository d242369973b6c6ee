/// <summary>
/// Skill points granted from outside the game (another device or the publisher's service), added
/// to the global save when it is written.
/// </summary>
public static class DataSynchronizerReal
{
	/// <summary>
	/// This build has no synchronization service, so no extra points ever arrive.
	/// </summary>
	public static int GetExtraPoints()
	{
		return 0;
	}
}
