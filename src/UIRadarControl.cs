/*
 * A control that forwards single and double clicks to optional callbacks and ignores a click whose
 * callback is unset.
 */
using UnityEngine;

public class UIRadarControl : UIControl
{
	public System.Action onClickAction;
	public System.Action onDoubleClickAction;


	public override void onClick()
	{
		if (onClickAction != null)
		{
			onClickAction();
		}
	}

	public override void onDoubleClick()
	{
		if (onDoubleClickAction != null)
		{
			onDoubleClickAction();
		}
	}
}
