/*
 * Displays the state of one selected crewmember. It takes selectedCrewmember, or falls back to the
 * selection array, then writes a health string and a status string and shows or hides an
 * unhappiness indicator. It runs on entry and, with everyFrame, on every update.
 */
using HutongGames.PlayMaker;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class GetSelectedCrewStatus : FsmStateAction
    {
        [ArrayEditor(VariableType.GameObject)] public FsmArray selection;
        public FsmGameObject selectedCrewmember;
        
        [UIHint(UIHint.Variable)]
        public FsmString storeHealthStr;
        [UIHint(UIHint.Variable)]
        public FsmString storeStatusStr;

        public FsmGameObject isUnhappyGo;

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
            UnityEngine.GameObject selectedGo = selectedCrewmember.Value;
            if (selectedGo == null)
            {
                // The array is used only when it holds exactly one entry. With none or several
                // selected, or a non-GameObject entry, nothing is updated and the outputs keep
                // their last values.
                object[] selectedArray = selection.Values;
                if (selectedArray.Length == 1)
                    selectedGo = selectedArray[0] as UnityEngine.GameObject;
            }

            if (selectedGo == null)
                return;
            
            var cr = selectedGo.GetComponent<Crewmember>();
            if (cr != null)
            {
                // For example, health 7 and maxHealth 10 give "7/10".
                storeHealthStr.Value = string.Format("{0}/{1}", cr.health, cr.maxHealth);
                storeStatusStr.Value = cr.GetStatusString();
                // isUnhappyGo must hold an object here. SetActive is called only when the state
                // differs, so repeated frames do no redundant toggling.
                if (isUnhappyGo.Value.activeSelf != cr.Unhappy)
                    isUnhappyGo.Value.SetActive(cr.Unhappy);
            }
        }
    }
}
