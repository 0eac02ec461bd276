/*
 * Sends doneEvent after a set number of updates. With count 3, c starts at 1 and the event fires
 * on the third update after entering. A count of zero or less fires it on entry.
 */
using HutongGames.PlayMaker;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class WaitFrames : FsmStateAction
    {
        [Tooltip("How many frames to wait. Keep it positive")]
        public FsmInt count;

        public FsmEvent doneEvent;


        private int c;

        public override void OnEnter()
        {
            if (count.Value <= 0)
            {
                Finish();
                Fsm.Event(doneEvent);
            }
            c = 1;
        }

        public override void OnUpdate()
        {
            if (c >= count.Value)
            {
                Finish();
                Fsm.Event(doneEvent);
            }
            c++;
        }
    }
}
