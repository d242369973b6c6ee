/// <summary>
/// The kind of map being played (Useful.GetCurrentMapType): the first (story) map, the second
/// map of STORY2 and SURVIVAL2, and the kinds that intro data and shops can name.
/// </summary>
public enum MapTypes
{
	PRIMARY,
	SECONDARY,
	SURVIVAL,
	ZOMBIE_APOCALYPSE
}
