/*
 * Writes an FSM string into the hover text of a HoverableUI on the target object, once on entry or
 * every frame when everyFrame is set.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{   
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class HoverableUISetText : FsmStateAction
    {
        [CheckForComponent(typeof(HoverableUI))]
        public FsmOwnerDefault gameObject;
        public FsmString text;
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
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {                
                // The resolved object must carry a HoverableUI; GetComponent returns null
                // otherwise and the assignment throws.
                go.GetComponent<HoverableUI>().hoverText = text.Value;                
            }
        }
    }
}
