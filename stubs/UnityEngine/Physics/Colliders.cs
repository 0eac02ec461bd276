// Stand-in for the engine's 2D colliders: world shapes (circle or polygons) through the transform.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	// A world shape: a circle (polys null) or polygons; the geometry that Physics2D queries use.
	internal class Shape2D {
		public Vector2 c; public float r; public List<Vector2[]> polys;
		public static Shape2D Circle(Vector2 c, float r) { return new Shape2D { c = c, r = r }; }
		public static Shape2D Poly(params Vector2[] p) { return new Shape2D { polys = new List<Vector2[]> { p } }; }
		public bool Contains(Vector2 p) {
			if (polys == null) return (p - c).sqrMagnitude <= r * r;
			bool inside = false;
			foreach (var q in polys)
				for (int i = 0, j = q.Length - 1; i < q.Length; j = i++)
					if ((q[i].y > p.y) != (q[j].y > p.y) && p.x < (q[j].x - q[i].x) * (p.y - q[i].y) / (q[j].y - q[i].y) + q[i].x) inside = !inside;
			return inside;
		}
		IEnumerable<Vector2[]> Edges() {
			foreach (var q in polys) for (int i = 0; i < q.Length; i++) yield return new[] { q[i], q[(i + 1) % q.Length] };
		}
		static float SegDist(Vector2 p, Vector2 a, Vector2 b) {
			Vector2 ab = b - a; float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
			return (p - (a + ab * t)).magnitude;
		}
		// Ray against the outline: the smallest t (0..max) along dir, with the outline's normal there.
		public bool Ray(Vector2 o, Vector2 d, float max, out float t, out Vector2 n) {
			t = 0f; n = -d;
			if (Contains(o)) return true;
			float best = float.PositiveInfinity;
			if (polys == null) {
				Vector2 m = o - c; float b = Vector2.Dot(m, d), cc = m.sqrMagnitude - r * r, disc = b * b - cc;
				if (disc >= 0f && -b - Mathf.Sqrt(disc) >= 0f) { best = -b - Mathf.Sqrt(disc); n = (o + d * best - c).normalized; }
			} else foreach (var e in Edges()) {
				Vector2 s = e[1] - e[0]; float den = d.x * s.y - d.y * s.x;
				if (Math.Abs(den) < 1E-12f) continue;
				Vector2 w = e[0] - o; float tt = (w.x * s.y - w.y * s.x) / den, u = (w.x * d.y - w.y * d.x) / den;
				if (tt >= 0f && u >= 0f && u <= 1f && tt < best) {
					best = tt; n = new Vector2(s.y, -s.x).normalized;
					if (Vector2.Dot(n, d) > 0f) n = -n;
				}
			}
			t = best;
			return best <= max;
		}
		public bool Overlaps(Shape2D o) {
			if (polys == null && o.polys == null) return (c - o.c).sqrMagnitude <= (r + o.r) * (r + o.r);
			if (polys == null) return o.Overlaps(this);
			if (o.polys == null) return Contains(o.c) || Edges().Any(e => SegDist(o.c, e[0], e[1]) <= o.r);
			if (o.polys.Any(q => q.Any(Contains)) || polys.Any(q => q.Any(o.Contains))) return true;
			foreach (var a in Edges()) foreach (var b in o.Edges()) if (Cross(a[0], a[1], b[0], b[1])) return true;
			return false;
		}
		static float Side(Vector2 a, Vector2 b, Vector2 p) { return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x); }
		static bool Cross(Vector2 a, Vector2 b, Vector2 c, Vector2 d) { return Side(a, b, c) * Side(a, b, d) <= 0f && Side(c, d, a) * Side(c, d, b) <= 0f; }
		public Bounds Bounds(float z) {
			var b = new Bounds(new Vector3(c.x, c.y, z), new Vector3(r * 2f, r * 2f, 0f));
			if (polys != null) {
				b = new Bounds(new Vector3(polys[0][0].x, polys[0][0].y, z), Vector3.zero);
				foreach (var q in polys) foreach (var p in q) b.Encapsulate(new Vector3(p.x, p.y, z));
			}
			return b;
		}
	}

	/// <summary>
	/// Unity's Collider2D also has IsTouching, Raycast, Cast, Distance and a physics material; this
	/// stub keeps only the trigger flag, offset, bounds and OverlapPoint.
	/// </summary>
	public abstract class Collider2D : Behaviour {
		public bool isTrigger;
		public Vector2 offset;
		internal abstract Shape2D Shape();
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		public Bounds bounds { get { return Shape().Bounds(transform.position.z); } }
		public bool OverlapPoint(Vector2 point) { return Shape().Contains(point); }
		internal Vector2 World(Vector2 local) { return transform.TransformPoint(local); }
		internal float ScaleR { get { Vector3 s = transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = Vector2.one;
		internal override Shape2D Shape() {
			Vector2 h = size * 0.5f;
			return Shape2D.Poly(World(offset - h), World(offset + new Vector2(h.x, -h.y)), World(offset + h), World(offset + new Vector2(-h.x, h.y)));
		}
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
		internal override Shape2D Shape() { return Shape2D.Circle(World(offset), radius * ScaleR); }
	}
}
