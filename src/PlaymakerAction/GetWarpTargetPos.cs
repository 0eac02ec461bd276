/*
 * Computes where a ship arrives when warping from one star to another: a point just outside the
 * target star's outermost POI orbit, on the side facing the source star. It sends
 * sourceOrTargetIsNull when either star is missing. It sends targetStarNotReachable when the warp
 * map has no edge between them. In both cases storePos is left unchanged. The result is written to
 * storePos on entry and, with everyFrame, each update.
 */
using HutongGames.PlayMaker;
using SOLRETOR.Space;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Calculates the exact warp target position")]
    public class GetWarpTargetPos : FsmStateAction
    {
        [RequiredField]
        [Tooltip("From where do we warp. This is used for finding approach angle")]
        public FsmGameObject sourceStar;
        [RequiredField]
        public FsmGameObject targetStar;
        
        [Tooltip("How far from the outermost orbit a ship will be placed")]
        public FsmFloat minDistFromOrbit;
        
        [Tooltip("Never warp closer to star than this distance")]
        public FsmFloat minDistFromStar;
        
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmVector3 storePos;

        public FsmEvent sourceOrTargetIsNull;
        public FsmEvent targetStarNotReachable;

        public bool everyFrame;

        public override void OnEnter()
        {
            DoIt();
            
            if (!everyFrame)
                Finish();
        }
        
        public override void OnUpdate()
        {
            DoIt();
        }

        void DoIt()
        {
            GameObject sourceStarGO = sourceStar.Value;
            GameObject targetStarGO = targetStar.Value;
            
            if (sourceStarGO == null || targetStarGO == null)
            {
                Fsm.Event(sourceOrTargetIsNull);
                return;
            }

            bool reachable = true;
            WorldRules rules = WorldRules.Instance;
            // The reachability test applies only when WorldRules and its warpMap exist; otherwise
            // every pair of stars counts as reachable.
            if (rules != null && rules.warpMap != null)
                reachable = rules.warpMap.ContainsEdge(sourceStarGO, targetStarGO);
            
            if (!reachable)
            {
                Fsm.Event(targetStarNotReachable);
                return;
            }
            
            float maxOrbit = 0;
            // Enumerating a Transform visits its direct children only. The orbit radius is the
            // length of a POI child's local position, and with no POI children maxOrbit stays 0.
            foreach (Transform po in targetStarGO.transform)
            {
                if (po.tag == "POI")
                {
                    float orbit = po.localPosition.magnitude;
                    if (orbit > maxOrbit)
                        maxOrbit = orbit;
                }
            }
            
            // If both stars share a position, the normalized vector is zero and the result
            // collapses onto the target star.
            Vector3 dirTargetToSource = (sourceStarGO.transform.position - targetStarGO.transform.position).normalized;
            // For example, maxOrbit 10, minDistFromOrbit 2 and minDistFromStar 5 give max(12, 5) =
            // 12 units from the target star.
            float distFromTarget = Mathf.Max(maxOrbit + minDistFromOrbit.Value, minDistFromStar.Value);
            Vector3 targetPos = dirTargetToSource * distFromTarget + targetStarGO.transform.position;
            float minDistToTarget = maxOrbit + minDistFromStar.Value;
            // Continuing the example, minDistToTarget is 10 + 5 = 15. With the source 20 units
            // away, the first point lies 8 units from it, under 15, so it is mirrored to the far
            // side, 32 units from the source.
            if (Vector3.Distance(targetPos, sourceStarGO.transform.position) < minDistToTarget)
            {
                Vector3 dirTargetToOrigin = dirTargetToSource*-1;
                targetPos = dirTargetToOrigin * distFromTarget + targetStarGO.transform.position;
            }

            storePos.Value = targetPos;
        }
    }
}
