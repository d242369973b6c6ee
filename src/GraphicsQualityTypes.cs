/// <summary>
/// Graphics quality levels, lowest first (stored as a byte in the player's settings).
/// </summary>
public enum GraphicsQualityTypes
{
	LOW,
	MEDIUM,
	HIGH
}
