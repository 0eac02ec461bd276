/*
 * Replaces the contents of a GameObject selection array. Each old entry gets a deselect event,
 * then each new one gets a select event and is stored in its place. Runs once on entry and
 * finishes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class ReplaceSelection : FsmStateAction
    {
        [ArrayEditor(VariableType.GameObject)]
        public FsmArray selection;

        [Tooltip("If this is not IsNone then new selection will be this")]
        [ArrayEditor(VariableType.GameObject)]
        public FsmArray selectMultiple;
        
        [Tooltip("If selectMultiple is IsNone then new selection will be this")]
        public FsmGameObject selectOne;

        public override void OnEnter()
        {
            DoIt();

            Finish();
        }

        void DoIt()
        {
            // selectMultiple wins when it is set and holds an array. Otherwise a one-element list
            // holding selectOne is used, and that element may be null.
            object[] objectsToSelect = (!selectMultiple.IsNone && selectMultiple.Values != null) ? selectMultiple.Values : new object[] { selectOne.Value };

            //1. Deselect previously selected
            var previouslySelected = selection.Values;
            foreach (var prevSelected in previouslySelected)
            {
                var go = prevSelected as GameObject;
                if (go != null)
                {
                    // Events are sent with null event data, so handlers must not rely on it.
                    ExecuteEvents.Execute<IDeselectHandler>(go, null, (x, y) => x.OnDeselect(null));
                }
            }

            //2. Clear selection
            selection.Values = new object[objectsToSelect.Length];

            //3. Select specified
            for (int i = 0; i < objectsToSelect.Length; i++)
            {
                var go = objectsToSelect[i] as GameObject;
                ExecuteEvents.Execute<ISelectHandler>(go, null, (x, y) => x.OnSelect(null));
                // Entries that are not GameObjects are stored as null. The new array has exactly
                // as many slots as there are objects to select.
                selection.Set(i, go);
            }
        }
    }
}
