/// <summary>
/// The settings as the game menu shows them (its own prefab, without the in-game buttons the
/// settings window checks for); the menu asks it whether a restart is needed when leaving.
/// </summary>
public class MenuSettingsWindow : SettingsWindow
{
}
