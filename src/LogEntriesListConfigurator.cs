/// <summary>An entry of the player's log in the global tasks window.</summary>
public class LogEntriesListConfigurator : UIListItemConfigurator<UILogItem>
{
	public LogEntry Entry;

	public override void UpdateData(UILogItem control, bool bForced)
	{
		base.UpdateData(control, bForced);
		control.SetData(Entry);
	}
}
