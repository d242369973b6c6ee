/// <summary>
/// Passes one task record to a menu task item: the first non-null of four fields, checked in a
/// fixed order, is assigned to the control, and the rest are ignored.
/// </summary>
public class UIGameMenuTaskItemsListConfigurator : UIListItemConfigurator<UIMenuTaskItem>
{
	public GlobalTaskData CurrentGlobalTask;
	public QuestTaskData CurrentQuestTask;
	public MapDescription CurrentAdventure;
	public AdventureRequirement CurrentAdventureRequirement;

	////////////////////////////////////////////////////////////////////////

	public override void UpdateData(UIMenuTaskItem control, bool bForced)
	{
		base.UpdateData(control, bForced);

		if (CurrentGlobalTask != null)
		{
			control.CurrentGlobalTask = CurrentGlobalTask;
		}
		else if (CurrentQuestTask != null)
		{
			control.CurrentQuestTask = CurrentQuestTask;
		}
		else if (CurrentAdventure != null)
		{
			control.CurrentAdventure = CurrentAdventure;
		}
		else if (CurrentAdventureRequirement != null)
		{
			control.CurrentAdventureRequirement = CurrentAdventureRequirement;
		}
		else
		{
			// All four fields null: the control shows a placeholder element instead of data.
			control.ShowFakeEmptyElement();
		}
	}
}
