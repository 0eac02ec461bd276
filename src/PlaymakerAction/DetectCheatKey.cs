/*
 * Waits for a key to be released while Cheatcodes accepts input, then sends the configured event
 * and finishes. The check runs on enter and on every update. GetKeyUp is true only in the frame
 * the key comes up, so a key held before the state began still fires when it is released.
 */
namespace SOLRETOR.PlaymakerAction
{
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class DetectCheatKey : FsmStateAction
    {
        [RequiredField]
        public KeyCode cheatKey;
        public FsmEvent cheatEvent;

        public override void OnEnter()
        {
            Check();
        }

        public override void OnUpdate()
        {
            Check();
        }

        void Check()
        {
            if (Cheatcodes.IsInAcceptKeyState && Input.GetKeyUp(cheatKey))
            {
                Fsm.Event(cheatEvent);
                Finish();
            }
        }
    }
}
