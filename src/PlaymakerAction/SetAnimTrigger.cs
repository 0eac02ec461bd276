/*
 * Fires an Animator trigger by name on the target object once on state entry, doing nothing when
 * the object or its Animator is missing.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory ("SOLRETOR")]
	[Tooltip ("Calls Animator.SetTrigger(id)")]
	public class SetAnimTrigger : FsmStateAction
	{
		public FsmOwnerDefault gameObject;
		public FsmString id;
		
		public override void OnEnter ()
		{
			DoIt();
			Finish();
		}

		void DoIt ()
		{
			var go = Fsm.GetOwnerDefaultTarget (gameObject);
			if (go != null)
			{
				var animator = go.GetComponent<Animator> ();
				if (animator != null)
				{
					animator.SetTrigger (id.Value);
				}
			}
		}
	}
}
