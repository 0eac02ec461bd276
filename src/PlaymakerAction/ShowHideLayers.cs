/*
 * Declares a SOLRETOR PlayMaker action that has only an empty constructor and no behaviour.
 */
using HutongGames.PlayMaker;

namespace SOLRETOR.PlaymakerAction {
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class ShowHideLayers : FsmStateAction {
		public ShowHideLayers()
		{
		}
	}
}
