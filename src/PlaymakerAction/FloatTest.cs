/*
 * Compares two floats and writes every relation into bool variables, once on entry or on each
 * frame with everyFrame set. Equality uses a tolerance, so a strict result can be true together
 * with it.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("FloatCompare alternative")]
	public class FloatTest : FsmStateAction
	{
		//--------------------------------------------------------------
		public FsmFloat float1;
		public FsmFloat float2;

		[UIHint(UIHint.Variable)]
		public FsmBool storeGreaterThan;

		[UIHint(UIHint.Variable)]
		public FsmBool storeGreaterThanOrEqual;

		[UIHint(UIHint.Variable)]
		public FsmBool storeLessThan;

		[UIHint(UIHint.Variable)]
		public FsmBool storeLessThanOrEqual;

		[UIHint(UIHint.Variable)]
		public FsmBool storeEqual;

		public bool everyFrame;
		//--------------------------------------------------------------
		public override void OnEnter()
		{
			Test();

			if (!everyFrame)
				Finish();
		}
		//--------------------------------------------------------------
		public override void OnUpdate()
		{
			Test();
		}
		//--------------------------------------------------------------
		void Test()
		{
			// Mathf.Approximately allows a small tolerance. For example, float1 = 1.0000001 and
			// float2 = 1.0 make storeEqual and storeGreaterThan both true.
			bool equal = Mathf.Approximately(float1.Value, float2.Value);

			storeGreaterThan.Value		   = float1.Value >  float2.Value;
			// The inclusive results add the approximate match, so values within tolerance count as
			// both greater-or-equal and less-or-equal.
			storeGreaterThanOrEqual.Value  = float1.Value >  float2.Value || equal;
			storeLessThan.Value 		   = float1.Value <  float2.Value;
			storeLessThanOrEqual.Value 	   = float1.Value <  float2.Value || equal;
			storeEqual.Value 			   = equal;
		}
		//--------------------------------------------------------------
	}
}
