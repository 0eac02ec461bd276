// Stand-in for the engine's Physics2D: overlap and ray queries as geometry over the enabled colliders, plus trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class Physics2D {
		public const int DefaultRaycastLayers = -5, AllLayers = -1;
		public static Vector2 gravity = new Vector2(0f, -9.81f);
		public static bool queriesHitTriggers = true, queriesStartInColliders = true;
		static HashSet<KeyValuePair<Collider2D, Collider2D>> touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

		internal static void Reset() { gravity = new Vector2(0f, -9.81f); queriesHitTriggers = queriesStartInColliders = true; touching.Clear(); }

		static bool Live(Collider2D c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }
		static IEnumerable<Collider2D> Candidates(int mask, float minDepth, float maxDepth) {
			return UnityEngine.Object.FindObjectsOfType<Collider2D>().Where(c => Live(c) && (mask & (1 << c.gameObject.layer)) != 0
				&& (queriesHitTriggers || !c.isTrigger) && c.transform.position.z >= minDepth && c.transform.position.z <= maxDepth);
		}
		// Overlap results come in increasing z, like the engine's.
		static Collider2D[] Overlap(Shape2D s, int mask, float minDepth, float maxDepth) {
			return Candidates(mask, minDepth, maxDepth).Where(c => c.Shape().Overlaps(s)).OrderBy(c => c.transform.position.z).ToArray();
		}
		static int Fill<T>(T[] src, T[] dst) { int n = Math.Min(src.Length, dst.Length); Array.Copy(src, dst, n); return n; }
		static Shape2D Area(Vector2 a, Vector2 b) {
			Vector2 lo = Vector2.Min(a, b), hi = Vector2.Max(a, b);
			return Shape2D.Poly(lo, new Vector2(hi.x, lo.y), hi, new Vector2(lo.x, hi.y));
		}

		public static Collider2D OverlapPoint(Vector2 p, int mask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity) { return OverlapPointAll(p, mask, minDepth, maxDepth).FirstOrDefault(); }
		public static Collider2D[] OverlapPointAll(Vector2 p, int mask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity) { return Overlap(Shape2D.Circle(p, 0f), mask, minDepth, maxDepth); }
		public static int OverlapPointNonAlloc(Vector2 p, Collider2D[] results, int mask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity) { return Fill(OverlapPointAll(p, mask, minDepth, maxDepth), results); }
		public static Collider2D OverlapCircle(Vector2 p, float r, int mask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity) { return OverlapCircleAll(p, r, mask, minDepth, maxDepth).FirstOrDefault(); }
		public static Collider2D[] OverlapCircleAll(Vector2 p, float r, int mask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity) { return Overlap(Shape2D.Circle(p, r), mask, minDepth, maxDepth); }
		public static Collider2D[] OverlapAreaAll(Vector2 a, Vector2 b, int mask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity) { return Overlap(Area(a, b), mask, minDepth, maxDepth); }
		public static int OverlapAreaNonAlloc(Vector2 a, Vector2 b, Collider2D[] results, int mask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity) { return Fill(OverlapAreaAll(a, b, mask, minDepth, maxDepth), results); }

		// Every collider along the ray within distance, nearest first; one that holds the origin is hit at distance 0.
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 dir, float distance = Mathf.Infinity, int mask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity) {
			Vector2 d = dir.normalized; var hits = new List<RaycastHit2D>();
			foreach (var c in Candidates(mask, minDepth, maxDepth)) {
				var s = c.Shape(); float t; Vector2 n;
				if (!queriesStartInColliders && s.Contains(origin)) continue;
				if (s.Ray(origin, d, distance, out t, out n))
					hits.Add(new RaycastHit2D { collider = c, point = origin + d * t, centroid = origin + d * t, normal = n, distance = t, fraction = float.IsInfinity(distance) ? t : t / distance });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 dir, float distance = Mathf.Infinity, int mask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity) { return RaycastAll(origin, dir, distance, mask, minDepth, maxDepth).FirstOrDefault(); }
		public static int RaycastNonAlloc(Vector2 origin, Vector2 dir, RaycastHit2D[] results, float distance = Mathf.Infinity, int mask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity) { return Fill(RaycastAll(origin, dir, distance, mask, minDepth, maxDepth), results); }

		// A 3D ray against the 2D colliders: each collider is met on the plane of its own z, nearest first.
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = Mathf.Infinity, int mask = DefaultRaycastLayers) {
			var hits = new List<RaycastHit2D>();
			if (Math.Abs(ray.direction.z) < 1E-06f) return hits.ToArray();
			foreach (var c in Candidates(mask, Mathf.NegativeInfinity, Mathf.Infinity)) {
				float t = (c.transform.position.z - ray.origin.z) / ray.direction.z;
				Vector3 p = ray.GetPoint(t);
				if (t >= 0f && t <= distance && c.Shape().Contains(p))
					hits.Add(new RaycastHit2D { collider = c, point = p, centroid = p, normal = -(Vector2)ray.direction, distance = t, fraction = float.IsInfinity(distance) ? t : t / distance });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static int GetRayIntersectionNonAlloc(Ray ray, RaycastHit2D[] results, float distance = Mathf.Infinity, int mask = DefaultRaycastLayers) { return Fill(GetRayIntersectionAll(ray, distance, mask), results); }

		// One frame of physics: bodies move by their velocities, then trigger pairs (a trigger and a
		// collider, one of them with a body) get OnTriggerEnter2D/Stay2D/Exit2D on both objects.
		internal static void Step(float dt) {
			// Bodies here move through one another: no contact is solved, so a solid collider
			// never stops or pushes a body, unlike the engine, which keeps overlapping solid
			// bodies apart.
			foreach (var rb in UnityEngine.Object.FindObjectsOfType<Rigidbody2D>()) if (rb != null && rb.gameObject.activeInHierarchy) rb.Integrate(dt);
			var all = UnityEngine.Object.FindObjectsOfType<Collider2D>().Where(Live).ToArray();
			var shapes = all.ToDictionary(c => c, c => c.Shape());
			var now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++) {
					Collider2D a = all[i], b = all[j];
					// Pairs of two solid colliders are dropped, so OnCollisionEnter2D,
					// OnCollisionStay2D and OnCollisionExit2D are never sent, while the engine
					// sends them for touching solid colliders.
					if (!(a.isTrigger || b.isTrigger)) continue;
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || ra == rb) continue;
					// Layers are not compared here, so every pair that reaches this line is
					// tested, while the engine skips pairs whose layers its layer collision matrix
					// keeps apart.
					if (shapes[a].Overlaps(shapes[b])) now.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
				}
			var old = touching; touching = now;
			foreach (var p in now) Send(p, old.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
			foreach (var p in old) if (!now.Contains(p)) Send(p, "OnTriggerExit2D");
		}
		static void Send(KeyValuePair<Collider2D, Collider2D> p, string msg) {
			if (p.Key != null) p.Key.gameObject.SendMessage(msg, p.Value, SendMessageOptions.DontRequireReceiver);
			if (p.Value != null) p.Value.gameObject.SendMessage(msg, p.Key, SendMessageOptions.DontRequireReceiver);
		}
	}
}
