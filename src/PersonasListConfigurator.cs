/// <summary>A playable character in a list of personas.</summary>
public class PersonasListConfigurator : UIListItemConfigurator<UIPersonaButton>
{
	public CharacterDescription Persona;

	public override void UpdateData(UIPersonaButton control, bool bForced)
	{
		base.UpdateData(control, bForced);
		control.Persona = Persona;
	}
}
