/*
 * A row describing one required ingredient or construction. Its entry type and DataID are stored
 * for other code to read. Changing visibility toggles its texture, separator, three labels and
 * collider, and the texture is unloaded on destroy if one is assigned.
 */
using UnityEngine;

public class UIRequiredIngredientInfo : UIControl
{
	public enum EntryTypes
	{
		SIMPLE_INGREDIENT,
		RECIPE_INGREDIENT,
		REQUIRED_CONSTRUCTION,
		REQUIRED_CONSTRUCTION_TRIGGER
	}

	public UICustomButton ActionButton;
	public UITexture DynamicTexture;
	public UISprite SeparatorIcon;
	public UILabel PrefixLabel;
	public UILabel PostfixLabel;
	public UILabel AdditionalLabel;


	public EntryTypes EntryType
	{
		get;
		set;
	}

	public int DataID
	{
		get;
		set;
	}

	public override bool Visible
	{
		get
		{
			return bVisible;
		}

		set
		{
			if (bVisible != value)
			{
				bVisible				= value;
				// ActionButton is not toggled with the rest of the row.
				DynamicTexture.Visible	= bVisible;
				SeparatorIcon.Visible	= bVisible;
				PrefixLabel.Visible		= bVisible;
				PostfixLabel.Visible	= bVisible;
				AdditionalLabel.Visible	= bVisible;
				BoxCollision.enabled	= bVisible;

				onVisibilityChange();
			}
		}
	}


	protected override void Awake()
	{

	}

	protected override void OnDestroy()
	{
		// The texture is unloaded only if one is assigned.
		if (DynamicTexture != null)
		{
			UITexturesManager.Unload(DynamicTexture);
		}
	}
}
