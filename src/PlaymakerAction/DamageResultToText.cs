/*
 * Turns an integer damage result and an amount into a short label such as "-12" or "miss", and
 * writes it to storeText in a single step.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Converts damage result to short text form")]
    public class DamageResultToText : FsmStateAction
    {
        public FsmInt decidedResult;
        public FsmInt decidedDamage;

        [UIHint(UIHint.Variable)]
        public FsmString storeText;

        public override void OnEnter()
        {
            // Finish only marks the action as done; the rest of OnEnter still runs in this call.
            Finish();

            // An integer that is not a DecidedResult value leaves storeText unchanged.
            if (System.Enum.IsDefined(typeof(DecidedResult), decidedResult.Value))
            {
                var r = (DecidedResult)decidedResult.Value;
                storeText.Value = ToText(r, decidedDamage.Value);
            }
        }

        private static string ToText(DecidedResult result, int damage)
        {
            switch(result)
            {
                case DecidedResult.Hit: return "-" + damage;
                case DecidedResult.Miss: return "miss";
                case DecidedResult.HullHit: return "hull hit";
                case DecidedResult.CritHitDoubleDamage: return "critical! -" + damage;
                // Any other defined result yields an empty string.
                default: return string.Empty;
            }
        }
    }
}
