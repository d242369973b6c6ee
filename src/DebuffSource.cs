/// <summary>
/// What a debuff came from.
/// </summary>
public enum DebuffSource
{
	NONE,
	GAMEOBJECT,
}
