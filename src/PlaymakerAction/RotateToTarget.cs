/*
 * Turns the owner toward a target in 2D each frame, easing its Z angle toward the wanted angle. It
 * reports through an event and a bool whether it is within angleTolerance. The action never
 * finishes by itself.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{

	[ActionCategory("SOLRETOR")]
	[Tooltip("Just like GetAngleToTarget, but for 2D")]
	public class RotateToTarget : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;
		public FsmGameObject targetObject;
		public FsmFloat rotateSpeed;
		public FsmFloat addAngleOffset;
		[UIHint(UIHint.Variable)]
		public FsmBool storeTargetLock;
		public FsmEvent noTargetEvent;
		public FsmEvent targetLockEvent;
		public FsmFloat angleTolerance = new FsmFloat { Value = 0.5f };

		public override void OnEnter()
		{
			DoIt();
		}

		public override void OnUpdate()
		{
			DoIt();
		}

		void DoIt()
		{
			var targetGo = targetObject.Value;
			// Without a target the lock flag is cleared and noTargetEvent is sent on every update
			// while it stays missing.
			if (targetGo == null) {
				storeTargetLock.Value = false;
				Fsm.Event(noTargetEvent);
				return;
			}

			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null) {
				return;
			}

			// The vector runs from the target to the object, so with the object at (0,0) and the
			// target at (1,0) the wanted angle is 180 before the offset is added.
			var dirToTarget = (Vector2)(go.transform.position - targetGo.transform.position);
			var wantedAngle = (Mathf.Atan2(dirToTarget.y, dirToTarget.x) * Mathf.Rad2Deg) + addAngleOffset.Value;
			var currentAngle = go.transform.eulerAngles.z;
			// The difference is measured before this frame's rotation, so the lock reflects the
			// angle at the start of the frame.
			var diff = Mathf.DeltaAngle(currentAngle, wantedAngle);
			// rotateSpeed is a lerp fraction per call, which LerpAngle clamps to 0..1, not degrees
			// per second; 0.1 closes a tenth of the gap each frame.
			var interpolated = Mathf.LerpAngle(currentAngle, wantedAngle, rotateSpeed.Value);
			go.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, interpolated);

			// The tolerance is in degrees, 0.5 by default; targetLockEvent is sent on every frame
			// while it holds.
			if (Mathf.Abs(diff) <= angleTolerance.Value) {
				Fsm.Event(targetLockEvent);
				storeTargetLock.Value = true;
			} else {
				storeTargetLock.Value = false;
			}
		}
	}
}
