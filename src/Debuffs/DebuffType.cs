namespace Debuffs
{
	/// <summary>
	/// Kind of debuff; saved as its int value, so new values go at the end.
	/// </summary>
	public enum DebuffType
	{
		NONE,
		NOTYETIMPLEMENTED,
		DOTDAMAGE,
		DOTHEAL,
		PERIODICHEAL,
		DOTAOE,
		CANCELLER,
		MORALE,
		SATIATION,
		RADIATION,
		SLOWDOWN,
		BLACKOUT,
	}
}
