/// <summary>A line of the statistics list: a title and a value.</summary>
public class StatisticsListConfigurator : UIListItemConfigurator<UICharacteristic>
{
	public string Title = string.Empty;
	public string Value = string.Empty;

	public override void UpdateData(UICharacteristic control, bool bForced)
	{
		base.UpdateData(control, bForced);
		control.NameLabel.text = Title;
		control.ValueLabel.text = Value;
		control.OldValueLabel.text = string.Empty;
	}
}
