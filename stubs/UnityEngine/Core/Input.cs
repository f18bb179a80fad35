// Stand-in for Unity's Input (keys and touches injected through EngineStandIn for one frame; mouse follows the first touch).
// Partial: the devices part (acceleration, gyro) is written elsewhere.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	/// <summary>
	/// Lacks Unity's pressure, radius, type and rawPosition members.
	/// </summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>
	/// Holds only part of Unity's KeyCode values, each with the same number Unity gives it.
	/// </summary>
	public enum KeyCode
	{
		None = 0,
		Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
		KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
	}

	public static partial class Input
	{
		static readonly List<HashSet<KeyCode>> s_PendingKeys = new List<HashSet<KeyCode>>();
		static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		static readonly List<List<Touch>> s_PendingTouches = new List<List<Touch>>();
		static Touch[] s_Touches = new Touch[0];
		static readonly Dictionary<int, Touch> s_Fingers = new Dictionary<int, Touch>();
		static Vector3 s_MousePosition;

		public static bool multiTouchEnabled { get; set; } = true;

		internal static void ResetState()
		{
			s_PendingKeys.Clear();
			s_Down = new HashSet<KeyCode>();
			s_Up = new HashSet<KeyCode>();
			s_PendingTouches.Clear();
			s_Touches = new Touch[0];
			s_Fingers.Clear();
			s_MousePosition = Vector3.zero;
			multiTouchEnabled = true;
			ResetDevices();
		}

		// the devices part of Input may implement this to clear its state on EngineStandIn.Reset
		static partial void ResetDevices();

		internal static void QueueKey(KeyCode key)
		{
			foreach (HashSet<KeyCode> frame in s_PendingKeys)
				if (frame.Add(key)) return;
			HashSet<KeyCode> f = new HashSet<KeyCode>();
			f.Add(key);
			s_PendingKeys.Add(f);
		}

		internal static void QueueTouch(Vector2 pos, TouchPhase phase, int fingerId)
		{
			Touch t = new Touch();
			t.fingerId = fingerId;
			t.position = pos;
			t.phase = phase;
			// Every queued touch gets a tap count of 1, while Unity counts quick repeated taps at
			// the same spot.
			t.tapCount = 1;
			foreach (List<Touch> frame in s_PendingTouches)
				if (!frame.Exists(x => x.fingerId == fingerId)) { frame.Add(t); return; }
			s_PendingTouches.Add(new List<Touch> { t });
		}

		internal static void BeginFrame()
		{
			HashSet<KeyCode> down = new HashSet<KeyCode>();
			if (s_PendingKeys.Count > 0)
			{
				down = s_PendingKeys[0];
				s_PendingKeys.RemoveAt(0);
			}
			s_Up = new HashSet<KeyCode>();
			foreach (KeyCode k in s_Down)
				if (!down.Contains(k)) s_Up.Add(k);
			s_Down = down;

			List<Touch> fresh = new List<Touch>();
			if (s_PendingTouches.Count > 0)
			{
				fresh = s_PendingTouches[0];
				s_PendingTouches.RemoveAt(0);
			}
			List<Touch> touches = new List<Touch>();
			foreach (Touch f in fresh)
			{
				Touch t = f;
				Touch prev;
				t.deltaPosition = s_Fingers.TryGetValue(t.fingerId, out prev) && t.phase != TouchPhase.Began ? t.position - prev.position : Vector2.zero;
				t.deltaTime = Time.unscaledDeltaTime;
				touches.Add(t);
			}
			foreach (Touch held in s_Fingers.Values)
			{
				if (fresh.Exists(x => x.fingerId == held.fingerId)) continue;
				Touch t = held;
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				t.deltaTime = Time.unscaledDeltaTime;
				touches.Add(t);
			}
			foreach (Touch t in touches)
			{
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) s_Fingers.Remove(t.fingerId);
				else s_Fingers[t.fingerId] = t;
			}
			touches.Sort((a, b) => a.fingerId.CompareTo(b.fingerId));
			s_Touches = touches.ToArray();
			if (s_Touches.Length > 0) s_MousePosition = s_Touches[0].position;
		}

		// ---- keys ----

		public static bool GetKey(KeyCode key) { return s_Down.Contains(key); }
		/// <summary>
		/// Unity gives true only on the frame a key goes down; here it is true on every frame the
		/// key is held, the same as GetKey, so a key queued for two frames running reports a press
		/// on both frames.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

		// ---- touches and the mouse they stand for ----

		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
		public static int touchCount { get { return s_Touches.Length; } }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_Touches.Length) throw new ArgumentException("Index out of bounds.");
			return s_Touches[index];
		}

		public static Vector3 mousePosition { get { return s_MousePosition; } }

		static bool FirstTouch(out Touch t)
		{
			if (s_Touches.Length > 0) { t = s_Touches[0]; return true; }
			t = new Touch();
			return false;
		}

		public static bool GetMouseButton(int button)
		{
			Touch t;
			return button == 0 && FirstTouch(out t) && t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
		}

		public static bool GetMouseButtonDown(int button)
		{
			Touch t;
			return button == 0 && FirstTouch(out t) && t.phase == TouchPhase.Began;
		}

		public static bool GetMouseButtonUp(int button)
		{
			Touch t;
			return button == 0 && FirstTouch(out t) && (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
		}
	}
}
