/*
 * Picks a random element from a float array and stores it in a variable, either once or every
 * frame.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class RandomFloatFromList : FsmStateAction
    {
        [UIHint(UIHint.FsmFloat)]
        public FsmArray list;

        [UIHint(UIHint.Variable)]
        public FsmFloat storeValue;

        public FsmEvent listIsEmptyEvent;

        public bool everyFrame;

        public override void OnEnter()
        {
            DoIt();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoIt();
        }

        void DoIt()
        {
            var floats = list.floatValues;
            if (floats == null || floats.Length <= 0)
            {
                // On an empty or missing array the event is sent and storeValue keeps its previous
                // value.
                Fsm.Event(listIsEmptyEvent);
                return;
            }

            // The integer Range excludes its maximum, so indices run from 0 to Length - 1, each
            // equally likely.
            this.storeValue.Value = floats[UnityEngine.Random.Range(0, floats.Length)];
        }
    }
}
