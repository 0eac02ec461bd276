/*
 * Sends a named event to the PlayMakerFSM on each GameObject in an array, on entry, on exit or
 * both.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory ("SOLRETOR")]
	[Tooltip ("Alternative to SendEvent that sends it to multiple GOs. Has onEnter and onExit params.")]
	public class SendEventMultiple : FsmStateAction
	{
		[RequiredField]
		[ArrayEditor (VariableType.GameObject)]
		public FsmArray targetGOs;

		public FsmString sendEventName;

		public bool onExit;
		public bool onEnter = true;

		public override void OnEnter ()
		{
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
			// Null entries and objects without a PlayMakerFSM are skipped, and the cast expects
			// every non-null entry to be a GameObject. Only the PlayMakerFSM returned by
			// GetComponent receives the event.
			foreach (object o in targetGOs.Values)
			{
				if (o != null)
				{
					PlayMakerFSM fsm = ((GameObject)o).GetComponent<PlayMakerFSM> ();
					if (fsm != null)
						fsm.SendEvent (sendEventName.Value);
				}
			}
		}
	}
}
