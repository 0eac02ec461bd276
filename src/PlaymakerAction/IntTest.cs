/*
 * Compares two FSM integers and writes all five relations into separate bools, once on entry or
 * each frame when everyFrame is set.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("IntCompare alternative")]
    public class IntTest : FsmStateAction
    {
        public FsmInt int1;        
        public FsmInt int2;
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

        public override void OnEnter()
        {
            Test();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            Test();
        }

        void Test()
        {
            // Equality is an exact integer compare, int1 == int2.
            // Both or-equal outputs reuse it.
            var isEqual = int1.Value == int2.Value;
            // Example: with int1 = 3 and int2 = 3, greater and less are false while
            // greater-or-equal, less-or-equal and equal are true; with 2 and 3 only less and
            // less-or-equal are true.
            storeGreaterThan.Value = int1.Value > int2.Value;
            storeGreaterThanOrEqual.Value = int1.Value > int2.Value || isEqual;
            storeLessThan.Value = int1.Value < int2.Value;
            storeLessThanOrEqual.Value = int1.Value < int2.Value || isEqual;
            storeEqual.Value = isEqual;
        }
    }
}
