// A shot that flies from the barrel to its target at a fixed speed, deals its decided damage there as a Beam does, and is destroyed.
using UnityEngine;

namespace SOLRETOR {
	public class Projectile : ShootAtDamageDealer {
		public float speed = 20f;
		public LayerMask raycastMask;
		public bool hitsNonTargets;

		// Where a miss flies to: the target's place at launch, and as far again beyond it.
		private Vector3 missPos;
		private RaycastHit2D[] hitsNoAlloc = new RaycastHit2D[16];

		bool IsHit {
			get {
				return decidedResult == PlaymakerAction.DecidedResult.Hit ||
					decidedResult == PlaymakerAction.DecidedResult.HullHit ||
					decidedResult == PlaymakerAction.DecidedResult.CritHitDoubleDamage;
			}
		}

		private void Start() {
			if (target != null)
				missPos = transform.position + (target.position - transform.position) * 2;
		}

		private void Update() {
			if (toBeDestroyed) return;
			bool targetIsDestroyed = target == null;
			bool sourceIsDestroyed = sourceModule == null;
			if (targetIsDestroyed || sourceIsDestroyed || TargetIsOutOfRange) {
				Remove();
				return;
			}

			Vector3 ownPos = transform.position;
			Vector3 aimPos = IsHit ? target.position : missPos;
			aimPos.z = ownPos.z;
			Vector2 toAim = aimPos - ownPos;
			float step = speed * Time.deltaTime;
			if (toAim.sqrMagnitude > 0)
				transform.rotation = Quaternion.FromToRotation(Vector3.right, toAim);

			if (!IsHit) {
				// A miss flies on past the target and vanishes without damage.
				transform.position = Vector3.MoveTowards(ownPos, aimPos, step);
				if (step >= toAim.magnitude) Remove();
				return;
			}

			// Hits stop at the first collider of the target (of its whole ship on a hull hit) on this frame's path,
			// e.g. a shield, or at the target itself.
			Transform targetObjectOrAncestor = target;
			if (decidedResult == PlaymakerAction.DecidedResult.HullHit) {
				var targetShip = TransformUtil.FindUpwards<Ship>(target);
				if (targetShip != null) targetObjectOrAncestor = targetShip.transform;
			}
			Collider2D hittedCollider = null;
			Vector3 impactPos = aimPos;
			float impactDist = toAim.magnitude;
			int hitsCount = Physics2D.RaycastNonAlloc(ownPos, toAim.normalized, hitsNoAlloc, Mathf.Min(step, impactDist), raycastMask.value);
			for (int i = 0; i < hitsCount; i++) {
				RaycastHit2D hit = hitsNoAlloc[i];
				if (hitsNonTargets || hit.transform.IsChildOf(targetObjectOrAncestor)) {
					float hitDist = (hit.point - (Vector2)ownPos).magnitude;
					if (hitDist < impactDist) {
						impactPos = new Vector3(hit.point.x, hit.point.y, ownPos.z);
						impactDist = hitDist;
						hittedCollider = hit.collider;
					}
				}
			}

			if (hittedCollider == null && step < impactDist) {
				transform.position = Vector3.MoveTowards(ownPos, aimPos, step);
				return;
			}

			transform.position = impactPos;
			if (hittedCollider != null) {
				Shield shield = TransformUtil.FindUpwards<Shield>(hittedCollider.transform);
				if (shield != null) shield.PlayHitAnimation();
			}
			if (projectileDoesDamage) DoDamage();
			Remove();
		}

		// The same damage as Beam's from a module source, with a rising number. Only beams get a crew source
		// (CrewAttacks), so a projectile has no crew branch.
		private void DoDamage() {
			ShootAtDamageDealer.DoDamageFromModule(sourceModule, target.gameObject, decidedResult, decidedDamage);
			RisingText.FireAndForget(target.gameObject,
				PlaymakerAction.DoDamage.DecidedResultToString(decidedResult, decidedDamage),
				Color.red,
				RisingText.Space.World);
		}

		private void Remove() {
			// Marked before Destroy, which takes effect only at the end of the frame.
			toBeDestroyed = true;
			Destroy(gameObject);
		}
	}
}
