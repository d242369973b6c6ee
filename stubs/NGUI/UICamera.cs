// Stand-in for NGUI's UICamera (as the game modified it): holds the input state and delivers the taps the host gives.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>The kinds of input event passed to the global event callbacks: the game's own addition to NGUI.</summary>
	public enum UIEventType
	{
		ON_PRESS,
		ON_CLICK,
		ON_DOUBLE_CLICK,
		ON_DRAG,
		DND_CANCEL,
	}

	/// <summary>
	/// A callback told of every input event: the game's own addition to NGUI. go is the object
	/// touched (null for none); data is the pressed state for ON_PRESS and the movement (Vector2)
	/// for ON_DRAG.
	/// </summary>
	public delegate void GlobalEventCallback(UIEventType eventType, GameObject go, object data);

	/// <summary>One touch (or the mouse).</summary>
	public class MouseOrTouch
	{
		/// <summary>The object under the touch.</summary>
		public GameObject current;
	}

	/// <summary>The live (enabled, on an active object) UICameras.</summary>
	public static BetterList<UICamera> list = new BetterList<UICamera>();

	/// <summary>The touch being handled while an event is delivered, else null.</summary>
	public static MouseOrTouch currentTouch;

	/// <summary>The id of the touch being handled (0 for the host's taps), -1 when none is.</summary>
	public static int currentTouchID = -1;

	/// <summary>Whether several fingers may act at once: the game's own addition to NGUI.</summary>
	public static bool IsMultiTouchAllowed;

	/// <summary>An object whose touches the game's own input leaves alone: the game's own addition to NGUI.</summary>
	public static GameObject CustomInputIgnoredGameObject;

	/// <summary>Called when the screen changes size. The stand-in's screen never does, so it is only held.</summary>
	public static Action onScreenResize;

	static readonly Dictionary<GameObject, IEventsListener> listeners = new Dictionary<GameObject, IEventsListener>(ReferenceEqualityComparer.Instance);
	static readonly List<GlobalEventCallback> globalCallbacks = new List<GlobalEventCallback>();

	/// <summary>The game's own addition to NGUI.</summary>
	public GameObject CachedGameObject { get { return gameObject; } }

	void OnEnable()
	{
		if (!list.Contains(this))
			list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	/// <summary>Sends an object's input to a listener (one per object): the game's own addition to NGUI.</summary>
	public static void RegisterEventListener(GameObject go, IEventsListener listener)
	{
		if ((object)go == null)
			return;
		listeners[go] = listener;
	}

	/// <summary>The game's own addition to NGUI.</summary>
	public static void RemoveEventListener(GameObject go)
	{
		if ((object)go == null)
			return;
		listeners.Remove(go);
	}

	/// <summary>The game's own addition to NGUI. A callback registered twice is called once.</summary>
	public static void RegisterGlobalEventCallback(GlobalEventCallback callback)
	{
		if (callback != null && !globalCallbacks.Contains(callback))
			globalCallbacks.Add(callback);
	}

	/// <summary>The game's own addition to NGUI.</summary>
	public static void RemoveGlobalEventCallback(GlobalEventCallback callback)
	{
		globalCallbacks.Remove(callback);
	}

	/// <summary>Tells every global event callback of an event, in the order they were registered: the game's own addition to NGUI.</summary>
	public static void ProcessGlobalEvent(UIEventType eventType, GameObject go, object data)
	{
		foreach (GlobalEventCallback callback in globalCallbacks.ToArray())
			callback(eventType, go, data);
	}

	/// <summary>
	/// Not NGUI's: the host's tap. Delivers one tap on the object (null: on no object) as NGUI
	/// does, with currentTouch.current = go and currentTouchID = 0: press down, then up, then
	/// click. Each step calls the global event callbacks (ON_PRESS true, ON_PRESS false,
	/// ON_CLICK), then the object's registered listener (onPress(true), onPress(false),
	/// onClick(); a blocked listener gets only onPressUpWhenBlocked() on the release), then sends
	/// OnPress(true), OnPress(false), OnClick to the object's behaviours. An exception stops the
	/// rest of the tap and is logged, as it would stop UICamera's Update. A tap on an inactive
	/// object reaches nothing.
	/// </summary>
	public static void Click(GameObject go)
	{
		if ((object)go != null && !go.activeInHierarchy)
		{
			Debug.LogWarning("UICamera.Click: " + go.name + " is not active (or destroyed); the tap reaches nothing.");
			return;
		}
		currentTouch = new MouseOrTouch { current = go };
		currentTouchID = 0;
		try
		{
			Press(go, true);
			Press(go, false);
			ProcessGlobalEvent(UIEventType.ON_CLICK, go, null);
			IEventsListener listener = ListenerOf(go);
			if (listener != null && !listener.IsInputBlocked)
				listener.onClick();
			Notify(go, "OnClick", null);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		finally
		{
			currentTouch = null;
			currentTouchID = -1;
		}
	}

	/// <summary>
	/// Not NGUI's: the host's drag. Presses the object, moves the touch by delta (ON_DRAG to the
	/// global event callbacks, then the listener's onDrag and OnDrag to the behaviours), then
	/// releases it, with the same touch state as Click.
	/// </summary>
	public static void Drag(GameObject go, Vector2 delta)
	{
		currentTouch = new MouseOrTouch { current = go };
		currentTouchID = 0;
		try
		{
			Press(go, true);
			ProcessGlobalEvent(UIEventType.ON_DRAG, go, delta);
			IEventsListener listener = ListenerOf(go);
			if (listener != null && !listener.IsInputBlocked)
				listener.onDrag(go, delta);
			Notify(go, "OnDrag", delta);
			Press(go, false);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		finally
		{
			currentTouch = null;
			currentTouchID = -1;
		}
	}

	static void Press(GameObject go, bool pressed)
	{
		ProcessGlobalEvent(UIEventType.ON_PRESS, go, pressed);
		IEventsListener listener = ListenerOf(go);
		if (listener != null)
		{
			if (!listener.IsInputBlocked)
				listener.onPress(pressed);
			else if (!pressed)
				listener.onPressUpWhenBlocked();
		}
		Notify(go, "OnPress", pressed);
	}

	static IEventsListener ListenerOf(GameObject go)
	{
		IEventsListener listener;
		if (go == null || !listeners.TryGetValue(go, out listener))
			return null;
		UnityEngine.Object asObject = listener as UnityEngine.Object;
		if ((object)asObject != null && asObject == null)
			return null;
		return listener;
	}

	static void Notify(GameObject go, string message, object value)
	{
		if (go != null && go.activeInHierarchy)
			go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
	}
}
