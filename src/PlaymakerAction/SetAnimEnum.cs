/*
 * Writes an enum value into an Animator integer parameter on the target object, once or every
 * frame.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory ("SOLRETOR")]
	[Tooltip ("Calls Animator.SetInteger(id, value)")]
	public class SetAnimEnum : FsmStateAction
	{
		public FsmOwnerDefault gameObject;
		public FsmString id;
		public FsmEnum value;
		public bool everyFrame;

		
		public override void OnEnter ()
		{
			DoIt();

			if (!everyFrame)
				Finish();
		}

		/// <summary>
		/// This runs only while the action is unfinished, which happens only when everyFrame is
		/// set.
		/// </summary>
		public override void OnUpdate()
		{
			DoIt();
		}

		void DoIt ()
		{
			var go = Fsm.GetOwnerDefaultTarget (gameObject);
			if (go != null)
			{
				var animator = go.GetComponent<Animator> ();
				if (animator != null)
				{
					// Convert.ToInt32 turns the boxed enum into its underlying number, so a member
					// declared as 2 sets the parameter to 2.
					animator.SetInteger (id.Value, Convert.ToInt32 (value.Value));
				}
			}
		}
	}
}
