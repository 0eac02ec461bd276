/*
 * Runs one real, non-simulated ship repair when its state is entered, between the Shop component
 * on the target object and the chosen owner's player data. It then stores whether the repair went
 * through and fires the completed or failed event before finishing.
 */
using HutongGames.PlayMaker;
using static SOLRETOR.Ownership;
using SOLRETOR.Space;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class ShopRepairDoTransaction : FsmStateAction {
        [RequiredField]
        [CheckForComponent(typeof(Shop))]
        public FsmOwnerDefault shop;
        [RequiredField]
        [ObjectType(typeof(Owner))]
        public FsmEnum buyer;
        [RequiredField]
        public FsmInt repairAmount;
        [UIHint(UIHint.Variable)]
        public FsmBool storeCompleted;
        public FsmEvent completed;
        public FsmEvent failed;
        public override void OnEnter() {
            DoIt();
            Finish();
        }
        void DoIt() {
            var shopGo = Fsm.GetOwnerDefaultTarget(shop);
            // A missing target, or a target without a Shop, gives a null shop, and the repair
            // maker then prices each point at its built-in fallback of 3.
            var s = shopGo!=null? shopGo.GetComponent<Shop>() : null;
            var b = PerFrameCache.FindPlayerData((Owner)buyer.Value);
            var tm = new RepairTransactionMaker();
            tm.DoTransaction(s, b, repairAmount.Value, false);
            // The flag is written before the event fires, so states reached through either event
            // can read the outcome.
            storeCompleted.Value = tm.completed;
            Fsm.Event(tm.completed ? completed : failed);
        }
    }
}
