/*
 * A PlayMaker action that shows the comm channel panel from its prefab and fills in the sprite and
 * message. It sets up the panel's existing buttons from choiceTexts and wires each click to send
 * the matching choiceEvent and finish the action. The action stays active until a button is
 * clicked, and OnExit removes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

using SOLRETOR;
using SOLRETOR.UI;


namespace SOLRETOR.PlaymakerAction
{

[HutongGames.PlayMaker.ActionCategory("SOLRETOR")]
[HutongGames.PlayMaker.Tooltip("...")]
public class ComchannelPanel : HutongGames.PlayMaker.FsmStateAction
{

    [HutongGames.PlayMaker.ObjectType(typeof(UnityEngine.Sprite))]
    public HutongGames.PlayMaker.FsmObject sprite;

    public HutongGames.PlayMaker.FsmString text;

    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.TextArea)]
    public string altText;

    public HutongGames.PlayMaker.FsmString[] choiceTexts;
    public HutongGames.PlayMaker.FsmEvent[] choiceEvents;


    public override void OnEnter()
    {
        PlayMakerFSM fsm = CreateIfNeeded.Do<PlayMakerFSM>(UISkin.Instance.comchannelPrefab);
        fsm.FsmVariables.GetFsmObject("sprite").Value = sprite.Value;
        // altText is used whenever the FSM string is unbound or empty.
        fsm.FsmVariables.GetFsmString("text").Value = text.IsNone || string.IsNullOrEmpty(text.Value) ? altText : text.Value;
        object[] buttonObjects = fsm.FsmVariables.GetFsmArray("buttons").Values;

        // The panel's button count drives the loop. Buttons without a matching text are hidden,
        // and choices beyond the button count get no button.
        for (int i = 0 ; i < buttonObjects.Length ; i++)
        {
            Button b = buttonObjects[i] as Button;
            if (i < choiceTexts.Length)
            {
                b.GetComponentInChildren<Text>().text = choiceTexts[i].Value;
                b.gameObject.SetActive(true);
            }
            else
            {
                b.gameObject.SetActive(false);
            }

            // A fresh local is captured per iteration so each listener keeps its own index rather
            // than sharing the loop counter.
            int index = i;
            // Old listeners are cleared first so a reused panel does not fire events from an
            // earlier use as well.
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() => ButtonClick(index));
        }
    }

    public override void OnExit()
    {
        DestroyIfPresent.Do<PlayMakerFSM>(UISkin.Instance.comchannelPrefab);
    }

    void ButtonClick(int i)
    {
        // choiceEvents needs an entry for every visible button's index.
        Fsm.Event(choiceEvents[i]);
        Finish();
    }
}

} // END namespace SOLRETOR.PlaymakerAction
