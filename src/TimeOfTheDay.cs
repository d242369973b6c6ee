/// <summary>
/// Part of the game day, as DayController tells it.
/// </summary>
public enum TimeOfTheDay
{
	Day,
	Night,
}
