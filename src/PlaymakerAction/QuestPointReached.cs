/*
 * Polls the POI on each update. Once the POI carries a QuestPoint whose FSM id and point id both
 * equal the configured ones, the action finishes and sends the reached event. There is no OnEnter,
 * so the first check happens on the first update.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using SOLRETOR.Space;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Fires an event when a quest point is reached")]
    public class QuestPointReached : FsmStateAction
    {
        public FsmGameObject POI;
        public FsmString questFsmId;

        [RequiredField]
        public FsmString questPointId;

        public FsmEvent reachedEvent;

        public override void Reset()
        {
            POI = null;
            this.questFsmId = null;
            this.questPointId = null;
            this.reachedEvent = null;
        }

        public override void OnUpdate()
        {
            QuestPoint qp = null;
            if (this.POI != null && this.POI.Value != null)
            {
                qp = this.POI.Value.GetComponent<QuestPoint>();
            }

            // Ids are compared with ordinal string equality, so case and spacing must match
            // exactly.
            if (qp != null && qp.questFsmId == this.questFsmId.Value && qp.questPointId == this.questPointId.Value)
            {
                Finish();
                Fsm.Event(this.reachedEvent);
            }
        }
    }
}
