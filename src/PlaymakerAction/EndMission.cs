/*
 * Broadcasts "end mission" to every FSM except this one. It can fire on entering the state, on
 * leaving it, or both, depending on the two flags. By default it fires only on enter.
 */
namespace SOLRETOR.PlaymakerAction
{
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("SOLRETOR")]
    [Tooltip("Call to end the mission")]
    public class EndMission : FsmStateAction
    {
        public bool onExit = false;
        public bool onEnter = true;

        public override void OnEnter()
        {
            if (onEnter)
            {
                End();
            }
        }
        public override void OnExit()
        {
            if (onExit)
            {
                End();
            }
        }

        void End()
        {
            // broadcast to all other FSMs
            FsmEventTarget et = new FsmEventTarget();
            // With excludeSelf set, the FSM running this action does not receive its own event.
            et.excludeSelf = true;
            et.target = FsmEventTarget.EventTarget.BroadcastAll;

            Fsm.Event(et, "end mission");
        }

    }
}
