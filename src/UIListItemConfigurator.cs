/// <summary>
/// One item of a UIList: its data, and the control that shows it while the item is in view.
/// Derived configurators copy their data into the control in UpdateData.
/// </summary>
public class UIListItemConfigurator<TControl> where TControl : UIControl
{
	/// <summary>What the item stands for; UIList.GetItemByID finds it by this.</summary>
	public object UniqueID;

	/// <summary>The control showing the item, or null while the item is out of view.</summary>
	public TControl CachedControl { get; internal set; }

	/// <summary>Shows the item in the control; bForced redraws even unchanged data.</summary>
	public virtual void UpdateData(TControl control, bool bForced)
	{
		CachedControl = control;
	}
}
