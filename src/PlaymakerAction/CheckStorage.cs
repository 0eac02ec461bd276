/*
 * A PlayMaker action that reports a fixed owner's storage state: whether any unpacked storage
 * container exists, and whether any such container still has room. IsAvailable and HasRoom are
 * public static, so other code can use the same checks without an FSM. The action calls them on
 * entry and, with everyFrame, on every update.
 */
using System;
using UnityEngine;


namespace SOLRETOR.PlaymakerAction
{

[HutongGames.PlayMaker.ActionCategory("SOLRETOR")]
[HutongGames.PlayMaker.Tooltip("...")]
public class CheckStorage : HutongGames.PlayMaker.FsmStateAction
{

    /// <summary>
    /// A plain enum rather than an FsmEnum, so it is set in the inspector and cannot be driven by
    /// an FSM variable.
    /// </summary>
    public Ownership.Owner owner;

    public bool everyFrame;

    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
    public HutongGames.PlayMaker.FsmBool storeIsAvailable;

    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
    public HutongGames.PlayMaker.FsmBool storeIsFull;

    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
    public HutongGames.PlayMaker.FsmBool storeHasRoom;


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

    void DoIt()
    {
        if (!storeIsAvailable.IsNone)
        {
            storeIsAvailable.Value = IsAvailable(owner);
        }

        // storeIsFull and storeHasRoom are written even when unbound, unlike storeIsAvailable.
        // With no containers at all, HasRoom is false, so the owner reads as full.
        bool hasRoom = HasRoom(owner);
        storeIsFull.Value = !hasRoom;
        storeHasRoom.Value = hasRoom;
    }


    public static bool IsAvailable(Ownership.Owner resourcesGoTo)
    {
        return PerFrameCache.FindModule(m =>
                                           m.type == ModuleData.Type.StorageContainer &&
                                           !m.IsPackedForStoring &&
                                           m.Ownership.GetOwner() == resourcesGoTo) != null;
    }

    /// <summary>
    /// Answers true if any single container is not full. It does not add up capacity across
    /// containers.
    /// </summary>
    public static bool HasRoom(Ownership.Owner resourcesGoTo)
    {
        return PerFrameCache.FindModule(m =>
                                           m.type == ModuleData.Type.StorageContainer &&
                                           !m.IsPackedForStoring &&
                                           !m.Storage.IsFull &&
                                           m.Ownership.GetOwner() == resourcesGoTo) != null;
    }
}

} // END namespace SOLRETOR.PlaymakerAction
