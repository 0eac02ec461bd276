/*
 * Copies the owner reported by the target object's Ownership component into an enum variable. The
 * component is looked up once in OnEnter and cached, so DoIt, repeated each frame when everyFrame
 * is set, keeps reading that same component.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class GetOwnership : FsmStateAction
	{
        [CheckForComponent(typeof(Ownership))]
        public FsmOwnerDefault gameObject;

        [UIHint(UIHint.Variable)]
        [ObjectType(typeof(Ownership.Owner))]
        public FsmEnum storeOwner;

        public bool everyFrame;

        private Ownership goOwnership;

        public override void OnEnter()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            goOwnership = go == null ? null : go.GetComponent<Ownership>();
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
            // With no component or an unbound variable, nothing is written and the variable keeps
            // its old value.
            if (goOwnership != null && !storeOwner.IsNone)
            {
                storeOwner.Value = goOwnership.GetOwner();
            }
        }
    }
}
