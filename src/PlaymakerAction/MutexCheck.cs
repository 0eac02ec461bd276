/*
 * Reports whether a named mutex in FsmMutexes currently has an owner, stores the answer in a bool
 * and sends the locked or not-locked event. With everyFrame set it keeps re-checking each frame
 * instead of finishing.
 */
using HutongGames.PlayMaker;

namespace SOLRETOR.PlaymakerAction
{
[ActionCategory("SOLRETOR")]
[Tooltip("...")]
public class MutexCheck : FsmStateAction
{
    public FsmString mutexName;
    public FsmEvent lockedEvent;
    public FsmEvent notLockedEvent;
    public FsmBool storeIsLocked;
    public bool everyFrame;

    //---------------------------------------------------------------------------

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

    //---------------------------------------------------------------------------

    void DoIt()
    {
        var owner = FsmMutexes.GetOwnerName(mutexName.Value);
        // Any owner counts as locked, including this FSM's own GameObject.
        var locked = owner != null;
        storeIsLocked.Value = locked;
        Fsm.Event(locked ? lockedEvent : notLockedEvent);
    }
}
}
