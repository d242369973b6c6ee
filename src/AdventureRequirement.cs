/// <summary>
/// One condition for unlocking an adventure or a mode, as the game menu lists it.
/// </summary>
public class AdventureRequirement
{
	public string Title = string.Empty;
	public bool IsMet;
}
