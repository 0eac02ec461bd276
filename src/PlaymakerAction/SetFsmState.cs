/*
 * Switches the owning FSM straight to a named state through Fsm.SetState; an empty name only
 * finishes the action.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{

	[ActionCategory ("SOLRETOR")]
	[Tooltip ("Use carefully")]
	public class SetFsmState : FsmStateAction
	{
		[RequiredField]
		public FsmString stateName;

		public override void OnEnter ()
		{
			if (!string.IsNullOrEmpty (stateName.Value))
				Fsm.SetState (stateName.Value);

			Finish ();
		}
	}
}
