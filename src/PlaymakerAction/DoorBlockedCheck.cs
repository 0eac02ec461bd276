/*
 * Reports whether anything stands in a door's way. It checks for any 2D collider on the chosen
 * layers overlapping a circle of the given radius at the door's position. The result goes into a
 * bool variable and picks one of two events. The door transform and layer mask are resolved once
 * on enter, and the check runs once or every frame depending on everyFrame.
 */
namespace SOLRETOR.PlaymakerAction
{
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("SOLRETOR")]
    [Tooltip("Use to check if door can be closed or not. It works only with non-wide doors for now")]
    public class DoorBlockedCheck : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault doorLocation;
        public FsmFloat doorApproxRadius;
        [UIHint(UIHint.Layer)]
        public FsmInt [] blockingLayerMask;
        [UIHint(UIHint.Variable)]
        public FsmBool storeBlocked;

        // events
        public FsmEvent blockedEvent;
        public FsmEvent notBlockedEvent;

        public bool everyFrame;

        /// <summary>
        /// The mask is built once per state entry, so changes to blockingLayerMask take effect only
        /// on the next entry.
        /// </summary>
        int mask;
        Transform doorTransform;

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(doorLocation);
            if (null != go)
            {
                doorTransform = go.transform;
            }
            // ArrayMaskToIntMask turns the list of layer indices into one bit mask for Physics2D.
            mask = FilterSelection.ArrayMaskToIntMask(blockingLayerMask);

            DoIt();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoIt();
        }

        void DoIt()
		{
            // let's perform check!
            if (null != doorTransform)
            {
                // Any single collider on a masked layer counts as blocking, including the door's
                // own collider if it sits on one of those layers.
                Collider2D baddie = Physics2D.OverlapCircle(doorTransform.position, doorApproxRadius.Value, mask);
                if (null == baddie)
                {
                    // all is ok!
                    storeBlocked.Value = false;
                    Fsm.Event(notBlockedEvent);
                }
                else
                {
                    // something blocks our way!
                    storeBlocked.Value = true;
                    Fsm.Event(blockedEvent);
                }
            }
		}
    }
}
