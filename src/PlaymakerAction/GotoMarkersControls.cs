/*
 * Copies an FSM bool into a static flag on entering and finishes at once; being static, the flag
 * is one value for the whole program and starts as true.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{   
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class GotoMarkersControls : FsmStateAction
    {
        public static bool effectVisible = true;
        
        public FsmBool effectVisibility;

        public override void OnEnter()
        {
            effectVisible = effectVisibility.Value;
            Finish();
        }
    }
}
