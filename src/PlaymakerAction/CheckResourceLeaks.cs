/*
 * A PlayMaker action that reports, for one owner, whether any of that owner's unpacked modules has
 * a container leaking fuel, organics, explosives, exotics, synthetics or metals. Each bound output
 * gets its own PerFrameCache.FindModule search, and the output is true when the search finds a
 * match. OnEnter runs the checks at once and finishes unless everyFrame is set. When everyFrame is
 * set, OnUpdate repeats the checks every frame until the state exits.
 */
using UnityEngine;

namespace SOLRETOR.PlaymakerAction
{

[HutongGames.PlayMaker.ActionCategory("SOLRETOR")]
[HutongGames.PlayMaker.Tooltip("Check if some resource is leaking")]
public class CheckResourceLeaks : HutongGames.PlayMaker.FsmStateAction
{

    /// <summary>
    /// Each predicate casts this enum value to Ownership.Owner, so it must hold a value of that
    /// enum for the comparison to mean anything.
    /// </summary>
    [HutongGames.PlayMaker.RequiredField]
    [HutongGames.PlayMaker.ObjectType(typeof(Ownership.Owner))]
    public HutongGames.PlayMaker.FsmEnum owner;

    /// <summary>
    /// When false, the outputs are a one-time snapshot taken on entry. When true, the action stays
    /// active and the outputs track leaks frame by frame.
    /// </summary>
    public bool everyFrame;

    /// <summary>
    /// Each store variable is written only when it is bound to an FSM variable. A field left as
    /// None skips its search entirely and keeps whatever value it had.
    /// </summary>
    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
    public HutongGames.PlayMaker.FsmBool storeFuelLeak;

    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
    public HutongGames.PlayMaker.FsmBool storeOrganicsLeak;

    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
    public HutongGames.PlayMaker.FsmBool storeExplosivesLeak;

    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
    public HutongGames.PlayMaker.FsmBool storeExoticsLeak;

    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
    public HutongGames.PlayMaker.FsmBool storeSyntheticsLeak;

    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
    public HutongGames.PlayMaker.FsmBool storeMetalsLeak;


    /// <summary>
    /// The checks run before Finish so the outputs are already valid on the frame the state is
    /// entered.
    /// </summary>
    public override void OnEnter()
    {
        DoIt();

        if (!everyFrame)
        {
            Finish();
        }
    }

    /// <summary>
    /// PlayMaker calls this only while the action is unfinished, which after OnEnter means
    /// everyFrame was true.
    /// </summary>
    public override void OnUpdate()
    {
        DoIt();
    }

    /// <summary>
    /// The six blocks are independent, so several outputs cost several passes over the cached
    /// modules.
    /// </summary>
    void DoIt()
    {
        if (!storeFuelLeak.IsNone)
        {
            // The conditions short-circuit in order. Null modules are rejected first, then modules
            // packed for storing, then modules without a container, all before the leak flag is
            // read, so a missing container never gets dereferenced.
            ModuleData leaking = PerFrameCache.FindModule(m =>
                                                   m != null &&
                                                   !m.IsPackedForStoring &&
                                                   m.Container != null &&
                                                   m.Container.FuelIsLeaking &&
                                                   m.Ownership.GetOwner() == (Ownership.Owner) owner.Value);
            // True as soon as one matching module exists. False when none match, including when
            // there are no modules at all.
            storeFuelLeak.Value = (leaking != null);
        }
        if (!storeOrganicsLeak.IsNone)
        {
            ModuleData leaking = PerFrameCache.FindModule(m =>
                                                   m != null &&
                                                   !m.IsPackedForStoring &&
                                                   m.Container != null &&
                                                   m.Container.OrganicsIsLeaking &&
                                                   m.Ownership.GetOwner() == (Ownership.Owner) owner.Value);
            storeOrganicsLeak.Value = (leaking != null);
        }
        if (!storeExplosivesLeak.IsNone)
        {
            ModuleData leaking = PerFrameCache.FindModule(m =>
                                                   m != null &&
                                                   !m.IsPackedForStoring &&
                                                   m.Container != null &&
                                                   m.Container.ExplosivesIsLeaking &&
                                                   m.Ownership.GetOwner() == (Ownership.Owner) owner.Value);
            storeExplosivesLeak.Value = (leaking != null);
        }
        if (!storeExoticsLeak.IsNone)
        {
            ModuleData leaking = PerFrameCache.FindModule(m =>
                                                   m != null &&
                                                   !m.IsPackedForStoring &&
                                                   m.Container != null &&
                                                   m.Container.ExoticsIsLeaking &&
                                                   m.Ownership.GetOwner() == (Ownership.Owner) owner.Value);
            storeExoticsLeak.Value = (leaking != null);
        }
        if (!storeSyntheticsLeak.IsNone)
        {
            ModuleData leaking = PerFrameCache.FindModule(m =>
                                                   m != null &&
                                                   !m.IsPackedForStoring &&
                                                   m.Container != null &&
                                                   m.Container.SyntheticsIsLeaking &&
                                                   m.Ownership.GetOwner() == (Ownership.Owner) owner.Value);
            storeSyntheticsLeak.Value = (leaking != null);
        }
        if (!storeMetalsLeak.IsNone)
        {
            ModuleData leaking = PerFrameCache.FindModule(m =>
                                                   m != null &&
                                                   !m.IsPackedForStoring &&
                                                   m.Container != null &&
                                                   m.Container.MetalsIsLeaking &&
                                                   m.Ownership.GetOwner() == (Ownership.Owner) owner.Value);
            storeMetalsLeak.Value = (leaking != null);
        }
    }
}

} // END namespace SOLRETOR.PlaymakerAction
