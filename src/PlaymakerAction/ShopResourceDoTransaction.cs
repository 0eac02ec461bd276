/*
 * Performs one real buy or sell of a single chosen resource between the Shop on the target object
 * and the chosen owner's player data. It stores whether the trade went through, fires completed or
 * failed, and then finishes. A positive transactionAmount buys from the shop and a negative one
 * sells to it.
 */
using HutongGames.PlayMaker;
using static SOLRETOR.Ownership;
using SOLRETOR.Space;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class ShopResourceDoTransaction : FsmStateAction {
        [RequiredField]
        [CheckForComponent(typeof(Shop))]
        public FsmOwnerDefault shop;
        [RequiredField]
        [ObjectType(typeof(Owner))]
        public FsmEnum buyer;
        [RequiredField]
        [ObjectType(typeof(ResourceTransactionMaker.Resource))]
        public FsmEnum resource;
        [RequiredField]
        public FsmInt transactionAmount;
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
            var s = shopGo!=null? shopGo.GetComponent<Shop>() : null;
            var b = PerFrameCache.FindPlayerData((Owner)buyer.Value);
            // The maker is built for the resource picked in the enum field, and all its stock and
            // price lookups follow that choice.
            var tm = new ResourceTransactionMaker((ResourceTransactionMaker.Resource)resource.Value);
            tm.DoTransaction(s, b, transactionAmount.Value, false);
            storeCompleted.Value = tm.completed;
            Fsm.Event(tm.completed ? completed : failed);
        }
    }
}
