/// <summary>
/// A minimap marker whose visibility is read from its icon and written to both the icon and the
/// label.
/// </summary>
public class UIMiniMapNote : CachedMonoBehaviour
{
	public UISprite Icon;
	public UILabel Label;

	public bool Visible
	{
		get
		{
			return Icon.Visible;
		}

		set
		{
			Icon.Visible	= value;
			Label.Visible	= value;
		}
	}
}
