/*
 * Steers a 2D rigidbody toward a target each frame. It turns the body's rotation part of the way
 * toward the target's direction and pushes the body with a constant force in its own local frame.
 * It remembers the smallest distance reached since entering and raises an event once the body has
 * moved more than allowedFallBack beyond that point.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{   
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class HomingMovement : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(Rigidbody2D))]
        public FsmOwnerDefault gameObject;

        [Tooltip("A game object to target. If not set the targetPos is used instead")]
        public FsmGameObject target;
        public FsmVector3 targetPos;
        public FsmVector2 force = new FsmVector2 { Value = new Vector2(1.0f, 0.0f) };
        public FsmFloat turnSpeed = new FsmFloat { Value = 1.0f };
        public FsmFloat allowedFallBack = new FsmFloat { Value = 1.0f };
        public FsmEvent sourceLost;
        public FsmEvent closestPointPassed;

        Rigidbody2D cachedRigidbody2D;
        /// <summary>
        /// Set to 1e9 on entry so the first measured distance replaces it.
        /// </summary>
        float closestDistanceToTarget;

        public override void OnEnter()
        {
            cachedRigidbody2D = Fsm.GetOwnerDefaultTarget(gameObject).GetComponent<Rigidbody2D>();            
            closestDistanceToTarget = 1e9f;
        }

        public override void OnUpdate()
        {
            if (cachedRigidbody2D == null)
            {
                Fsm.Event(sourceLost);
                return;
            }

            var targetP = target.Value == null ? targetPos.Value : target.Value.transform.position;
            var p = cachedRigidbody2D.transform.position;

            var direction = targetP - p;
            var directionV2 = (Vector2)direction;
            var angle = Mathf.Atan2(directionV2.y, directionV2.x) * Mathf.Rad2Deg;
            var distance = directionV2.magnitude;

            if (distance < closestDistanceToTarget)
            {
                closestDistanceToTarget = distance;
            }
            // Example: if the closest distance so far was 5 and allowedFallBack is 1, a distance
            // of 6.5 fires closestPointPassed; the check repeats each frame while that holds.
            if (distance - closestDistanceToTarget > allowedFallBack.Value)
            {
                Fsm.Event(closestPointPassed);
            }

            // LerpAngle takes the shorter way around; with deltaTime 0.02 and turnSpeed 1 the
            // rotation covers 2 percent of the remaining angle this frame.
            cachedRigidbody2D.rotation = Mathf.LerpAngle(
                cachedRigidbody2D.rotation,
                angle,
                Time.deltaTime * turnSpeed.Value);

            // The force is relative to the body, so (1, 0) pushes along its local x axis, which
            // the rotation above turns toward the target.
            cachedRigidbody2D.AddRelativeForce(force.Value);
        }

        public override void OnExit()
        {
            
        }
    }
}
