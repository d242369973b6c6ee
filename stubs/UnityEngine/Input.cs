// Stand-in for UnityEngine.Input: keys that the start holds for one frame, a mouse movement for one frame and the screen point of its last tap on the world; no touches or sensors here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> queued = new HashSet<KeyCode>();
		static HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> released = new HashSet<KeyCode>();
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static Vector2 queuedMouse, mouseDelta;

		/// <summary>Holds a key during the next frame (the start's `key NAME`). A stand-in member.</summary>
		public static void PressKey(KeyCode key) { queued.Add(key); }

		/// <summary>Moves the mouse during the next frame: the Mouse X and Y axes (the start's `look DX DY`). A stand-in member.</summary>
		public static void MoveMouse(Vector2 delta) { queuedMouse += delta; }

		internal static void BeginFrame()
		{
			HashSet<KeyCode> previous = held;
			held = new HashSet<KeyCode>(queued);
			queued.Clear();
			mouseDelta = queuedMouse;
			queuedMouse = Vector2.zero;
			pressed = new HashSet<KeyCode>(held);
			pressed.ExceptWith(previous);
			released = previous;
			released.ExceptWith(held);
		}

		internal static void Reset()
		{
			queued.Clear();
			queuedMouse = mouseDelta = Vector2.zero;
			held.Clear();
			released.Clear();
			pressed.Clear();
			mousePosition = Vector3.zero;
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return pressed.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return released.Contains(KeyCode.Mouse0 + button); }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return pressed.Count > 0; } }

		/// <summary>
		/// Horizontal and Vertical jump straight to -1, 0 or 1 here, unlike Unity, which eases them
		/// towards the keys over a few frames; an axis name that is not set up gives 0 in this
		/// stub, unlike Unity, which throws an ArgumentException.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
				case "Vertical": return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f);
				case "Mouse X": return mouseDelta.x;
				case "Mouse Y": return mouseDelta.y;
				default: return 0f;
			}
		}

		/// <summary>
		/// This is the same value as GetAxis, which in this stub is already unsmoothed.
		/// </summary>
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

		/// <summary>The screen point of the start's last tap on the world; the setter is a stand-in member.</summary>
		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 acceleration { get { return Vector3.zero; } }
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}
}
