/*
 * Enables or disables every PolyNavObstacle under a root object, inactive children included, in
 * one pass on state entry.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class ActivateNavObstacles : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault rootNode;
        public FsmBool activate;

        public override void OnEnter()
        {
            // Finish only marks the action done. Do still runs in the same call, so the obstacles
            // change before the next state.
            Finish();
            Do();
        }

        void Do()
        {
            var root = Fsm.GetOwnerDefaultTarget(rootNode);

            var obs = root.GetComponentsInChildren<PolyNavObstacle>(true);
            foreach (var o in obs)
                o.enabled = activate.Value;
        }
    }
}
