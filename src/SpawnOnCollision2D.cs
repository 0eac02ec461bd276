/*
 * Instantiates a prefab whenever this object's 2D collider is hit while the component is enabled.
 * The copy is parented to the container object, or to one found by containerName. It is then
 * placed, rotated, offset and optionally given random velocity according to the enum settings.
 */
using UnityEngine;

namespace SOLRETOR {
	public class SpawnOnCollision2D : MonoBehaviour {
		public GameObject prefabToSpawn;
		public string containerName;
		public GameObject container;

		public enum Location {
			FromPrefab, ThisTransform, CollisionPoint
		}
		public Location location = Location.CollisionPoint;

		public enum Rotation {
			FromPrefab, ThisTransform, RandomRotation, CollisionNormal
		}
		public Rotation rotation = Rotation.ThisTransform;

		public enum Velocity {
			Zero, RandomVelocity
		}
		public Velocity velocity = Velocity.Zero;
		public float velocityScale = 1;

		public enum AngularVelocity {
			Zero, RandomAngularVelocity
		}
		public AngularVelocity angularVelocity = AngularVelocity.Zero;
		public float angularVelocityScale = 1;

		public Vector3 locationWorldOffset;
		public Vector3 locationLocalOffset;
		public float rotationCorrection;

		void OnCollisionEnter2D(Collision2D collision) {
			// Unity sends collision callbacks to disabled components too, hence this check.
			if (enabled) {
				Spawn(prefabToSpawn, collision);
			}
		}

		void Spawn(GameObject prefab, Collision2D collision) {
			var go = Instantiate(prefab);

			if (container != null) {
				// Setting parent keeps the world position, so the placement below is in world
				// space whatever the container.
				go.transform.parent = container.transform;
			} else if (!string.IsNullOrEmpty(containerName)) {
				var cont = GameObject.Find(containerName);
				if (cont != null) {
					go.transform.parent = cont.transform;
				}
			}

			// set position
			switch (location) {
				// FromPrefab has no case and keeps the position Instantiate took from the prefab.
				case Location.ThisTransform:
					go.transform.position = transform.position;
					break;
				case Location.CollisionPoint:
					// Uses only the first contact of the collision.
					go.transform.position = collision.contacts[0].point;
					break;
			}

			// sets rotation
			switch (rotation) {
				case Rotation.ThisTransform:
					go.transform.rotation = transform.rotation;
					// rotationCorrection, in degrees around z, is applied only in this case.
					go.transform.Rotate(new Vector3(0, 0, rotationCorrection));
					break;
				case Rotation.RandomRotation:
					// Random.value in 0..1 gives an angle from 0 to 360 degrees.
					go.transform.rotation = Quaternion.Euler(0, 0, Random.value * 360f);
					break;
				case Rotation.CollisionNormal:
					// Signed angle of the normal from the x-axis, in degrees.
					var normal = collision.contacts[0].normal;
					var angle = Mathf.Atan2(normal.y, normal.x) * Mathf.Rad2Deg;
					// For example, normal (0, 1) gives 90 degrees and (-1, 0) gives 180.
					go.transform.rotation = Quaternion.Euler(0, 0, angle);
					break;
			}

			// add world offset
			go.transform.position += locationWorldOffset;
			// The local offset is in the parent's space and is added after the world offset.
			go.transform.localPosition += locationLocalOffset;

			// velocity & angular velocity
			if (velocity != Velocity.Zero || angularVelocity != AngularVelocity.Zero) {
				var rb = go.GetComponent<Rigidbody2D>();
				// A spawned object without a Rigidbody2D gets no velocity.
				if (rb != null) {
					if (velocity == Velocity.RandomVelocity) {
						// Both components come from 0..1, so x and y are never negative and the
						// length is at most velocityScale times the square root of two.
						rb.velocity = velocityScale * new Vector2(Random.value, Random.value);
					}
					if (angularVelocity == AngularVelocity.RandomAngularVelocity) {
						// Spins one way only: 0 to angularVelocityScale degrees per second.
						rb.angularVelocity = angularVelocityScale * Random.value;
					}
				}
			}
		}
	}
}
