using UnityEngine;

/// <summary>
/// A progress bar: the filled Bar sprite over a Background shows a value between a minimum and a
/// maximum, at once or moving there in unscaled time.
/// </summary>
public class UICustomProgressBar : UIControl
{
	/// <summary>How much of the bar an animated change moves per second.</summary>
	private const float AnimationSpeed = 1f;

	public UISprite Background;
	public UISprite Bar;

	private float targetProgress;

	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			Background.Visible = value;
			Bar.Visible = value;
			base.Visible = value;
		}
	}

	/// <summary>Shows value between minValue (empty) and maxValue (full), clamped.</summary>
	public void SetProgress(float value, float minValue = 0f, float maxValue = 1f, bool bAnimated = true)
	{
		targetProgress = maxValue > minValue ? Mathf.Clamp01((value - minValue) / (maxValue - minValue)) : 0f;
		if (!bAnimated)
		{
			Bar.fillAmount = targetProgress;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		targetProgress = Bar.fillAmount;
	}

	private void Update()
	{
		if (Bar.fillAmount != targetProgress)
		{
			Bar.fillAmount = Mathf.MoveTowards(Bar.fillAmount, targetProgress, AnimationSpeed * Time.unscaledDeltaTime);
		}
	}

	/// <summary>How much wider the bar grows when scaled by the factor.</summary>
	public float GetScaleWidthDelta(float scale)
	{
		return Mathf.Round(Background.width * scale - Background.width);
	}

	public float GetScaleHeightDelta(float scale)
	{
		return Mathf.Round(Background.height * scale - Background.height);
	}

	public void ScaleContents(float scale)
	{
		foreach (UISprite sprite in new UISprite[] { Background, Bar })
		{
			sprite.width = Mathf.RoundToInt(sprite.width * scale);
			sprite.height = Mathf.RoundToInt(sprite.height * scale);
		}
	}
}
