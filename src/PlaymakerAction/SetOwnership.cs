/*
 * Assigns an owner value to the Ownership component on the target object and finishes at once.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory ("SOLRETOR")]
	[Tooltip ("...")]
	public class SetOwnership : FsmStateAction
	{
		[CheckForComponent (typeof(Ownership))]
		public FsmOwnerDefault gameObject;
		
		[ObjectType (typeof(Ownership.Owner))]
		public FsmEnum owner;

		public override void OnEnter ()
		{
			var go = Fsm.GetOwnerDefaultTarget (gameObject);
			// A missing target or component skips the change, but the action still finishes.
			var ownership = (go == null) ? null : go.GetComponent<Ownership> ();
			if (ownership != null)
			{
				// The FsmEnum is cast to Ownership.Owner, matching the ObjectType declared on the
				// field.
				ownership.SetOwner ((Ownership.Owner)owner.Value);
			}
			
			Finish ();
		}
		
	}
}
