/*
 * Moves and turns the owner object with the keyboard while the state is active. W and S move it
 * along its own up axis, and A and D rotate it about z. Both are scaled by Time.deltaTime, so the
 * speeds are per second. The Transform is cached in OnEnter. OnUpdate depends on that, and the
 * action never finishes on its own.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class WASDMovement : FsmStateAction
    {
        /// <summary>
        /// The GameObject to Rotate.
        /// </summary>
        public FsmOwnerDefault gameObject;

        public FsmFloat moveSpeed;
        public FsmFloat rotateSpeed;

        private Transform t;

        public override void Reset()
        {
        }

        public override void OnEnter()
        {
            t = Fsm.GetOwnerDefaultTarget(gameObject).GetComponent<Transform>();
        }

        public override void OnUpdate()
        {
            if (Input.GetKey(KeyCode.W))
            {
                // Holding W and S together cancels out, because both steps use the same frame's
                // deltaTime.
                t.position += t.up * moveSpeed.Value * Time.deltaTime;
            }
            if (Input.GetKey(KeyCode.S))
            {
                t.position -= t.up * moveSpeed.Value * Time.deltaTime;
            }
            if (Input.GetKey(KeyCode.A))
            {
                // A positive angle about z turns counter-clockwise, so A turns left and D turns
                // right.
                t.Rotate(0, 0, rotateSpeed.Value * Time.deltaTime);
            }
            if (Input.GetKey(KeyCode.D))
            {
                t.Rotate(0, 0, -rotateSpeed.Value * Time.deltaTime);
            }
        }
    }
}
