/// <summary>
/// The outcome of one tap in the fish catching mini game.
/// </summary>
public enum FishCatchResults
{
	CAUGHT_FISH,
	FAILED_ATTEMPT,
	FISHING_FAILED
}
