// Stand-in for the SimplexNoise library: 2D simplex noise over the 512-entry permutation table perm.
using System;

namespace SimplexNoise {
	public static class Noise {
		// 512 entries read as perm[i + perm[j]] with i, j in 0..255; callers may replace it (any bytes).
		public static byte[] perm = DefaultPerm();

		const float F2 = 0.36602540378f, G2 = 0.21132486540f, Scale = 99.2f;
		static readonly float[] gx = { 1f, 0.70710678f, 0f, -0.70710678f, -1f, -0.70710678f, 0f, 0.70710678f };
		static readonly float[] gy = { 0f, 0.70710678f, 1f, 0.70710678f, 0f, -0.70710678f, -1f, -0.70710678f };

		// A shuffle of 0..255 by a fixed generator, repeated twice.
		internal static byte[] DefaultPerm() {
			var p = new byte[512];
			for (int i = 0; i < 256; i++) p[i] = (byte)i;
			uint s = 12345;
			for (int i = 255; i > 0; i--) {
				s = s * 1664525u + 1013904223u;
				int k = (int)((s >> 8) % (uint)(i + 1));
				byte t = p[i]; p[i] = p[k]; p[k] = t;
			}
			Array.Copy(p, 0, p, 256, 256);
			return p;
		}

		static float Corner(float x, float y, int hash) {
			float t = 0.5f - x * x - y * y;
			if (t < 0) return 0;
			t *= t;
			int h = hash & 7;
			return t * t * (gx[h] * x + gy[h] * y);
		}

		// Noise in -1..1 at (x, y).
		public static float Generate(float x, float y) {
			float s = (x + y) * F2;
			int i = (int)Math.Floor(x + s), j = (int)Math.Floor(y + s);
			float t = (i + j) * G2;
			float x0 = x - (i - t), y0 = y - (j - t);
			int i1 = x0 > y0 ? 1 : 0, j1 = 1 - i1;
			float x1 = x0 - i1 + G2, y1 = y0 - j1 + G2;
			float x2 = x0 - 1 + 2 * G2, y2 = y0 - 1 + 2 * G2;
			int ii = i & 255, jj = j & 255;
			float n = Corner(x0, y0, perm[ii + perm[jj]])
				+ Corner(x1, y1, perm[ii + i1 + perm[jj + j1]])
				+ Corner(x2, y2, perm[ii + 1 + perm[jj + 1]]);
			return Math.Max(-1f, Math.Min(1f, Scale * n));
		}
	}
}
