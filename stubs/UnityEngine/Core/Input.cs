// Stand-in for the Unity engine (UnityEngine): Input (keys, touches, mouse, set by the host for the next frame; axes, held at what the host set)
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308, RightApple = 309, RightCommand = 309, LeftApple = 310, LeftCommand = 310, LeftWindows = 311, RightWindows = 312,
		AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6,
		JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13,
		JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		internal static readonly Queue<Touch[]> pendingTouches = new Queue<Touch[]>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static Touch[] current = new Touch[0];
		static bool mouseHeld, mouseDown, mouseUp;
		static Vector3 mouse;

		static Input() { Reset(); }

		public static bool GetKey(KeyCode key) { return key == KeyCode.Mouse0 ? mouseHeld : held.Contains(key); }
		/// <summary>
		/// An axis name the host never set reads 0 here, whereas Unity throws for an axis that is
		/// not set up; a set value is returned as is, with no smoothing.
		/// </summary>
		public static float GetAxis(string axisName) { float value; return axes.TryGetValue(axisName, out value) ? value : 0f; }
		/// <summary>
		/// Only button 0 ever reports, and it is driven by the host's touches alone, so every other
		/// mouse button reads false.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static Touch GetTouch(int index) { return current[index]; }
		public static Vector3 acceleration { get; internal set; }

		internal static void BeginFrame()
		{
			HashSet<KeyCode> before = held;
			// A key counts as held only in the frame after the host set it, so the host must set
			// it again each frame to keep it down; in Unity a key stays held until it is released.
			held = new HashSet<KeyCode>(pendingKeys);
			pendingKeys.Clear();
			down = new HashSet<KeyCode>(held);
			down.ExceptWith(before);
			up = new HashSet<KeyCode>(before);
			up.ExceptWith(held);
			current = pendingTouches.Count > 0 ? pendingTouches.Dequeue() : new Touch[0];
			mouseDown = mouseUp = false;
			foreach (Touch t in current)
			{
				mouse = new Vector3(t.position.x, t.position.y, 0f);
				if (t.phase == TouchPhase.Began) { mouseDown = true; mouseHeld = true; }
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { mouseUp = true; mouseHeld = false; }
			}
		}

		internal static void Reset()
		{
			pendingKeys.Clear();
			pendingTouches.Clear();
			axes.Clear();
			held = new HashSet<KeyCode>();
			down = new HashSet<KeyCode>();
			up = new HashSet<KeyCode>();
			current = new Touch[0];
			mouseHeld = mouseDown = mouseUp = false;
			mouse = Vector3.zero;
			acceleration = new Vector3(0f, 0f, -1f);
		}
	}
}
