// Stand-in for the engine's Random: a seeded xorshift128 generator whose state can be saved and restored.
using System;

namespace UnityEngine {
	public sealed class Random {
		/// <summary>
		/// The fields are public uints here; in Unity they are private ints, so code that reads
		/// them builds only against this stub.
		/// </summary>
		[Serializable]
		public struct State { public uint s0, s1, s2, s3; }
		static State st = Seeded(Environment.TickCount);
		static State Seeded(int seed) {
			var s = new State { s0 = (uint)seed };
			s.s1 = s.s0 * 1812433253u + 1u; s.s2 = s.s1 * 1812433253u + 1u; s.s3 = s.s2 * 1812433253u + 1u;
			return s;
		}
		static uint Next() {
			uint t = st.s0 ^ (st.s0 << 11);
			st.s0 = st.s1; st.s1 = st.s2; st.s2 = st.s3;
			st.s3 = st.s3 ^ (st.s3 >> 19) ^ t ^ (t >> 8);
			return st.s3;
		}
		public static void InitState(int seed) { st = Seeded(seed); }
		public static State state { get { return st; } set { st = value; } }
		public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }
		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max) {
			if (min == max) return min;
			long span = Math.Abs((long)max - min);
			long r = Next() % span;
			return (int)(min < max ? min + r : min - r);
		}
		public static Vector2 insideUnitCircle {
			get { float a = value * 2f * Mathf.PI, r = Mathf.Sqrt(value); return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a)); }
		}
		public static Vector3 onUnitSphere {
			get { float z = value * 2f - 1f, a = value * 2f * Mathf.PI, r = Mathf.Sqrt(1f - z * z); return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z); }
		}
		public static Quaternion rotation {
			get {
				float u = value, a = value * 2f * Mathf.PI, b = value * 2f * Mathf.PI, p = Mathf.Sqrt(1f - u), q = Mathf.Sqrt(u);
				return new Quaternion(p * Mathf.Sin(a), p * Mathf.Cos(a), q * Mathf.Sin(b), q * Mathf.Cos(b));
			}
		}
	}
}
