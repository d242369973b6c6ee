/// <summary>
/// Why the player or a creature died; damage carries it so death can be told apart.
/// </summary>
public enum DeathReason
{
	UNKNOWN,
	MONSTER,
	FALL,
	STARVATION,
	THIRST,
	DEMORALIZATION,
	SLEEP,
	SUICIDE,
	GUNNED_DOWN,
	EXPLOSION,
	ANOMALY,
}
