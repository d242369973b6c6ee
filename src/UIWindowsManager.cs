using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens windows from their prefabs (UI/Windows/TypeName) under the UI camera, stacks them and
/// closes them. A window opened over another one hides it by default (the hidden one waits on the
/// stack and shows again when the newer one closes); one opened without hiding lies over it.
/// </summary>
public static class UIWindowsManager
{
	private const string WindowsFolder = "UI/Windows/";

	/// <summary>The shown windows, oldest first.</summary>
	private static readonly List<UIWindow> openedWindows = new List<UIWindow>();
	/// <summary>The windows hidden by a newer one.</summary>
	private static readonly List<UIWindow> windowsStack = new List<UIWindow>();

	/// <summary>A one-shot callback, run (and cleared) when no window animates any more.</summary>
	public static Action OnAnimationsEnd;

	#region Properties
	/// <summary>The last shown window, or null.</summary>
	public static UIWindow TopWindow
	{
		get { return openedWindows.Count > 0 ? openedWindows[openedWindows.Count - 1] : null; }
	}

	public static bool IsStackEmpty
	{
		get { return windowsStack.Count == 0; }
	}

	public static bool IsAnimating
	{
		get
		{
			foreach (UIWindow window in openedWindows)
			{
				if (window.IsAnimating)
					return true;
			}
			return false;
		}
	}
	#endregion

	#region Methods
	/// <summary>
	/// Opens a window of type T. With bHideTopWindow the current top window is hidden until this
	/// one closes.
	/// </summary>
	public static T OpenWindow<T>(UIWindow.AnimationTypes animationType = UIWindow.AnimationTypes.FADE_AND_SCALE, AudioClip customOpeningSound = null, bool bHideTopWindow = true) where T : UIWindow
	{
		UIWindow topWindow = TopWindow;
		GameObject prefab = Resources.Load<GameObject>(WindowsFolder + typeof(T).Name);
		GameObject go = UnityEngine.Object.Instantiate(prefab);
		go.name = prefab.name;
		go.transform.SetParent(UICamera.list[0].CachedGameObject.transform, false);
		go.layer = UICamera.list[0].CachedGameObject.layer;
		T window = go.GetComponent<T>();

		openedWindows.Add(window);
		if (bHideTopWindow && topWindow != null)
		{
			openedWindows.Remove(topWindow);
			windowsStack.Add(topWindow);
			topWindow.Hide();
			window.HiddenWindow = topWindow;
		}
		if (customOpeningSound != null)
		{
			NGUITools.PlaySound(customOpeningSound, 1f);
		}
		window.StartOpening(animationType);
		return window;
	}

	/// <summary>The open (shown or stacked) window of type T, or null.</summary>
	public static T GetOpenedWindow<T>() where T : UIWindow
	{
		foreach (UIWindow window in GetOpenedWindows())
		{
			T typed = window as T;
			if (typed != null)
				return typed;
		}
		return null;
	}

	/// <summary>Every open window: the shown ones from the top down, then the stacked ones.</summary>
	public static List<UIWindow> GetOpenedWindows()
	{
		List<UIWindow> windows = new List<UIWindow>(openedWindows);
		windows.Reverse();
		windows.AddRange(windowsStack);
		return windows;
	}

	/// <summary>Closes the window through its own Close.</summary>
	public static void CloseWindow(UIWindow window, UIWindow.AnimationTypes animationType)
	{
		window.Close(animationType);
	}

	/// <summary>
	/// Closes the shown windows with the animation (their own Close overrides are not run). With
	/// bCloseStackedWindows the hidden ones are dropped at once; otherwise they show again.
	/// OnAnimationsEnd runs at once when no window is open.
	/// </summary>
	public static void CloseAllWindows(UIWindow.AnimationTypes animationType, bool bCloseStackedWindows)
	{
		if (bCloseStackedWindows)
		{
			foreach (UIWindow window in windowsStack.ToArray())
			{
				windowsStack.Remove(window);
				UnityEngine.Object.Destroy(window.CachedGameObject);
			}
			foreach (UIWindow window in openedWindows)
			{
				window.HiddenWindow = null;
			}
		}
		if (openedWindows.Count == 0)
		{
			onAnimationsEnd();
			return;
		}
		foreach (UIWindow window in openedWindows.ToArray())
		{
			window.StartClosing(animationType);
		}
	}

	/// <summary>A window's animation has ended: a closed window leaves, the one it hid shows again.</summary>
	internal static void OnWindowAnimationEnd(UIWindow window)
	{
		if (window.IsClosing)
		{
			removeWindow(window);
		}
		if (!IsAnimating)
		{
			onAnimationsEnd();
		}
	}

	/// <summary>A window was destroyed (closed, forced away or unloaded with its scene).</summary>
	internal static void OnWindowDestroyed(UIWindow window)
	{
		removeWindow(window);
		windowsStack.Remove(window);
	}

	private static void removeWindow(UIWindow window)
	{
		if (!openedWindows.Remove(window))
		{
			return;
		}
		UIWindow hiddenWindow = window.HiddenWindow;
		window.HiddenWindow = null;
		if (hiddenWindow != null && windowsStack.Remove(hiddenWindow))
		{
			openedWindows.Add(hiddenWindow);
			hiddenWindow.Show();
		}
	}

	private static void onAnimationsEnd()
	{
		Action callback = OnAnimationsEnd;
		OnAnimationsEnd = null;
		if (callback != null)
		{
			callback();
		}
	}
	#endregion
}
