/*
 * A PlayMaker action that shows a modal choice dialog. It creates or reuses the choice prefab's
 * FSM and copies the picture, title, text, choice labels and background flag into its variables.
 * While the dialog is open the game is paused and TTY effects and time panel controls are switched
 * off. OnUpdate polls until the dialog's FSM finishes, then sends the matching choice event, or
 * exitEvent when no choice events are set. OnExit restores the saved settings and removes the
 * dialog.
 */
using JetBrains.Annotations;
using UnityEngine;

using SOLRETOR;
using SOLRETOR.UI;


namespace SOLRETOR.PlaymakerAction
{

[HutongGames.PlayMaker.ActionCategory("SOLRETOR")]
[HutongGames.PlayMaker.Tooltip("Makes ChoicePanelUI usable from PlayMaker FSM")]
public class ChoicePanel : HutongGames.PlayMaker.FsmStateAction
{

    [HutongGames.PlayMaker.ObjectType(typeof(UnityEngine.Sprite))]
    public HutongGames.PlayMaker.FsmObject picture;

    public HutongGames.PlayMaker.FsmBool dontDoLargeBg;

    public HutongGames.PlayMaker.FsmString title;

    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.TextArea)]
    public string text;

    /// <summary>
    /// These are parallel arrays. The text at index i labels the choice that sends the event at
    /// index i.
    /// </summary>
    public HutongGames.PlayMaker.FsmString[] choiceText = new HutongGames.PlayMaker.FsmString[0];
    public HutongGames.PlayMaker.FsmEvent[] choiceEvent = new HutongGames.PlayMaker.FsmEvent[0];
    public HutongGames.PlayMaker.FsmEvent exitEvent;


    /// <summary>
    /// Captured on entry so OnExit can put back exactly what was there before, even if the game was
    /// already paused.
    /// </summary>
    bool lastTtyEffectsVisible;
    float lastTimeScale;

    PlayMakerFSM fsm;


    public override void Reset()
    {
        title = null;
        text = string.Empty;
        picture = null;
        choiceEvent = new HutongGames.PlayMaker.FsmEvent[0];
        choiceText = new HutongGames.PlayMaker.FsmString[0];
        exitEvent = null;
    }

    public override void OnEnter()
    {
        fsm = CreateIfNeeded.Do<PlayMakerFSM>(UISkin.Instance.choicePrefab);
        fsm.FsmVariables.GetFsmObject("picture").Value = picture.Value;
        fsm.FsmVariables.GetFsmString("title").Value = title.Value;
        fsm.FsmVariables.GetFsmString("text").Value = text;

        string[] texts = new string[choiceText.Length];
        for (int i = 0 ; i < texts.Length ; i++)
        {
            texts[i] = choiceText[i].Value;
        }

        fsm.FsmVariables.GetFsmArray("choiceTexts").Values = texts;
        fsm.FsmVariables.GetFsmBool("dontDoLargeBg").Value = dontDoLargeBg.Value;

        // The current values are saved before being overwritten, otherwise the restore in OnExit
        // would bring back the paused state.
        lastTimeScale = Time.timeScale;
        lastTtyEffectsVisible = TtyEffectControls.effectVisible;

        TtyEffectControls.effectVisible = false;
        Time.timeScale = 0;

        TimePanelControls.ControlsDisabled = true;
    }

    public override void OnUpdate()
    {
        if (fsm.Fsm.Finished)
        {
            // With no choice events configured, any result from the dialog leads to exitEvent.
            if (choiceEvent.Length == 0)
            {
                Fsm.Event(exitEvent);
            }
            else
            {
                int choiceResult = fsm.FsmVariables.GetFsmInt("choiceResult").Value;
                // An out-of-range result is clamped, so a result of 5 with 3 events sends event 2,
                // and a negative result sends event 0.
                int choiceIndex = Mathf.Clamp(choiceResult, 0, choiceEvent.Length - 1);
                Fsm.Event(choiceEvent[choiceIndex]);
            }

            Finish();
        }
    }

    /// <summary>
    /// OnExit runs whenever the state is left, including by other transitions, so the pause and the
    /// disabled controls are always undone here.
    /// </summary>
    public override void OnExit()
    {
        TimePanelControls.ControlsDisabled = false;
        TtyEffectControls.effectVisible = lastTtyEffectsVisible;
        Time.timeScale = lastTimeScale;

        DestroyIfPresent.Do<PlayMakerFSM>(UISkin.Instance.choicePrefab);
    }
}

} // END namespace SOLRETOR.PlaymakerAction
