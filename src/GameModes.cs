/// <summary>
/// The ways to play. Stored as a byte in saves, so the order must not change.
/// </summary>
public enum GameModes
{
	STORY,
	SURVIVAL,
	ADVENTURE,
	STORY2,
	SURVIVAL2
}
