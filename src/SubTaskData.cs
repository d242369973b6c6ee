/// <summary>
/// A step of a task, reported on the HUD when it fails.
/// </summary>
public class SubTaskData
{
	public string Description = string.Empty;
	public Tasks.States State = Tasks.States.NOT_COMPLETED;
}
