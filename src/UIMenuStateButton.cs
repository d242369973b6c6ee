/// <summary>
/// A check button tagged with a game menu state and a LinkedID, which defaults to -1.
/// </summary>
public class UIMenuStateButton : UICheckButton
{
    public UIGameMenu.States State;
    public int LinkedID                     = -1; 
}
