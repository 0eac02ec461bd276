/*
 * Tests whether a game object's layer equals any entry in a list of layer indices. It stores the
 * result and sends a yes or no event, or a separate event when no object is resolved. It runs once
 * on entry and finishes, or every frame when everyFrame is set.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{    
    [ActionCategory("SOLRETOR")]
    [Tooltip("Checks whether target is attackable")]
    public class IsOnLayer : FsmStateAction
    {        
        public FsmOwnerDefault gameObject;
        [UIHint(UIHint.Layer)]
        public FsmInt[] targetLayerMask;
        public FsmBool storeResult;

        public FsmEvent yesEvent;
        public FsmEvent noEvent;
        public FsmEvent nullEvent;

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
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                bool found = false;
                // The list holds layer numbers, not a bit mask: with entries 8 and 9 an object on
                // layer 9 matches, and an empty list never matches.
                foreach (var layer in targetLayerMask)
                {
                    if (layer.Value == go.layer)
                    {
                        found = true;
                        break;
                    }
                }
                
                storeResult.Value = found;

                if (found)
                {                    
                    Fsm.Event(yesEvent);                    
                }
                else
                {
                    Fsm.Event(noEvent);                    
                }
            }
            else
            {
                // When no object is resolved, storeResult is left unchanged.
                Fsm.Event(nullEvent);
            }
        }

    }
}
