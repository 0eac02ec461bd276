/*
 * Keeps a running set of 2D colliders lying inside a screen-space rectangle and notifies each one
 * by message as it joins or leaves that set. OnEnter starts an empty list and runs the scan,
 * OnUpdate repeats it every frame, and OnExit sends the unmark message to everything still listed
 * before dropping the list.
 */
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
[ActionCategory("SOLRETOR")]
[Tooltip("...")]
public class ManageAboutToSelect : FsmStateAction
{
    [ArrayEditor(VariableType.GameObject)]
    public FsmArray selection;
    public FsmVector2 startScreenPos;
    public FsmVector2 endScreenPos;
    public FsmBool useOnlyTopmostCam;
    [UIHint(UIHint.Layer)]
    public FsmInt[] layerMask;
    /// <summary>
    /// Colliders currently marked; the Contains check in DoIt keeps a collider from being marked
    /// twice while it stays listed.
    /// </summary>
    List<Collider2D> aboutToBeSelected;
    bool everyFrame = true;

    //---------------------------------------------------------------------------

    public override void OnEnter()
    {
        aboutToBeSelected = new List<Collider2D>();

        DoIt();

        if (!everyFrame)
        {
            Finish();
        }
    }

    public override void OnUpdate()
    {
        if (everyFrame)
        {
            DoIt();
        }
    }

    public override void OnExit()
    {
        for (int i = 0; i < aboutToBeSelected.Count; i++)
        {
            aboutToBeSelected[i].gameObject.SendMessage("OnUnmarkAboutToBeSelected");
        }
        aboutToBeSelected = null;
    }

    //---------------------------------------------------------------------------

    void DoIt()
    {
        Collider2D[] hitColliders = AddToSelection.GetCollider2DsByScreenRect(startScreenPos.Value, endScreenPos.Value, layerMask, useOnlyTopmostCam.Value);

        for (int i = 0; i < hitColliders.Length; i++)
        {
            Collider2D o = hitColliders[i];
            // Only new hits are marked, so a collider staying in the rectangle across frames gets
            // OnMarkAboutToBeSelected once.
            if (!aboutToBeSelected.Contains(o))
            {
                aboutToBeSelected.Add(o);
                o.gameObject.SendMessage("OnMarkAboutToBeSelected");
            }
        }
        for (int i = 0; i < aboutToBeSelected.Count; i++)
        {
            Collider2D o = aboutToBeSelected[i];
            // A listed collider that is absent from this frame's hits is removed and sent
            // OnUnmarkAboutToBeSelected.
            if (!Array.Exists(hitColliders, element => element == o))
            {
                aboutToBeSelected.RemoveAt(i);
                o.gameObject.SendMessage("OnUnmarkAboutToBeSelected");
            }
        }
    }
}
}
