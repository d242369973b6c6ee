/// <summary>
/// The older names of the quest task types, kept as aliases of TaskTypes.
/// </summary>
public static class QuestTaskTypes
{
	/// <summary>
	/// Finding items that the quest takes back when it is completed.
	/// </summary>
	public const TaskTypes COLLECT_ITEM = TaskTypes.FIND_ITEM;
	/// <summary>
	/// Collecting the items marked on the map.
	/// </summary>
	public const TaskTypes ItemCollection = TaskTypes.COLLECTION;
}
