/*
 * Looks for a QuestPoint on the given POI and branches the FSM three ways. It sends yes when the
 * point exists and is active, yes-but-not-active when it exists but is inactive, and no when the
 * POI is null or has no such component. The component and its active flag are stored for later
 * states.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using SOLRETOR.Space;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Checks if there is a side quest point on given POI")]
    public class HasSideQuestPoint : FsmStateAction
    {
        public FsmGameObject poi;
        public FsmEvent yesEvent;
        public FsmEvent yesButNotActiveEvent;
        public FsmEvent noEvent;
        [ObjectType(typeof(QuestPoint))]
        public FsmObject storeSideQuestPoint;
        public FsmBool storeIsActive;

        public override void Reset()
        {
            poi = null;
            yesEvent = null;
            yesButNotActiveEvent = null;
            noEvent = null;
            storeSideQuestPoint = null;
        }

        public override void OnEnter()
        {
            // Finish is called before any event is sent, so the action is done whichever branch is
            // taken.
            Finish();

            bool found = false;

            if (poi.Value != null)
            {
                var qp = poi.Value.GetComponent<QuestPoint>();
                if (qp != null)
                {
                    storeSideQuestPoint.Value = qp;                    
                    storeIsActive.Value = qp.active;
                    if (qp.active)
                    {
                        Fsm.Event(yesEvent);
                    }
                    else
                    {
                        Fsm.Event(yesButNotActiveEvent);
                    }
                    found = true;
                }
            }
                   
            if (!found)
            {
                // On the no branch only the stored quest point is cleared; storeIsActive keeps its
                // earlier value.
                storeSideQuestPoint.Value = null;
                Fsm.Event(noEvent);
            }
        }
    }
}
