/*
 * Sends an event to a target FSM on state entry, on exit or both, redirecting it to the parent
 * object when the target has no PlayMakerFSM but its parent does.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory ("SOLRETOR")]
	[Tooltip ("Alternative to SendEvent. Has onEnter and onExit params. If target GO doesn't have FSM, then its parent will get the event")]
	public class SendEvent2 : FsmStateAction
	{
		[RequiredField]
		[Tooltip ("Where to send the event. If it doesn't have FSM attached, then parent FSM will get the event")]
		public FsmEventTarget eventTarget;

		[RequiredField]
		[Tooltip ("The event to send. NOTE: Events must be marked Global to send between FSMs.")]
		public FsmEvent sendEvent;

		public bool onExit;
		public bool onEnter = true;


		public override void OnEnter ()
		{
			// Finish is called only when sending on entry; with onEnter off the state stays
			// active, so OnExit can send later.
			if (onEnter)
			{
				Send ();
				Finish ();
			}
		}

		public override void OnExit ()
		{
			if (onExit)
				Send ();
		}

		void Send ()
		{
			var go = Fsm.GetOwnerDefaultTarget (eventTarget.gameObject);
			if (go != null)
			{
				// The redirect writes the parent into the eventTarget field itself before sending,
				// so the event goes to the parent's FSM.
				if (go.GetComponent<PlayMakerFSM> () == null && go.transform.parent != null && go.transform.parent.GetComponent<PlayMakerFSM> () != null)
					eventTarget.gameObject.GameObject = go.transform.parent.gameObject;
			}

			Fsm.Event (eventTarget, sendEvent);
		}
	}
}
