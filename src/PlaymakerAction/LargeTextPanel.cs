/*
 * Shows a modal text panel through the choice UI and waits for its single OK button. On entry it
 * fills the panel's FSM variables and saves the time scale and a TTY effect flag. It then pauses
 * the game, hides the effect and disables the time panel controls. Once the panel's FSM finishes
 * it sends okEvent, and on exit it restores all three and removes the panel.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{   
    [ActionCategory("SOLRETOR")]
    [Tooltip("Makes LargeTextPanelUI usable from PlayMaker FSM")]
    public class LargeTextPanel : FsmStateAction
    {
        public FsmString title;

        [ObjectType(typeof(Sprite))]
        public FsmObject bigPicture;

        public FsmBool dontDoLargeBg;

        public FsmString okButtonText;

        public FsmEvent okEvent;

        [UIHint(UIHint.Comment)]
        public string text;
        
        bool lastTtyEffectsVisible;
        float lastTimeScale;

        PlayMakerFSM fsm;

        public override void Reset()
        {            
            title = null;
            bigPicture = null;
            okButtonText = null;
            okEvent = null;
            text = string.Empty;
        }

        public override void OnEnter()
        {
            fsm = CreateIfNeeded.Do(SOLRETOR.UI.UISkin.Instance.choicePrefab);
            // The panel is driven by named variables on its FSM; the OK label goes in as a
            // one-element choiceTexts array, so the panel offers exactly one choice.
            fsm.FsmVariables.GetFsmObject("picture").Value = bigPicture.Value;
            fsm.FsmVariables.GetFsmString("title").Value = title.Value;
            fsm.FsmVariables.GetFsmString("text").Value = text;
            fsm.FsmVariables.GetFsmBool("dontDoLargeBg").Value = dontDoLargeBg.Value;
            fsm.FsmVariables.GetFsmArray("choiceTexts").Values = new string[] { okButtonText.Value };

            // The previous values are saved before being overwritten so OnExit can put back
            // whatever was there, even a time scale other than 1.
            lastTimeScale = Time.timeScale;
            lastTtyEffectsVisible = TtyEffectControls.effectVisible;           

            TtyEffectControls.effectVisible = false;
            Time.timeScale = 0.0f;

            SOLRETOR.UI.TimePanelControls.ControlsDisabled = true;
        }

        public override void OnUpdate()
        {
            // The panel's FSM finishing is taken as the OK press.
            if (fsm.Fsm.Finished)
            {
                Fsm.Event(okEvent);
                Finish();
            }
        }

        public override void OnExit()
        {
            SOLRETOR.UI.TimePanelControls.ControlsDisabled = false;

            TtyEffectControls.effectVisible = lastTtyEffectsVisible;
            Time.timeScale = lastTimeScale;            
            
            DestroyIfPresent.Do(SOLRETOR.UI.UISkin.Instance.choicePrefab);

        }
    }
}
