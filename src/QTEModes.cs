/// <summary>
/// The quick time event's modes; FPSPlayer picks one of the three at random.
/// </summary>
public enum QTEModes
{
	BUTTON_MASHING,
	ADVANCED_BUTTON_MASHING,
	SWIPE_GESTURES
}
