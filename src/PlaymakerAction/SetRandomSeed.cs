/*
 * Seeds Unity's global random generator from the sum of two integers, once or every frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory ("SOLRETOR")]
	[Tooltip ("Sets Random seed which is used by many FSM Actions")]
	public class SetRandomSeed : FsmStateAction
	{
		public FsmInt seed;
		public FsmInt seed2;
		public bool everyFrame;

		public override void OnEnter ()
		{
			DoIt();

			if (!everyFrame)
				Finish();
		}

		public override void OnUpdate()
		{
			DoIt();
		}

		void DoIt ()
		{
			// Only the sum matters: seeds 10 and 5 give 15, the same as 7 and 8. Reseeding every
			// frame with fixed seeds repeats the same sequence each frame.
			UnityEngine.Random.InitState (seed.Value + seed2.Value);
		}
	}
}
