/// <summary>
/// A check button that shows a character's localized name and four of its stats. Setting a
/// different Persona rewrites both labels, and changing visibility toggles the labels along with
/// the base button.
/// </summary>
public class UIPersonaButton : UICheckButton
{
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;


	private CharacterDescription persona;


	public override bool Visible
	{
		get
		{
			return base.Visible;
		}

		set
		{
			if (base.Visible != value)
			{
				base.Visible				= value;
				TitleLabel.Visible			= bVisible;
				DescriptionLabel.Visible	= bVisible;

				onVisibilityChange();
			}
		}
	}

	public CharacterDescription Persona
	{
		get
		{
			return persona;
		}

		set
		{
			if (persona != value)
			{
				persona						= value;
				TitleLabel.text				= Locale.Instance.Get("Characters/" + CharactersIdentifiers.S.GetValue(persona.ID));
				// The stat names here are fixed English text and are not localized.
				DescriptionLabel.text		= "Strength: " + persona.Strength + "\n" +
											  "Stamina: " + persona.Stamina + "\n" +
											  "Vitality: " + persona.Vitality + "\n" +
											  "Max health: " + persona.MaxHealth;
			}
		}
	}
}
