/*
 * Advances a float timer at a rate scaled by the fraction of occupied crew spots, either once or
 * every frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("Updates realtime timeVariable based on speed*(crewSlotsOccupied/crewSlotCount)")]
	public class UpdateCrewDependentTime : FsmStateAction
	{
		public FsmInt crewSpotCount;
		public FsmInt crewSpotOccupied;
		public FsmFloat speed;
		[UIHint(UIHint.Variable)]
		public FsmFloat timeVariable;
		public bool everyFrame;

		public override void Reset()
		{
		}

		public override void OnEnter()
		{
			UpdateVariable();
			if ( !everyFrame )
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			if ( everyFrame )
			{
				UpdateVariable();
			}
		}

		void UpdateVariable()
		{
			// The ratio is clamped to 0..1 and zero spots counts as fully crewed. With 2 of 4
			// spots, speed 3 and a deltaTime of 0.02, the step is 3 × 0.5 × 0.02 = 0.03.
			float crewPerc = crewSpotCount.Value == 0 ? 1f : Mathf.Clamp01((float)crewSpotOccupied.Value / (float)crewSpotCount.Value);
			timeVariable.Value += speed.Value * crewPerc * Time.deltaTime;
		}
	}
}
