/*
 * Copies the UI EventSystem's currently selected object into an FSM variable on entry, and each
 * frame when everyFrame is set.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.EventSystems;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class GetSelectedGameObject : FsmStateAction
    {
        [UIHint(UIHint.Variable)]
        public FsmGameObject storeSelectedGO;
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
            // With no current EventSystem the variable keeps its previous value; when nothing is
            // selected, null is stored.
            if (es != null)
               storeSelectedGO.Value = EventSystem.current.currentSelectedGameObject;
        }
    }
}
