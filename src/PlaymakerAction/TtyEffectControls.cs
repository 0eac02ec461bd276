/*
 * Copies the FSM bool into the static effectVisible flag on entry and finishes at once; readers of
 * the flag see the last value set, which starts as true.
 */
using HutongGames.PlayMaker;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class TtyEffectControls : FsmStateAction
	{
		public static bool effectVisible = true;

		public FsmBool effectVisibility;

		public override void OnEnter()
		{
			effectVisible = effectVisibility.Value;
			Finish();
		}
	}
}
