// Stand-in for the engine's Camera, Screen and Resolution: orthographic conversions through the viewport rect.
using System;
using System.Linq;

namespace UnityEngine {
	public class Camera : Behaviour {
		public bool orthographic = true;
		public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		Rect m_rect = new Rect(0, 0, 1, 1);

		static bool Live(Camera c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => Live(c) && c.tag == "MainCamera"); } }
		/// <summary>
		/// This is always null in this stub, unlike Unity, which gives the camera that is rendering
		/// during render callbacks.
		/// </summary>
		public static Camera current { get { return null; } }
		public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>().Where(Live).ToArray(); } }

		float TargetW { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float TargetH { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public Rect rect {
			get { return m_rect; }
			set { m_rect = Rect.MinMaxRect(Mathf.Clamp01(value.xMin), Mathf.Clamp01(value.yMin), Mathf.Clamp01(value.xMax), Mathf.Clamp01(value.yMax)); }
		}
		public Rect pixelRect {
			get { return new Rect(m_rect.x * TargetW, m_rect.y * TargetH, m_rect.width * TargetW, m_rect.height * TargetH); }
			set { rect = new Rect(value.x / TargetW, value.y / TargetH, value.width / TargetW, value.height / TargetH); }
		}
		public int pixelHeight { get { return (int)Math.Round(pixelRect.height); } }
		public float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

		/// <summary>
		/// This stub always uses orthographic math, even when orthographic is false. Unity projects
		/// with fieldOfView for a perspective camera, and the same holds for the other point
		/// conversions and ScreenPointToRay.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((l.x / (orthographicSize * aspect) + 1f) * 0.5f, (l.y / orthographicSize + 1f) * 0.5f, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v) {
			Vector3 l = new Vector3((v.x * 2f - 1f) * orthographicSize * aspect, (v.y * 2f - 1f) * orthographicSize, v.z);
			return transform.position + transform.rotation * l;
		}
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect p = pixelRect; return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { Rect p = pixelRect; return new Vector3((s.x - p.x) / p.width, (s.y - p.y) / p.height, s.z); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Ray ScreenPointToRay(Vector3 s) { s.z = nearClipPlane; return new Ray(ScreenToWorldPoint(s), transform.rotation * Vector3.forward); }
	}

	public struct Resolution {
		public int width, height, refreshRate;
		public override string ToString() { return string.Format("{0} x {1} @ {2}Hz", width, height, refreshRate); }
	}

	public static class Screen {
		internal static int w = 1024, h = 768;
		internal static bool full;
		internal static Resolution desktop = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static bool fullScreen { get { return full; } set { full = value; } }
		public static Resolution currentResolution { get { return full ? new Resolution { width = w, height = h, refreshRate = desktop.refreshRate } : desktop; } }
		public static Resolution[] resolutions { get { return new[] { desktop }; } }
		public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; full = fullscreen; }
		/// <summary>
		/// The refreshRate argument is ignored here, while Unity applies it as the preferred
		/// refresh rate.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen, int refreshRate) { SetResolution(width, height, fullscreen); }
	}
}
