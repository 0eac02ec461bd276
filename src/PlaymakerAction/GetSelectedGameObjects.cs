/*
 * Mirrors the UI EventSystem's current selection into an FSM GameObject array holding zero or one
 * element, on entry and, with everyFrame, each frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.EventSystems;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class GetSelectedGameObjects : FsmStateAction
    {
        [ArrayEditor(VariableType.GameObject)]
        [UIHint(UIHint.Variable)]
        public FsmArray storeSelection;
        public bool everyFrame;

        public override void OnEnter()
        {
            DoIt();
            
            if (!everyFrame)
                Finish();
        }
        
        public override void OnUpdate()
        {
            DoIt();
        }
        
        void DoIt()
        {
            EventSystem es = EventSystem.current;
            if (es != null)
            {
                GameObject selectedGo = EventSystem.current.currentSelectedGameObject;
                object[] selection = storeSelection.Values;
                if (selectedGo == null)
                {
                    // The array is replaced only when it is not already empty, so an empty
                    // selection allocates nothing per frame.
                    if (selection.Length != 0)
                        storeSelection.Values = new object[0];
                }
                else if (selection.Length != 1)
                {
                    // A new one-element array is built only when the current length is not 1.
                    storeSelection.Values = new object[] {selectedGo};
                }
                else
                {
                    // With exactly one slot the element is overwritten in place, avoiding a new
                    // array each frame.
                    storeSelection.Set(0, selectedGo);
                }
            }
        }
    }
}
