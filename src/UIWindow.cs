using UnityEngine;

/// <summary>
/// A window: a prefab under the UI camera that UIWindowsManager opens, stacks and closes. It
/// plays its opening or closing animation in unscaled time, so it also runs while the game is
/// paused, and is destroyed when its closing animation ends.
/// </summary>
public class UIWindow : CachedMonoBehaviour
{
	public enum AnimationTypes
	{
		NONE,
		FADE,
		FADE_AND_SCALE,
		TOP
	}

	private const float AnimationDuration = 0.25f;
	private const float StartScale = 0.8f;

	/// <summary>The window this one hid when it opened; it shows again when this one closes.</summary>
	internal UIWindow HiddenWindow;

	private AnimationTypes animationType;
	private float animationStartTime;
	private bool bAnimating;
	private bool bClosing;
	private UIPanel panel;
	private Vector3 defaultPosition;

	public bool IsAnimating { get { return bAnimating; } }

	/// <summary>True once the window has started to close.</summary>
	public bool IsClosing { get { return bClosing; } }

	#region Methods
	protected virtual void Awake()
	{
		panel = GetComponent<UIPanel>();
		defaultPosition = CachedTransform.localPosition;
		UICamera.onScreenResize += onScreenResize;
	}

	protected virtual void OnDestroy()
	{
		UICamera.onScreenResize -= onScreenResize;
		UIWindowsManager.OnWindowDestroyed(this);
	}

	protected virtual void Update()
	{
		if (bAnimating)
		{
			tickAnimation();
		}
	}

	/// <summary>One step of the opening or closing animation; the last step ends it.</summary>
	protected virtual void tickAnimation()
	{
		float factor = Mathf.Clamp01((Time.realtimeSinceStartup - animationStartTime) / AnimationDuration);
		applyAnimation(bClosing ? 1f - factor : factor);
		if (factor >= 1f)
		{
			endAnimation();
		}
	}

	protected virtual void onScreenResize()
	{
	}

	/// <summary>Closes the window with the given animation (UIWindowsManager.CloseWindow calls this).</summary>
	public virtual void Close(AnimationTypes animationType)
	{
		StartClosing(animationType);
	}

	internal void StartOpening(AnimationTypes animationType)
	{
		startAnimation(animationType);
	}

	/// <summary>Starts the closing animation unless the window is already closing.</summary>
	internal void StartClosing(AnimationTypes animationType)
	{
		if (bClosing)
		{
			return;
		}
		bClosing = true;
		startAnimation(animationType);
	}

	internal void Hide()
	{
		CachedGameObject.SetActive(false);
	}

	internal void Show()
	{
		CachedGameObject.SetActive(true);
	}

	private void startAnimation(AnimationTypes type)
	{
		animationType = type;
		animationStartTime = Time.realtimeSinceStartup;
		bAnimating = true;
		if (type == AnimationTypes.NONE)
		{
			applyAnimation(bClosing ? 0f : 1f);
			endAnimation();
		}
		else
		{
			applyAnimation(bClosing ? 1f : 0f);
		}
	}

	/// <summary>Shows the window at a point of its animation: 0 hidden, 1 fully open.</summary>
	private void applyAnimation(float factor)
	{
		switch (animationType)
		{
			case AnimationTypes.FADE:
				panel.alpha = factor;
				break;
			case AnimationTypes.FADE_AND_SCALE:
				panel.alpha = factor;
				float scale = Mathf.Lerp(StartScale, 1f, factor);
				CachedTransform.localScale = new Vector3(scale, scale, 1f);
				break;
			case AnimationTypes.TOP:
				float height = UIRoot.Root != null ? UIRoot.Root.activeHeight : 768f;
				CachedTransform.localPosition = defaultPosition + new Vector3(0f, (1f - factor) * height, 0f);
				break;
			default:
				panel.alpha = factor > 0f ? 1f : 0f;
				break;
		}
	}

	private void endAnimation()
	{
		bAnimating = false;
		if (bClosing)
		{
			Destroy(CachedGameObject);
		}
		UIWindowsManager.OnWindowAnimationEnd(this);
	}
	#endregion
}
