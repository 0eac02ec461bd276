// Stand-in for the PolyNav 2D navigation plug-in: the map, its obstacles and an agent that walks straight to its goal.
using System;
using UnityEngine;

// The walkable map: the area of a Collider2D on the same object (everywhere when it has none), less the
// colliders of enabled obstacles on active objects.
public class PolyNav2D : MonoBehaviour {
	public bool PointIsValid(Vector2 point) {
		Collider2D area = GetComponent<Collider2D>();
		if (area != null && !area.OverlapPoint(point)) return false;
		foreach (PolyNavObstacle o in FindObjectsOfType<PolyNavObstacle>()) {
			if (!o.enabled) continue;
			Collider2D c = o.GetComponent<Collider2D>();
			if (c != null && c.OverlapPoint(point)) return false;
		}
		return true;
	}
}

// A hole in the map while enabled; its shape is a Collider2D on the same object.
public class PolyNavObstacle : MonoBehaviour {
}

public class PolyNavAgent : MonoBehaviour {
	const float StoppingDistance = 0.01f;

	public float maxSpeed = 3.5f;
	PolyNav2D map;
	Action<bool> callback;
	bool moving;

	// The map set here, else the first one in the scene.
	public PolyNav2D polyNav {
		get { if (map == null) map = FindObjectOfType<PolyNav2D>(); return map; }
		set { map = value; }
	}

	// The last valid destination given.
	public Vector2 primeGoal { get; private set; }

	// False (and the callback told false at once) when the map says the point is invalid; otherwise the agent
	// walks there at maxSpeed and tells the callback true on arrival. A new destination replaces the callback.
	public bool SetDestination(Vector2 goal, Action<bool> callback = null) {
		if (polyNav != null && !polyNav.PointIsValid(goal)) {
			Stop();
			if (callback != null) callback(false);
			return false;
		}
		primeGoal = goal;
		this.callback = callback;
		moving = true;
		return true;
	}

	// Halts where it is and tells a pending callback false (once).
	public void Stop() {
		moving = false;
		Action<bool> cb = callback;
		callback = null;
		if (cb != null) cb(false);
	}

	void Update() {
		if (!moving) return;
		Vector3 p = transform.position;
		Vector2 pos = p;
		float d = Vector2.Distance(pos, primeGoal), step = maxSpeed * Time.deltaTime;
		Vector2 next = d <= step ? primeGoal : pos + (primeGoal - pos) * (step / d);
		transform.position = new Vector3(next.x, next.y, p.z);
		if (Vector2.Distance(next, primeGoal) > StoppingDistance) return;
		Action<bool> cb = callback;
		callback = null;
		moving = false;
		if (cb != null) cb(true);
	}
}
