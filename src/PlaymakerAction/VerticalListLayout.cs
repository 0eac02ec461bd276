/*
 * Places the active objects in a list one below another by writing each one's local y, starting at
 * an offset and stepping by a fixed spacing. DoLayout runs once on entering the state, or on every
 * update when everyFrame is set; without everyFrame the action finishes straight away.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Sets position.y for each active line so that they appear as one list")]
    public class VerticalListLayout : FsmStateAction
    {
        [ObjectType(typeof(GameObject))]
        public FsmGameObject[] lines;
        public FsmFloat firstElementOffset;
        public FsmFloat spacing = new FsmFloat { Value = 20 };
        public bool everyFrame;

        public override void OnEnter()
        {
            DoLayout();

            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            if (everyFrame)
            {
                DoLayout();
            }
        }

        private void DoLayout()
        {
            float y = firstElementOffset.Value;
            // Null slots, empty slots and inactive objects are skipped and take no slot. With
            // offset 0, spacing 20 and three lines where the middle one is inactive, the first
            // gets y = 0 and the third gets y = 20.
            foreach (FsmGameObject obj in lines)
            {
                if (obj != null && obj.Value != null && obj.Value.activeSelf)
                {
                    Transform t = obj.Value.transform;
                    // Only y changes, in the parent's local space; x and z keep their current
                    // values.
                    var pos = t.localPosition;
                    pos.y = y;
                    t.localPosition = pos;
                    y += spacing.Value;
                }
            }
        }
    }
}
