/*
 * Releases a named mutex in FsmMutexes on entering the state (the default), on leaving it, or
 * both, depending on which flags are set.
 */
using HutongGames.PlayMaker;

namespace SOLRETOR.PlaymakerAction
{
[ActionCategory("SOLRETOR")]
[Tooltip("Lets other FSMs using the same named mutex to continue execution (end of critical section)")]
public class MutexUnlock : FsmStateAction
{
    public FsmString mutexName;
    public bool onExit;
    public bool onEnter = true;

    //---------------------------------------------------------------------------

    public override void OnEnter()
    {
        // With onEnter false this action never finishes on its own.
        if (onEnter)
        {
            Unlock();
            Finish();
        }
    }

    public override void OnExit()
    {
        if (onExit)
        {
            Unlock();
        }
    }

    //---------------------------------------------------------------------------

    void Unlock()
    {
        // Clears the entry no matter who owns it.
        FsmMutexes.SetOwner(mutexName.Value, null);
    }
}
}
