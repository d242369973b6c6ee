/// <summary>A global task or a quest task in the global tasks window's list; a global task takes precedence.</summary>
public class GlobalTaskItemsListConfigurator : UIListItemConfigurator<UIGlobalTaskItem>
{
	public GlobalTaskData CurrentGlobalTask;
	public QuestTaskData CurrentQuestTask;
	public GlobalTasksWindow Owner;

	public override void UpdateData(UIGlobalTaskItem control, bool bForced)
	{
		base.UpdateData(control, bForced);
		control.Owner = Owner;
		if (CurrentGlobalTask != null)
		{
			control.CurrentGlobalTask = CurrentGlobalTask;
		}
		else if (CurrentQuestTask != null)
		{
			control.CurrentQuestTask = CurrentQuestTask;
		}
		else
		{
			control.ShowFakeEmptyElement();
		}
	}

	/// <summary>Redraws the row's time and progress while it is in view.</summary>
	public void Refresh()
	{
		if (CachedControl != null)
		{
			CachedControl.Refresh();
		}
	}
}
