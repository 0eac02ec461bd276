/*
 * Finds 2D colliders inside a screen rectangle on the chosen layers, sends each hit object
 * OnSelect through the event system and appends the objects to a GameObject array. The static
 * overloads convert PlayMaker layer numbers into a bitmask before handing the query to
 * SelectionManager.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.EventSystems;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class AddToSelection : FsmStateAction
    {
        [ArrayEditor(VariableType.GameObject)]
        public FsmArray selection;
        public FsmBool useOnlyTopmostCam;
        public FsmVector2 startScreenPos;
        public FsmVector2 endScreenPos;
        [UIHint(UIHint.Layer)]
        public FsmInt[] layerMask;

        static ExecuteEvents.EventFunction<ISelectHandler> ix;

        public override void OnEnter()
        {
            DoIt();

            Finish();
        }

        void DoIt()
        {
            var results = GetCollider2DsByScreenRect(startScreenPos.Value, endScreenPos.Value, layerMask, useOnlyTopmostCam.Value);

            var valuesLen = selection.Length;
            // The array is grown by the hit count first, and hits are written after the old
            // entries. With 2 existing entries and 3 hits, slots 2 to 4 are filled.
            selection.Resize(selection.Length + results.Length);
            for (var i = 0; i < results.Length; i++)
            {
                var go = results[i].gameObject;
                // Calls OnSelect, with no event data, on the hit object's ISelectHandler
                // components.
                ExecuteEvents.Execute<ISelectHandler>(go, null, 
                    (x, y) => { x.OnSelect(null); });
                selection.Set(valuesLen + i, go);
            }
        }

        public static Collider2D[] GetCollider2DsByScreenRect(Vector2 pixelCoordsA, Vector2 pixelCoordsB, FsmInt[] layerMask, bool useOnlyTopmostCam)
        {
            var layers = new int[layerMask.Length];
            for (var i = 0; i < layerMask.Length; i++)
                layers[i] = layerMask[i].Value;

            return GetCollider2DsByScreenRect(pixelCoordsA, pixelCoordsB, layers, useOnlyTopmostCam);
        }

        public static Collider2D[] GetCollider2DsByScreenRect(Vector2 pixelCoordsA, Vector2 pixelCoordsB, int[] layers, bool useOnlyTopmostCam)
        {
            var l = 0;
            // Each layer number sets one bit, so layers 8 and 9 give 256 | 512 = 768.
            for (var i = 0; i < layers.Length; i++)
                l |= 1 << layers[i];
            return SelectionManager.GetCollider2DsByScreenRect(pixelCoordsA, pixelCoordsB, l, useOnlyTopmostCam).ToArray();
        }
    }
}
