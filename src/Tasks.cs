/// <summary>
/// The root of every task kind; it holds the task states, so Tasks.States and BaseTaskData.States
/// are one type.
/// </summary>
public abstract class Tasks
{
	/// <summary>
	/// A task still to be done is at once NOT_COMPLETED, ACTIVE and (on a board) AVAILABLE: the
	/// callers use all three names for that one state.
	/// </summary>
	public enum States
	{
		NOT_COMPLETED = 0,
		COMPLETED = 1,
		FAILED = 2,
		ACTIVE = NOT_COMPLETED,
		AVAILABLE = NOT_COMPLETED,
	}
}
