// The stand-ins' host API for screen, input and the physics step (part of StandIns.Host).
using System.Collections.Generic;
using UnityEngine;

namespace StandIns {
	public static partial class Host {
		static partial void ResetInput() {
			Input.held.Clear(); Input.down.Clear(); Input.up.Clear();
			Input.bHeld.Clear(); Input.bDown.Clear(); Input.bUp.Clear();
			Input.axes.Clear(); Input.mouse = Vector3.zero; Input.scroll = Vector2.zero;
			Screen.SetResolution(1024, 768, false);
			Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto); Cursor.visible = true; Cursor.lockState = CursorLockMode.None;
			Physics2D.Reset();
		}
		static partial void EndInputFrame() {
			Input.down.Clear(); Input.up.Clear(); Input.bDown.Clear(); Input.bUp.Clear();
			Input.scroll = Vector2.zero;
		}
		static partial void PhysicsStep() { Physics2D.Step(Time.deltaTime); }

		public static void SetScreen(int w, int h, bool fullScreen = false) { Screen.SetResolution(w, h, fullScreen); }
		public static void SetKey(KeyCode key, bool down) { Edge(Input.held, Input.down, Input.up, key, down); }
		public static void SetButton(string name, bool down) { Edge(Input.bHeld, Input.bDown, Input.bUp, name, down); }
		public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
		public static void SetMousePosition(Vector3 p) { Input.mouse = p; }
		public static void SetAxis(string name, float v) { Input.axes[name] = v; }
		public static void SetMouseScroll(Vector2 d) { Input.scroll = d; }
		public static Texture2D CursorTexture { get { return Cursor.texture; } }
		public static Vector2 CursorHotspot { get { return Cursor.hotspot; } }
		public static CursorMode CursorMode { get { return Cursor.mode; } }

		static void Edge<T>(HashSet<T> held, HashSet<T> dn, HashSet<T> up, T k, bool down) {
			if (down && held.Add(k)) dn.Add(k);
			else if (!down && held.Remove(k)) up.Add(k);
		}
	}
}
