// Stand-in for the engine's Input, KeyCode, Event (the GUI event), Cursor and CursorMode: state that the host API sets (Host.Input.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Print = 316, SysReq = 317,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8 }

	// The GUI event of this frame, made from the input edges: a key up, else a key down, else a repaint.
	public class Event {
		public EventType type;
		public KeyCode keyCode;
		public Vector2 mousePosition;
		public static Event current {
			get {
				// A new Event is built on each read, and mouse buttons never produce MouseDown or
				// MouseUp; Unity calls OnGUI once for each queued event, mouse presses included.
				var e = new Event { type = EventType.Repaint, mousePosition = new Vector2(Input.mouse.x, Screen.height - Input.mouse.y) };
				foreach (var k in Input.up) if (k < KeyCode.Mouse0) return new Event { type = EventType.KeyUp, keyCode = k, mousePosition = e.mousePosition };
				foreach (var k in Input.down) if (k < KeyCode.Mouse0) return new Event { type = EventType.KeyDown, keyCode = k, mousePosition = e.mousePosition };
				return e;
			}
		}
	}

	public enum CursorMode { Auto, ForceSoftware }
	public enum CursorLockMode { None, Locked, Confined }

	public static class Cursor {
		public static bool visible = true;
		public static CursorLockMode lockState;
		internal static Texture2D texture;
		internal static Vector2 hotspot;
		internal static CursorMode mode;
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; Cursor.hotspot = hotspot; mode = cursorMode; }
	}

	public static class Input {
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static readonly HashSet<string> bHeld = new HashSet<string>(), bDown = new HashSet<string>(), bUp = new HashSet<string>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Vector3 mouse;
		internal static Vector2 scroll;

		// The engine's key names: "a", "1", "up", "left shift", "page up", "f1", "[1]", "mouse 0".
		internal static KeyCode KeyOf(string name) {
			string n = name.Trim().ToLowerInvariant();
			if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
			if (n.Length == 3 && n[0] == '[' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
			if (n.StartsWith("mouse ")) return KeyCode.Mouse0 + int.Parse(n.Substring(6));
			switch (n) {
				case "up": return KeyCode.UpArrow; case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow; case "right": return KeyCode.RightArrow;
				case "enter": return KeyCode.KeypadEnter; case "return": return KeyCode.Return;
			}
			KeyCode k;
			// Enum.TryParse also takes KeyCode member names and bare numbers, so "12" gives
			// KeyCode.Clear here, where Unity throws.
			if (Enum.TryParse(n.Replace(" ", ""), true, out k)) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
		public static bool GetKey(KeyCode k) { return held.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
		public static bool GetKey(string name) { return GetKey(KeyOf(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyOf(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyOf(name)); }
		public static bool GetButtonUp(string name) { return bUp.Contains(name); }
		public static bool GetMouseButton(int b) { return GetKey(KeyCode.Mouse0 + b); }
		public static bool GetMouseButtonDown(int b) { return GetKeyDown(KeyCode.Mouse0 + b); }
		public static bool GetMouseButtonUp(int b) { return GetKeyUp(KeyCode.Mouse0 + b); }
		/// <summary>
		/// An axis that was never set reads 0 here; Unity throws an ArgumentException for an axis
		/// name missing from its input settings.
		/// </summary>
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		public static Vector3 mousePosition { get { return mouse; } }
		public static Vector2 mouseScrollDelta { get { return scroll; } }
	}
}
