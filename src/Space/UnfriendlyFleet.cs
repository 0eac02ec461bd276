/*
 * Describes a hostile fleet: its messages and fighters, plus read-only values derived from sibling
 * components and fighter modules. Contact range comes from a CircleCollider2D radius and movement
 * from a MovingPOI. The health totals are sums of fighter module health.
 */
using UnityEngine;
using SOLRETOR.PlaymakerAction;

namespace SOLRETOR.Space {
	public class UnfriendlyFleet : MonoBehaviourExtended {
		public string displayName = "Unfriendly fleet";
		public Sprite picture;
		public string contactMessage;
		public string destroyedMessage;
		public string escapedMessage;
		public string playerEscapedMessage;
		public Fighter[] fighterPrefabs;
		public Fighter[] fighterInstances;

		public float contactRange {
			get {
				var collider = GetCachedComponent<CircleCollider2D>(true);
				// Uses the collider's own radius, not scaled by the transform; 0 when there is no
				// collider.
				return collider != null ? collider.radius : 0;
			}
		}

		public bool isMoving {
			get {
				return GetCachedComponent<MovingPOI>(true) != null;
			}
		}

		public float moveSpeed {
			get {
				var mpoi = GetCachedComponent<MovingPOI>(true);
				return mpoi != null ? mpoi.speed : 0;
			}
		}

		/// <summary>
		/// Null or destroyed fighters add nothing, so a wiped-out fleet reports 0.
		/// </summary>
		public float CombinedHealth {
			get {
				if (fighterInstances == null) {
					return 0f;
				}

				var sum = 0f;
				for (int i = 0; i < fighterInstances.Length; i++) {
					var f = fighterInstances[i];
					if (f != null) {
						sum += f.Module.Health;
					}
				}
				return sum;
			}
		}

		/// <summary>
		/// Uses the prefabs' health as the full value, for comparison with CombinedHealth.
		/// </summary>
		public float CombinedMaxHealth {
			get {
				if (fighterPrefabs == null) {
					return 0f;
				}

				var sum = 0f;
				for (int i = 0; i < fighterPrefabs.Length; i++) {
					var f = fighterPrefabs[i];
					if (f != null) {
						sum += f.Module.Health;
					}
				}
				return sum;
			}
		}
	}
}
