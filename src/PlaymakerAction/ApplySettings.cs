/*
 * Finishes at once on entry and calls Settings.Apply; the action has no parameters.
 */
using HutongGames.PlayMaker;

namespace SOLRETOR.PlaymakerAction {
	[ActionCategory("SOLRETOR")]
	[Tooltip("Loads settings from player prefs")]
	public class ApplySettings : FsmStateAction {
		public override void OnEnter() {
			Finish();
            Settings.Apply();
        }
	}
}
