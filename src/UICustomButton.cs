using System;
using UnityEngine;

/// <summary>
/// A button: a background and an overlay sprite, a label with two overlay labels and two dynamic
/// icons. It calls back when pressed and when clicked; a hidden, disabled or unclickable button
/// ignores input. Its phase picks the look of its sprites.
/// </summary>
public class UICustomButton : UIControl
{
	public enum StateButtonPhases
	{
		ENABLED = 0
	}

	/// <summary>The indices of the per-state sprite names given to SetSpritesForLayer.</summary>
	protected const int EnabledState = 0;
	protected const int PressedState = 1;
	protected const int DisabledState = 2;
	protected const int CheckedState = 3;

	#region Variables
	public UISprite Background;
	public UISprite Overlay;
	public UISprite SecondaryOverlay;
	public UILabel Label;
	public UILabel OverlayLabel;
	public UILabel SecondaryOverlayLabel;
	public UITexture Icon;
	public UITexture SecondaryIcon;

	/// <summary>The folder under the textures root that DynamicIcon and SecondaryDynamicIcon load from.</summary>
	public string DynamicIconSubFolder = string.Empty;
	public object UserData;
	public Action<UICustomButton> onClickAction;
	public Action<UICustomButton, bool> onPressAction;

	private string dynamicIcon;
	private string secondaryDynamicIcon;
	private bool bPressed;
	private bool bForcedPressedState;
	private Vector2 defaultBoxColliderSize;
	private readonly string[][] layerSpriteNames = new string[2][];
	#endregion

	#region Properties
	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			Background.Visible = value;
			Overlay.Visible = value;
			SecondaryOverlay.Visible = value;
			Label.Visible = value;
			OverlayLabel.Visible = value;
			SecondaryOverlayLabel.Visible = value;
			Icon.Visible = value && Icon.mainTexture != null;
			SecondaryIcon.Visible = value && SecondaryIcon.mainTexture != null;
			base.Visible = value;
		}
	}

	public override int Phase
	{
		get
		{
			return base.Phase;
		}
		set
		{
			base.Phase = value;
			Background.Phase = value;
			Overlay.Phase = value;
			SecondaryOverlay.Phase = value;
		}
	}

	public string Text
	{
		get { return Label.text; }
		set { Label.text = value; }
	}

	public string OverlayText
	{
		get { return OverlayLabel.text; }
		set { OverlayLabel.text = value; }
	}

	public string SecondaryOverlayText
	{
		get { return SecondaryOverlayLabel.text; }
		set { SecondaryOverlayLabel.text = value; }
	}

	/// <summary>The icon's name in DynamicIconSubFolder; null or empty shows none.</summary>
	public string DynamicIcon
	{
		get
		{
			return dynamicIcon;
		}
		set
		{
			dynamicIcon = value;
			loadIcon(Icon, value);
		}
	}

	public string SecondaryDynamicIcon
	{
		get
		{
			return secondaryDynamicIcon;
		}
		set
		{
			secondaryDynamicIcon = value;
			loadIcon(SecondaryIcon, value);
		}
	}

	/// <summary>Keeps the pressed look while set (a choice under the finger).</summary>
	public bool IsForcedPressedState
	{
		get
		{
			return bForcedPressedState;
		}
		set
		{
			bForcedPressedState = value;
			refreshSprites();
		}
	}

	protected bool IsPressed
	{
		get { return bPressed || bForcedPressedState; }
	}
	#endregion

	#region Methods
	protected override void Awake()
	{
		base.Awake();
		defaultBoxColliderSize = BoxCollision.size;
	}

	protected virtual bool acceptsInput()
	{
		return IsClickable && !IsDisabled && Visible;
	}

	public override void onPress(bool bPressed)
	{
		if (!acceptsInput())
		{
			return;
		}
		this.bPressed = bPressed;
		refreshSprites();
		if (onPressAction != null)
		{
			onPressAction(this, bPressed);
		}
	}

	public override void onClick()
	{
		if (!acceptsInput())
		{
			return;
		}
		base.onClick();
		if (onClickAction != null)
		{
			onClickAction(this);
		}
	}

	/// <summary>The label of the layer: 0 the text, 1 the overlay text, 2 the secondary overlay text.</summary>
	public UILabel GetLabel(int index)
	{
		switch (index)
		{
			case 0: return Label;
			case 1: return OverlayLabel;
			case 2: return SecondaryOverlayLabel;
			default: return null;
		}
	}

	/// <summary>The sprite of the layer: 0 the background, 1 the overlay, 2 the secondary overlay.</summary>
	public UISprite GetSprite(int index)
	{
		switch (index)
		{
			case 0: return Background;
			case 1: return Overlay;
			case 2: return SecondaryOverlay;
			default: return null;
		}
	}

	/// <summary>The texture of the layer: 0 the icon, 1 the secondary icon.</summary>
	public UITexture GetTexture(int index)
	{
		switch (index)
		{
			case 0: return Icon;
			case 1: return SecondaryIcon;
			default: return null;
		}
	}

	/// <summary>
	/// Sets a sprite layer's sprite for each state, in the order enabled, pressed, disabled,
	/// checked; a missing or null name uses the enabled one.
	/// </summary>
	public void SetSpritesForLayer(int layer, params string[] stateSpriteNames)
	{
		layerSpriteNames[layer] = stateSpriteNames;
		refreshSprites();
	}

	/// <summary>How much wider the button grows when scaled by the factor.</summary>
	public float GetScaleWidthDelta(float scale)
	{
		return Mathf.Round(defaultBoxColliderSize.x * scale - defaultBoxColliderSize.x);
	}

	public float GetScaleHeightDelta(float scale)
	{
		return Mathf.Round(defaultBoxColliderSize.y * scale - defaultBoxColliderSize.y);
	}

	/// <summary>Scales the sprites, icons and collider (labels keep their font; callers set it).</summary>
	public void ScaleContents(float widthScale, float heightScale)
	{
		foreach (UIWidget widget in new UIWidget[] { Background, Overlay, SecondaryOverlay, Icon, SecondaryIcon })
		{
			widget.width = Mathf.RoundToInt(widget.width * widthScale);
			widget.height = Mathf.RoundToInt(widget.height * heightScale);
		}
		defaultBoxColliderSize = new Vector2(defaultBoxColliderSize.x * widthScale, defaultBoxColliderSize.y * heightScale);
		BoxCollision.size = defaultBoxColliderSize;
	}

	/// <summary>Takes a new collider width as the one scaling starts from.</summary>
	protected void changeDefaultBoxColliderWidth(float width)
	{
		defaultBoxColliderSize.x = width;
	}

	/// <summary>The state whose sprite names the layers show.</summary>
	protected virtual int getSpriteState()
	{
		return IsDisabled ? DisabledState : IsPressed ? PressedState : EnabledState;
	}

	protected void refreshSprites()
	{
		int state = getSpriteState();
		for (int layer = 0; layer < layerSpriteNames.Length; layer++)
		{
			string[] names = layerSpriteNames[layer];
			if (names == null || names.Length == 0)
				continue;
			string name = state < names.Length && names[state] != null ? names[state] : names[EnabledState];
			GetSprite(layer).spriteName = name;
		}
	}

	private void loadIcon(UITexture texture, string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			UITexturesManager.Unload(texture);
			texture.Visible = false;
			return;
		}
		UITexturesManager.Load(texture, "/" + DynamicIconSubFolder + "/" + name);
		texture.Visible = texture.Visible && Visible;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(Icon);
		UITexturesManager.Unload(SecondaryIcon);
	}
	#endregion
}
