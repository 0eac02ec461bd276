// Stand-in for the engine's Canvas and RectTransformUtility: canvas settings as data, screen geometry from world corners.
namespace UnityEngine {
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
	public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
	public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

	public sealed class Canvas : Behaviour {
		public RenderMode renderMode;
		public Camera worldCamera;
		public float planeDistance = 100f;
	}

	public static class RectTransformUtility {
		// Without a camera world positions are screen pixels (an overlay canvas).
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) {
			return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) {
			var corners = new Vector3[4];
			rect.GetWorldCorners(corners);
			Vector2 a = WorldToScreenPoint(cam, corners[0]), b = WorldToScreenPoint(cam, corners[2]);
			return screenPoint.x >= Mathf.Min(a.x, b.x) && screenPoint.x <= Mathf.Max(a.x, b.x) && screenPoint.y >= Mathf.Min(a.y, b.y) && screenPoint.y <= Mathf.Max(a.y, b.y);
		}
	}
}
