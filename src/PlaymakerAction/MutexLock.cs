/*
 * Acquires a named mutex in FsmMutexes for this FSM, recording the FSM's GameObject name as owner.
 * If the mutex is free the action finishes at once; otherwise it retries every frame and the state
 * waits until the owner releases it.
 */
using HutongGames.PlayMaker;

namespace SOLRETOR.PlaymakerAction
{
[ActionCategory("SOLRETOR")]
[Tooltip("Allows only one FSM to continue execution among all FSMs using the same named mutex (start of critical section)")]
public class MutexLock : FsmStateAction
{
    public FsmString mutexName;

    //---------------------------------------------------------------------------

    public override void OnEnter()
    {
        if (TryToLock())
        {
            Finish();
        }
    }

    public override void OnExit()
    {
        // If actuall FSM MutexLock action declared MutexLock as having own fsm "owner"
        // we need to clear up owner because the owner is no more
        var lastTransition = Fsm.LastTransition;
        // Leaving through FINISHED means the lock was taken and is kept for the critical section
        // that follows. Leaving by any other event releases it, but only when the recorded owner
        // name equals this GameObject's name.
        if (lastTransition != null && lastTransition.EventName != FsmEvent.Finished.Name)
        {
            var owner = FsmMutexes.GetOwnerName(mutexName.Value);
            if (owner == Fsm.GameObjectName)
            {
                FsmMutexes.SetOwner(mutexName.Value, null);
            }
        }
    }

    public override void OnUpdate()
    {
        if (TryToLock())
        {
            Finish();
        }
    }

    bool TryToLock()
    {
        var owner = FsmMutexes.GetOwnerName(mutexName.Value);
        if (owner == null)
        {
            FsmMutexes.SetOwner(mutexName.Value, Fsm.GameObjectName);
            return true;
        }
        else
        {
            return false;
        }
    }
}
}
