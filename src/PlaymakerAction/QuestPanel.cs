/*
 * Shows the quest panel with a given text, or removes it, on state entry, exit or both. It works
 * through an FSM created from the UI skin's quest prefab.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using SOLRETOR.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Makes QuestPanelUI usable from PlayMaker FSM")]
    public class QuestPanel : FsmStateAction
    {
        [UIHint(UIHint.Comment)]
        public string setText;

        public bool show = true;
        public bool setOnEnter = true;
        public bool setOnExit;

        PlayMakerFSM fsm;

        public override void Reset()
        {
            show = true;
            setOnEnter = true;
            setOnExit = false;
            setText = string.Empty;
        }

        public override void OnEnter()
        {
            // When setOnEnter is off, the action does not finish here and stays active until the
            // state exits.
            if (setOnEnter)
            {
                DoIt();
            }
        }

        public override void OnExit()
        {
            if (setOnExit)
            {
                DoIt();
            }
        }

        void DoIt()
        {
            if (show)
            {
                fsm = CreateIfNeeded.Do<PlayMakerFSM>(UISkin.Instance.questPrefab);
                // The text is written into that FSM's string variable named "text".
                fsm.FsmVariables.GetFsmString("text").Value = setText;
            }
            else
            {
                DestroyIfPresent.Do<PlayMakerFSM>(UISkin.Instance.questPrefab);
            }

            // Also reached from OnExit, so Finish can run as the state is leaving.
            Finish();
        }
    }
}
