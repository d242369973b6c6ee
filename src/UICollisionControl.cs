using UnityEngine;
using System;

/** Basic NGUI control, that works by collision. */
public class UICollisionControl : UIControl
{
    // This properties don't work automatically, because we dont know which depth affected in their
    // own UIPanel/UIAnchor/etc hierarchy
    public BoxCollider2D Collision;
    /// <summary>
    /// Click handler that replaces the base OnClicked callback for this control.
    /// </summary>
    public Action onClickAction;
    public int ActualDepth;
	/// <summary>
	/// Reports the depth set by hand, since this control cannot know which depth counts in its own
	/// panel hierarchy.
	/// </summary>
	public override int Depth
	{
		get
		{
            return ActualDepth;
		}
	}


    public override void onClick()
    {
        if (onClickAction != null)
            onClickAction();
    }
}
