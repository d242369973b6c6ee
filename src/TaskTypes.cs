/// <summary>
/// What a task asks of the player; TargetID names the item, mob, zone or object it is about.
/// </summary>
public enum TaskTypes
{
	KILL_MOB = 0,
	FIND_ITEM = 1,
	RECOVER_INVENTORY = 2,
	REACH_ZONE = 3,
	COLLECTION = 4,
	USE_ITEM = 5,
	BLOW_ITEM = 6,
	LEARN_RECIPE = 7,
	SLEEP = 8,
	HOLD_OUT = 9,
	SURVIVE = 10,
	KILL_OBJECT = 11,
	CHOICE = 12,
	UNIQUE_SEARCH_NEW = 13,
	/// <summary>
	/// Opening generic doors that count for tasks (ObjectInteractionTrigger.IsGlobalTaskDoor).
	/// </summary>
	OPEN_DOOR = 14,
}
