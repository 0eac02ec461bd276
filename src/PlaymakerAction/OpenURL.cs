/*
 * Asks the platform to open the given URL through Application.OpenURL, then finishes the action at
 * once without waiting.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
[ActionCategory("SOLRETOR")]
[Tooltip("...")]
public class OpenURL : FsmStateAction
{
    [RequiredField]
    public FsmString url;

    //---------------------------------------------------------------------------

    public override void OnEnter()
    {
        Application.OpenURL(url.Value);
        Finish();
    }
}
}
