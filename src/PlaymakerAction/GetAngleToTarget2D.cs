/*
 * Measures the 2D angle between the owner and a target in degrees, adds an offset and stores it,
 * once or every frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("Just like GetAngleToTarget, but for 2D")]
	public class GetAngleToTarget2D : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;

		public FsmGameObject targetObject;

		public FsmFloat addAngleOffset;

		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmFloat storeAngle;

		public bool everyFrame;

		//--------------------------------------------------------------
		public override void Reset()
		{
			// addAngleOffset is not reset here and keeps its current value.
			gameObject	= null;
			targetObject	= null;
			storeAngle 	= null;
			everyFrame 	= false;
		}
		//--------------------------------------------------------------
		public override void OnEnter()
		{
			DoGetAngleToTarget();

			if (!everyFrame)
				Finish();
		}
		//--------------------------------------------------------------
		public override void OnUpdate()
		{
			DoGetAngleToTarget();
		}
		//--------------------------------------------------------------
		void DoGetAngleToTarget()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			// With no owner or no target, the stored angle keeps its previous value.
			if (go == null)
				return;

			GameObject target = targetObject.Value;
			if (target == null)
				return;

			// Owner minus target, converted to Vector2 with z dropped, points from the target
			// toward the owner.
			Vector2 deltaPos = go.transform.position - target.transform.position;
			// Atan2 yields -180 to 180 degrees before the offset. For example, an owner at (0,1)
			// and a target at the origin give 90.
			float ang 	 = Mathf.Atan2(deltaPos.y, deltaPos.x) * Mathf.Rad2Deg + addAngleOffset.Value;

			storeAngle.Value = ang;
		}
		//--------------------------------------------------------------
	}
}
