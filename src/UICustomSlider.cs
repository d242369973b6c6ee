using System;
using UnityEngine;

/// <summary>
/// A slider: dragging the thumb along the background sets a factor from 0 to 1 and calls
/// OnValueChanged; the labels show its title and the ends of its range.
/// </summary>
public class UICustomSlider : UIControl
{
	public UISprite Background;
	public UISprite Thumb;
	public UILabel TitleLabel;
	public UILabel MinValueLabel;
	public UILabel MaxValueLabel;
	public Action<UICustomSlider> OnValueChanged;

	private float factorValue;

	/// <summary>The thumb's place from 0 (left end) to 1 (right end); setting it calls nothing back.</summary>
	public float FactorValue
	{
		get
		{
			return factorValue;
		}
		set
		{
			factorValue = Mathf.Clamp01(value);
			Vector3 position = Thumb.cachedTransform.localPosition;
			position.x = (factorValue - 0.5f) * Background.width;
			Thumb.cachedTransform.localPosition = position;
		}
	}

	public override void onDrag(GameObject draggedObject, Vector2 delta)
	{
		if (Background.width <= 0)
		{
			return;
		}
		FactorValue = factorValue + delta.x / Background.width;
		if (OnValueChanged != null)
		{
			OnValueChanged(this);
		}
	}
}
