/*
 * Shows one of three UI groups, chosen by an integer loaded via ES2 from global.txt under the
 * "overall state" tag, then finishes at once.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
[ActionCategory("SOLRETOR")]
[Tooltip("...")]
public class NewGamePanel : FsmStateAction
{
    public FsmGameObject gameInProgressGroup;
    public FsmGameObject gameWonGroup;
    public FsmGameObject gameLostGroup;

    //---------------------------------------------------------------------------

    public override void OnEnter()
    {
        string tag = "global.txt?tag=overall state";
        // A missing save leaves the state at 0, which shows the in-progress group; any value other
        // than 0, 1 or 2 hides all three groups.
        int overallState = 0;
        if (ES2.Exists(tag))
        {
            overallState = ES2.Load<int>(tag);
        }

        GameObject go = gameInProgressGroup.Value;
        if (go != null)
        {
            go.SetActive(overallState == 0);
        }
        go = gameWonGroup.Value;
        if (go != null)
        {
            go.SetActive(overallState == 1);
        }
        go = gameLostGroup.Value;
        if (go != null)
        {
            go.SetActive(overallState == 2);
        }

        Finish();
    }
}
}
