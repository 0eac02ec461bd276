// Stand-in for the engine's Rigidbody2D and collision data (Collision2D, ContactPoint2D, RaycastHit2D).
using System;

namespace UnityEngine {
	public enum RigidbodyType2D { Dynamic, Kinematic, Static }
	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float angularVelocity, mass = 1f, drag, angularDrag = 0.05f, gravityScale = 1f;
		public bool simulated = true, freezeRotation;
		public RigidbodyType2D bodyType;
		internal Vector2 force; bool sleeping;
		public Vector2 position {
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}
		public float rotation {
			get { return transform.eulerAngles.z; }
			set { Vector3 e = transform.eulerAngles; transform.rotation = Quaternion.Euler(e.x, e.y, value); }
		}
		public void AddForce(Vector2 f) { AddForce(f, ForceMode2D.Force); }
		/// <summary>
		/// Here an impulse changes the velocity of any body type, while the engine ignores forces
		/// on kinematic and static bodies; a kinematic body then keeps moving at that velocity.
		/// </summary>
		public void AddForce(Vector2 f, ForceMode2D mode) { if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f; sleeping = false; }
		public void AddRelativeForce(Vector2 f) { AddRelativeForce(f, ForceMode2D.Force); }
		public void AddRelativeForce(Vector2 f, ForceMode2D mode) { AddForce(Quaternion.Euler(0, 0, rotation) * f, mode); }
		public void Sleep() { sleeping = true; }
		public void WakeUp() { sleeping = false; }

		// One integration step: forces and gravity change a dynamic body's velocity; velocities move the transform.
		internal void Integrate(float dt) {
			// A body sleeps here only after Sleep is called; unlike the engine, resting bodies are
			// never put to sleep.
			if (!simulated || bodyType == RigidbodyType2D.Static || sleeping) { force = Vector2.zero; return; }
			if (bodyType == RigidbodyType2D.Dynamic) {
				velocity += (force / mass + Physics2D.gravity * gravityScale) * dt;
				velocity *= 1f / (1f + drag * dt);
				if (!freezeRotation) angularVelocity /= 1f + angularDrag * dt;
			}
			force = Vector2.zero;
			if (velocity != Vector2.zero) position += velocity * dt;
			if (angularVelocity != 0f && !freezeRotation) rotation += angularVelocity * dt;
		}
	}

	public struct ContactPoint2D {
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public Collider2D collider { get; set; }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public class Collision2D {
		public Collider2D collider { get; set; }
		public ContactPoint2D[] contacts { get; set; }
		public bool enabled { get; set; }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Collision2D() { contacts = new ContactPoint2D[0]; enabled = true; }
	}

	public struct RaycastHit2D {
		public Vector2 centroid { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Collider2D collider { get; set; }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
	}
}
