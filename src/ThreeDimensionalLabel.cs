using System;
using UnityEngine;

/// <summary>
/// A label hanging in the world, facing the camera: a time read from TimeRequestCallback, or a
/// short text (damage, loot) that rises and fades, then calls OnAnimationEnd.
/// </summary>
public class ThreeDimensionalLabel : CachedMonoBehaviour
{
	private const float AnimationDuration = 1f;
	private const float AnimationRise = 1f;

	public UILabel Label;
	public bool IsTopMost;
	public HUD.TimeRequestDelegate TimeRequestCallback;
	public Action<ThreeDimensionalLabel> OnAnimationEnd;

	private bool bAnimating;
	private float animationStartTime;
	private Vector3 animationStartPosition;

	public bool Visible
	{
		get { return CachedGameObject.activeSelf; }
		set { CachedGameObject.SetActive(value); }
	}

	/// <summary>Places the label yOffset above the host position.</summary>
	public void Initialize(Vector3 hostPosition, float yOffset)
	{
		bAnimating = false;
		Label.alpha = 1f;
		CachedTransform.position = hostPosition + Vector3.up * yOffset;
	}

	/// <summary>Shows the time left that TimeRequestCallback answers.</summary>
	public void UpdateTime()
	{
		if (TimeRequestCallback != null)
		{
			Label.text = DayController.RSecondsToString(Mathf.Max(0f, TimeRequestCallback()));
		}
	}

	/// <summary>Rises from the host's top while fading out.</summary>
	public void StartAnimation(Vector3 hostPosition, float hostHeight)
	{
		Initialize(hostPosition, hostHeight);
		animationStartPosition = CachedTransform.position;
		animationStartTime = Time.time;
		bAnimating = true;
	}

	private void LateUpdate()
	{
		Camera camera = Camera.main;
		if (camera != null)
		{
			CachedTransform.rotation = Quaternion.LookRotation(CachedTransform.position - camera.transform.position);
		}
		if (!bAnimating)
		{
			return;
		}
		float factor = Mathf.Clamp01((Time.time - animationStartTime) / AnimationDuration);
		CachedTransform.position = animationStartPosition + Vector3.up * (AnimationRise * factor);
		Label.alpha = 1f - factor;
		if (factor >= 1f)
		{
			bAnimating = false;
			if (OnAnimationEnd != null)
			{
				OnAnimationEnd(this);
			}
		}
	}
}
