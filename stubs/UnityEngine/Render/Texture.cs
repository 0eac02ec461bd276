// Stand-in for the engine's textures and sprites: sizes and settings kept; Texture2D keeps real pixels, bottom row first.
using System;

namespace UnityEngine {
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
		public TextureWrapMode wrapMode { get; set; }
		public float mipMapBias { get; set; }
	}

	public class Texture2D : Texture {
		internal static Texture2D white;
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// mipChain is ignored, so this stub makes no mip levels, unlike Unity.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) {
			this.width = width;
			this.height = height;
			this.format = format;
			pixels = new Color[width * height];
		}

		public TextureFormat format { get; private set; }

		public static Texture2D whiteTexture {
			get {
				if (white == null) {
					white = new Texture2D(4, 4) { name = "UnityWhite" };
					for (int i = 0; i < white.pixels.Length; i++) white.pixels[i] = Color.white;
				}
				return white;
			}
		}

		public Color GetPixel(int x, int y) { return pixels[Wrap(y, height) * width + Wrap(x, width)]; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, pixels.Length); }
		/// <summary>
		/// Apply does nothing in this stub; Unity uploads the pixels to the GPU.
		/// </summary>
		public void Apply() { }

		// Samples between texel centres, as the engine does: u = 0.5 / width hits the first texel exactly.
		public Color GetPixelBilinear(float u, float v) {
			float x = u * width - 0.5f, y = v * height - 0.5f;
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			float fx = x - x0, fy = y - y0;
			Color bottom = GetPixel(x0, y0) * (1 - fx) + GetPixel(x0 + 1, y0) * fx;
			Color top = GetPixel(x0, y0 + 1) * (1 - fx) + GetPixel(x0 + 1, y0 + 1) * fx;
			return bottom * (1 - fy) + top * fy;
		}

		int Wrap(int i, int size) {
			if (wrapMode == TextureWrapMode.Clamp) return i < 0 ? 0 : i >= size ? size - 1 : i;
			i %= size;
			return i < 0 ? i + size : i;
		}
	}

	public class RenderTexture : Texture {
		public RenderTexture(int width, int height, int depth) {
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public bool packed { get; set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) {
			// pivot and pixelsPerUnit are dropped in this stub, unlike Unity, whose Sprite keeps
			// them.
			return new Sprite { texture = texture, rect = rect };
		}
	}
}
