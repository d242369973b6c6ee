/*
 * A label that can have an icon beside it, plus optional background and overlay sprites that
 * follow the icon's X position. SetDynamicIcon picks which sprites to show, loads the icon, and
 * then either arranges the icon and label as a centered pair on the chosen side or centers the
 * label alone at x 0.
 */
using UnityEngine;

public class UIPopupLabel : CachedMonoBehaviour
{
	public enum IconAlignTypes
	{
		LEFT,
		RIGHT
	}


	public UITexture DynamicIcon;
	public UISprite BackgroundIcon;
	public UISprite OverlayIcon;
	public UILabel Label;
	public float IconOffset = 10;


	/// <summary>
	/// The Visible getter reads only the icon. The setter does not touch the background or overlay
	/// sprites.
	/// </summary>
	public bool Visible
	{
		get
		{
			return DynamicIcon.Visible;
		}

		set
		{
			DynamicIcon.Visible = value;
			Label.Visible		= value;
		}
	}

	public void SetDynamicIcon(string iconFolder, string iconName, string backgroundSpriteName, string overlaySpriteName, IconAlignTypes alignType)
	{
		// Each sprite is shown only when its name is non-empty. A null name would fail at .Length.
		BackgroundIcon.Visible	= backgroundSpriteName.Length > 0;
		OverlayIcon.Visible		= overlaySpriteName.Length > 0;

		if (BackgroundIcon.Visible)
		{
			BackgroundIcon.spriteName = backgroundSpriteName;
		}

		if (OverlayIcon.Visible)
		{
			OverlayIcon.spriteName = overlaySpriteName;
		}

		// With an icon, the label is left-pivoted and placed next to it, but the layout is only
		// arranged if the icon ended up visible. Without an icon, the label is centered and the
		// icon is hidden.
		if (iconName.Length > 0)
		{
			Label.pivot			= UIWidget.Pivot.Left;
			UI.LoadDynamicTexture(DynamicIcon, "/" + iconFolder + "/" + iconName);

			if (DynamicIcon.Visible)
			{
				align(alignType);
			}
		}
		else
		{
			Label.pivot			= UIWidget.Pivot.Center;
			UI.RepositionX(Label, 0);
			DynamicIcon.Visible	= false;
		}
	}


	private void align(IconAlignTypes alignType)
	{
		float labelWidth	= Label.printedSize.x;
		// Example for LEFT with label width 100, IconOffset 10 and icon width 40: the total width
		// is 150, the icon's center is at -55 (spanning -75 to -35), and the label starts at -25.
		// The whole group is centered on 0.
		float iconsWidth	= labelWidth + IconOffset + DynamicIcon.width;
		float halfIconW		= DynamicIcon.width * 0.5f;

		switch (alignType)
		{
			case IconAlignTypes.LEFT:
				UI.RepositionX(DynamicIcon, -(iconsWidth * 0.5f) + halfIconW);
				UI.RepositionX(Label, DynamicIcon.cachedTransform.localPosition.x + IconOffset + halfIconW);
				break;
			case IconAlignTypes.RIGHT:
				UI.RepositionX(DynamicIcon, (iconsWidth * 0.5f) - halfIconW);
				UI.RepositionX(Label, DynamicIcon.cachedTransform.localPosition.x - IconOffset - halfIconW);
				break;
		}

		if (BackgroundIcon.Visible)
		{
			UI.RepositionX(BackgroundIcon, DynamicIcon.cachedTransform.localPosition.x);
		}
		if (OverlayIcon.Visible)
		{
			UI.RepositionX(OverlayIcon, DynamicIcon.cachedTransform.localPosition.x);
		}
	}

	private void OnDestroy()
	{
		UITexturesManager.Unload(DynamicIcon);
	}
}
