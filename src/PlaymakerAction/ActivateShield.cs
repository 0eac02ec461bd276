/*
 * Shows or hides the shield of the Ship found by FindUpwards from the target's transform, either
 * once or every frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class ActivateShield : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public FsmBool active;
        public bool everyFrame;

        public override void OnEnter()
        {
            DoIt();

            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            if (everyFrame)
                DoIt();
        }

        /// <summary>
        /// Looked up only while unset, then kept for the action's lifetime. A later change of
        /// target is not picked up once a shield is cached.
        /// </summary>
        Shield cachedShield;

        void DoIt()
        {
            if (cachedShield == null)
            {
                var go = Fsm.GetOwnerDefaultTarget(gameObject);
                if (go != null)
                {
                    var ship = go.transform.FindUpwards<Ship>();
                    if (ship != null)
                        cachedShield = ship.shield;
                }
            }

            // SetActive is called only when the shield's own active flag differs, so frames with
            // no change do nothing.
            if (cachedShield != null && cachedShield.gameObject.activeSelf != active.Value)
                cachedShield.gameObject.SetActive(active.Value);
        }
    }
}
