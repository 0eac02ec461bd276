/*
 * Rotates a GameObject about Z by zAngle, in degrees per call or, with perSecond, per second
 * scaled by Time.deltaTime. OnEnter caches the target's transform and any Rigidbody2D, rotates
 * once, and finishes unless everyFrame is set; OnUpdate then keeps rotating. When a Rigidbody2D
 * exists, its rotation is read and written instead of the transform's.
 */
using UnityEngine;

using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{

	[ActionCategory("SOLRETOR")]
	[Tooltip("Simplified Rotate around Z axis. It also uses rigidbody.rotation when available (it's much better for Physics2D)")]
	public class Rotate2D : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The game object to rotate.")]
		public FsmOwnerDefault gameObject;

		[Tooltip("Rotation around z axis.")]
		public FsmFloat zAngle;

		[Tooltip("Rotate over one second")]
		public bool perSecond;

		[Tooltip("Repeat every frame.")]
		public bool everyFrame;

		private Transform cachedTransform;

		private Rigidbody2D cachedRigidbody2D;

		public override void Reset()
		{
			gameObject = null;
			zAngle = new FsmFloat { UseVariable = true };
			perSecond = false;
			everyFrame = true;
		}

		public override void OnEnter()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go != null)
			{
				cachedTransform = go.transform;
				cachedRigidbody2D = go.GetComponent<Rigidbody2D>();
			}
			else
			{
				cachedTransform = null;
				cachedRigidbody2D = null;
			}

			DoRotate();

			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			DoRotate();
		}

		void DoRotate()
		{
			// A missing target leaves both caches null, so every call does nothing.
			if (cachedTransform == null) return;

			var currentAngle = cachedRigidbody2D != null ? cachedRigidbody2D.rotation : cachedTransform.rotation.eulerAngles.z;
			// With perSecond and zAngle 90 at a delta time of 0.02, each frame adds 1.8 degrees.
			var da = zAngle.Value * (perSecond ? Time.deltaTime : 1f);

			if (cachedRigidbody2D != null)
			{
				cachedRigidbody2D.rotation = currentAngle + da;
			}
			else
			{
				cachedTransform.Rotate(0, 0, da);
			}
		}
	}
}
