/*
 * Shows a named help page by writing it into the "help page" variable of the FSM on the object
 * tagged "Player panel", sending that FSM "show help page", and recording the page as shown in ES2
 * storage. With onlyIfNeverShown set, a global autohelp-disabled flag or an existing record skips
 * straight to done. With waitUntilClosed set, OnUpdate sends done once the panel FSM reaches
 * "State 1" or "Open warp map", or the panel FSM is gone.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class ShowHelp : FsmStateAction {
		public FsmString page;
		[Tooltip("Show this page only if it has never been shown before")]
		public bool onlyIfNeverShown;
		public bool waitUntilClosed;
		public FsmEvent done;
		
		private PlayMakerFSM ppFsm;
		
		public override void OnEnter()
		{
			if (onlyIfNeverShown) {
				if (FsmVariables.GlobalVariables.GetFsmBool("g autohelp disabled").Value
					|| ReadPageShownBefore(page.Value)) {
					
					Fsm.Event(done);
					Finish();
					return;
				}
			}
			
			var go = GameObject.FindGameObjectWithTag("Player panel");
			// Without a panel nothing can be shown, so done fires at once and the state does not
			// hang.
			if (go == null) {
				Fsm.Event(done);
				Finish();
				return;
			}
			ppFsm = go.GetComponent<PlayMakerFSM>();
			ppFsm.FsmVariables.GetFsmString("help page").Value = page.Value;
			ppFsm.SendEvent("show help page");
			// The page is recorded when opened, not when closed, so a page closed early still
			// counts as shown.
			WritePageShownBefore(page.Value);
			
			if (!waitUntilClosed) {
				Fsm.Event(done);
				Finish();
			}
		}
		
		public override void OnUpdate()
		{
			if (ppFsm == null 
				|| ppFsm.ActiveStateName == "State 1" 
				|| ppFsm.ActiveStateName == "Open warp map") {
				Fsm.Event(done);
				Finish();
			}
		}

		/// <summary>
		/// Each page gets its own tag under "help.txt"; a missing key reads as never shown.
		/// </summary>
		private static bool ReadPageShownBefore(string page)
		{
			var path = "help.txt?tag=" + page;
			
			if (!ES2.Exists(path)) {
				return false;
			} else {
				return ES2.Load<bool>(path);
			}
		}
		
		private static void WritePageShownBefore(string page)
		{
			var path = "help.txt?tag=" + page;
			
			ES2.Save(true, path);
		}
	}
}
