/*
 * Decides whether the owner, or another chosen object, can operate a target and sends one of four
 * events. These are no target, no, yes-but-don't-want when IsAJobForMe returns true, or yes. It
 * checks once on entry and finishes, or every frame when everyFrame is set. An outcome whose event
 * is unassigned sends nothing.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{    
    [ActionCategory("SOLRETOR")]
    [Tooltip("Check whether target is operatable")]
    public class IsOperatable : FsmStateAction
    {        
        public FsmOwnerDefault byWho;
        public FsmGameObject target;

        public FsmEvent noTargetEvent;
        public FsmEvent noEvent;
        public FsmEvent yesButDontWantEvent;
        public FsmEvent yesEvent;

        public bool everyFrame;

        public override void OnEnter()
        {
            Check();

            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            if (everyFrame)
                Check();
        }
        
        void Check()
        {
            // A target counts as missing when the field is null, marked None in the editor, or
            // holds no object.
            if (target == null || target.IsNone || target.Value == null)
            {
                if (noTargetEvent != null)
                {
                    Fsm.Event(noTargetEvent);
                    // Finish is only reached after an event is sent, so with everyFrame and an
                    // unassigned event the check keeps repeating each frame.
                    Finish();
                }
                return;
            }

            var targetGo = target.Value;
            // The operator is resolved from the owner-default field and passed with the target to
            // both decision helpers.
            var byWho = Fsm.GetOwnerDefaultTarget(this.byWho);
            if (CanOperate(targetGo, byWho))
            {
                if (IsAJobForMe(targetGo, byWho))
                {
                    if (yesButDontWantEvent != null)
                    {
                        Fsm.Event(yesButDontWantEvent);
                        Finish();
                    }
                }
                else
                {
                    if (yesEvent != null)
                    {
                        Fsm.Event(yesEvent);
                        Finish();
                    }
                }
            }
            else
            {
                if (noEvent != null)
                {
                    Fsm.Event(noEvent);
                    Finish();
                }
            }
        }

        static bool CanOperate(GameObject target, GameObject byWho)
        {
            return true;
        }

        static bool IsAJobForMe(GameObject target, GameObject byWho)
        {
            return false;
        }
    }
}
