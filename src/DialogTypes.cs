/// <summary>
/// The parts of a quest's NPC dialogue; each name is a part of the dialogue's locale keys.
/// </summary>
public enum DialogTypes
{
	BEFORE_START,
	AFTER_START,
	BEFORE_COMPLETION,
	AFTER_COMPLETION,
}
