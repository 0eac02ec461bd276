/*
 * Runs a savegame step chosen from an enum. Saving finishes at once, while loading waits one
 * update before linking the global variables and finishing.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class SavegameActions : HutongGames.PlayMaker.FsmStateAction
	{
		public enum Action
		{
			None,
			LoadAndLinkGlobalVars,
			SaveGlobalVars
		}

		[ObjectType(typeof(Action))]
		public HutongGames.PlayMaker.FsmEnum action;
		public HutongGames.PlayMaker.FsmEvent done;

		public override void OnEnter()
		{
			try {
				switch ((Action)action.Value) {
					case Action.SaveGlobalVars:
						SavegameManager.SaveGlobalVars();
						Finish();
						Fsm.Event(done);
						break;
					// The load does not call Finish, so OnUpdate runs on the next frame to link
					// the variables and send done. The None action also reaches OnUpdate that way.
					case Action.LoadAndLinkGlobalVars:
						SavegameManager.LoadGlobalVars();
						break;
				}
			} catch(Exception e) {
				// Failures are logged rather than rethrown, and the state keeps running.
				Debug.LogError("SavegameAction " + action.Value + " failed, but treating it as non-fatal. " + e);
			}
		}

		public override void OnUpdate()
		{
			SavegameManager.LinkGlobalVars();
			Finish();
			Fsm.Event(done);
		}
	}
}
