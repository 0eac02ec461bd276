/*
 * Tests whether an unblocked straight line runs from the owner to the target, stores the answer
 * and sends hasLOS or noLOS. One raycast is cast toward the target against the Crew, Module and
 * Navigation layers. Only the nearest hit that is not the owner decides the result.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class CrewCheckLOS : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        public FsmGameObject target;
        public FsmFloat maxDistance = new FsmFloat() { Value = 1000 };

        [UIHint(UIHint.Variable)]
        public FsmBool storeLOS;

        public FsmEvent hasLOS;
        public FsmEvent noLOS;

        public bool everyFrame;

        private GameObject go;
        /// <summary>
        /// Two slots are enough because the nearest hit may be the owner's own collider, and the
        /// next hit decides.
        /// </summary>
        private RaycastHit2D[] hits = new RaycastHit2D[2];

		public override void OnEnter()
			{
                go = Fsm.GetOwnerDefaultTarget(gameObject);
                Do();
                if (!everyFrame) { Finish(); }
			}
			
		public override void OnUpdate()
			{
                Do();
			}
			
			private void Do()
			{
                GameObject targ = target.Value;

                if (go == null || targ == null) { return; }

                Vector2 dir = (Vector2)(targ.transform.position - go.transform.position);
                Vector2 dirNormalized = dir.normalized;
                // The ray is capped at maxDistance, so a target farther away than that (for
                // example 1200 with the default 1000) is never reached and the result is noLOS.
                float dist = Mathf.Min(dir.magnitude, maxDistance.Value);

                int layerMask = LayerMask.GetMask("Crew", "Module", "Navigation");

                int hitCount = Physics2D.RaycastNonAlloc(go.transform.position, dirNormalized, hits, dist, layerMask);
                // With no hit at all, including when the target's collider is not on one of the
                // three layers, the loop never runs and the answer stays false.
                bool hasLineOfSight = false;

                for (int i = 0; i < hitCount; ++i)
                {
                    if (hits[i].collider.gameObject == go)
                    {
                        continue; // Skip self
                    }
                    else if (hits[i].collider.gameObject == targ)
                    {
                        hasLineOfSight = true;
                        break;
                    }
                    else
                    {
                        hasLineOfSight = false;
                        break;
                    }
                }

                storeLOS.Value = hasLineOfSight;
                Fsm.Event(hasLineOfSight ? hasLOS : noLOS);
			}
    }
}
