/*
 * Sets an integer Animator parameter on the target object, once on entry or repeatedly while
 * everyFrame is set.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory ("SOLRETOR")]
	[Tooltip ("Calls Animator.SetInteger(id, value)")]
	public class SetAnimInt : FsmStateAction
	{
		public FsmOwnerDefault gameObject;
		public FsmString id;
		public FsmInt value;
		public bool everyFrame;
		
		public override void OnEnter ()
		{
			DoIt();

			if (!everyFrame)
				Finish();
		}

		public override void OnUpdate()
		{
			if (everyFrame)
				DoIt();
		}

		void DoIt ()
		{
			// The target and Animator are looked up on each call, so a missing object or Animator
			// only skips that call.
			var go = Fsm.GetOwnerDefaultTarget (gameObject);
			if (go != null)
			{
				var animator = go.GetComponent<Animator> ();
				if (animator != null)
				{
					animator.SetInteger (id.Value, value.Value);
				}
			}
		}
	}
}
