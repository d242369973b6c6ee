/*
 * Defines a bare clickable area that forwards press and click events to optional delegates and
 * reports a depth set in the inspector.
 */
using System;

public class UIInteracitveArea : UIControl
{
  public int ActualDepth;
  public Action OnClickAction;
  public Action<bool> OnPressAction;

  /// <summary>
  /// Returns the serialized ActualDepth in place of the base depth, so the area's input order can
  /// be set by hand.
  /// </summary>
  public override int Depth
  {
    get
    {
      return this.ActualDepth;
    }
  }

  public override void onPress(bool bPressed)
  {
    if (this.OnPressAction == null)
      return;
    this.OnPressAction(bPressed);
  }

  public override void onClick()
  {
    if (this.OnClickAction == null)
      return;
    this.OnClickAction();
  }
}
