using UnityEngine;

/// <summary>The scroll bar of a list view: the Foreground thumb moves along the Background to show the scrolled share.</summary>
public class UIListScrollBar : UIControl
{
	public UISprite Background;
	public UISprite Foreground;

	public Transform cachedTransform { get { return CachedTransform; } }

	/// <summary>Places the thumb: 0 at the top, 1 at the bottom.</summary>
	public void SetValue(float value)
	{
		Vector3 position = Foreground.cachedTransform.localPosition;
		position.y = (Background.height - Foreground.height) * (0.5f - Mathf.Clamp01(value));
		Foreground.cachedTransform.localPosition = position;
	}
}
