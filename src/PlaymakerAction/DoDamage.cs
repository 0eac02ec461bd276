/*
 * Applies a shot outcome rolled earlier. It reads an outcome code and a damage value from FSM
 * integers, as written by DecideOutcome, and passes them with the owner's ModuleData to
 * ShootAtDamageDealer.DoDamageFromModule. It also formats an outcome as a short text label.
 */
namespace SOLRETOR.PlaymakerAction
{
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("SOLRETOR")]
    [Tooltip("Assuming it's a weapon, apply damage to target enemy fighter")]
    public class DoDamage : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(ModuleData))]
        public FsmOwnerDefault gameObject;

        public FsmGameObject target;

        public FsmInt decidedResult;
        public FsmInt decidedDamage;

        public override void OnEnter()
        {
            // The action finishes at once. When the target variable or its value is unset, no
            // damage is dealt.
            Finish();
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (target != null && target.Value != null)
            {
                ModuleData sourceModule = go.GetComponent<ModuleData>();
                // The stored int is cast straight back to DecidedResult, so its values must match
                // the ones DecideOutcome stores.
                ShootAtDamageDealer.DoDamageFromModule(sourceModule, target.Value, (DecidedResult)decidedResult.Value, decidedDamage.Value);
            }
        }
        /// <summary>
        /// Damage is shown negated and as given, with no doubling for crits. With dmg 12: Hit gives
        /// "-12", HullHit gives "HULL -12", CritHitDoubleDamage gives "CRITICAL -12" and Miss gives
        /// "MISS". None and any other value give an empty string.
        /// </summary>
        public static string DecidedResultToString(DecidedResult r, int dmg)
        {
            switch (r)
            {
                case DecidedResult.Hit:
                    return (-dmg).ToString();
                case DecidedResult.HullHit:
                    return "HULL " + (-dmg).ToString();
                case DecidedResult.CritHitDoubleDamage:
                    return "CRITICAL " + (-dmg).ToString();
                case DecidedResult.Miss:
                    return "MISS";
                default:
                    return string.Empty;
            }
        }
    }
}
