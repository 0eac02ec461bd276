/*
 * A PlayMaker action that sends OnDeselect through Unity's event system to every GameObject in the
 * selection array. It then replaces the array with an empty one and finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.EventSystems;


namespace SOLRETOR.PlaymakerAction
{
[HutongGames.PlayMaker.ActionCategory("SOLRETOR")]
[HutongGames.PlayMaker.Tooltip("...")]
public class ClearSelection : HutongGames.PlayMaker.FsmStateAction
{

    [HutongGames.PlayMaker.ArrayEditor(HutongGames.PlayMaker.VariableType.GameObject)]
    public HutongGames.PlayMaker.FsmArray selection;


    public override void OnEnter()
    {
        foreach (object o in selection.Values)
        {
            GameObject selected = o as GameObject;
            if (selected != null)
            {
                // Handlers receive null event data. Entries that are not GameObjects are skipped.
                ExecuteEvents.Execute<IDeselectHandler>(selected, null, (x,y) =>
                {
                    x.OnDeselect(null);
                });
            }
        }

        // Emptied only after every entry has been notified, so no selected object misses its
        // deselect call.
        selection.Values = new object[0];

        Finish();
    }
}

} // END namespace SOLRETOR.PlaymakerAction
