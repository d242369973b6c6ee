/// <summary>A row of a characteristics or statistics list: a name, a value and the value it had before.</summary>
public class UICharacteristic : UIControl
{
	public UILabel NameLabel;
	public UILabel ValueLabel;
	public UILabel OldValueLabel;

	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			NameLabel.Visible = value;
			ValueLabel.Visible = value;
			OldValueLabel.Visible = value;
			base.Visible = value;
		}
	}
}
