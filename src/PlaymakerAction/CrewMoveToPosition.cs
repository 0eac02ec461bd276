/*
 * Sends a nav agent toward a target point, and can shift that point so it does not land where
 * another crewmember is already heading. OnEnter resolves the PolyNavAgent, treats a start within
 * 0.01 of the target as already reached, and calls Do. Do computes the destination and hands it to
 * SetDestination. The agent's callback reports success or failure as reachEvent or invalidEvent
 * and finishes the action, and leaving the state stops the agent. With everyFrame the destination
 * is recomputed and re-issued on every update.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections.Generic;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class CrewMoveToPosition : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(PolyNavAgent))]
        public FsmOwnerDefault agent;
        public FsmVector2 targetPosition;

        [Tooltip("If set then this crewmember will adjust its target position any other crewmember (including enemies and pets) is already going there")]
        public FsmBool avoidCongestion;

        [Tooltip("Target position is considered congested any other crewmember is already going to a circle defined by given target pos and avoidanceRadius")]
        public FsmFloat avoidanceRadius;

        [Tooltip("Defines a method how target position is adjusted if given target position is congested")]
        [ObjectType(typeof(Formation))]
        public FsmEnum formation = new FsmEnum() { Value = Formation.None };

        [Tooltip("Formation grid cell width. Use odd numbers only or grid size won't be what you expected!")]
        public FsmInt gridWidth = new FsmInt() { Value = 1 };

        [Tooltip("Formation grid cell height. Use odd numbers only or grid size won't be what you expected!")]
        public FsmInt gridHeight = new FsmInt() { Value = 1 };

        [Tooltip("Formation grid cell size. Normally it should be kept larger than avoidanceRadius")]
        public FsmFloat gridCellSize;

        public FsmEvent invalidEvent;
        public FsmEvent reachEvent;
        public bool everyFrame;

        private PolyNavAgent navAgent;

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(agent);

            if (go == null)
            {
                Finish(); return;
            }

            float destDist = Vector2.Distance(go.transform.position, targetPosition.Value);

            if (destDist < 0.01f)
            {
                Fsm.Event(reachEvent); Finish(); return;
            }

            navAgent = go.GetComponent<PolyNavAgent>();
            Do();
        }

        public override void OnUpdate()
        {                
            if (everyFrame) { Do(); }
        }

        private void Do()
        {            
            if (navAgent == null) { return; }
            
            Vector2 dest = targetPosition.Value;

            if (avoidCongestion.Value)
            {
                // Every crew member except the mover is included, so its own earlier goal does
                // not mark the spot as taken.
                IList<Crewmember> crews = PerFrameCache.FindCrewmembers((c) => c.NavAgent != navAgent);
                dest = AvoidOtherCrew(dest, crews as List<Crewmember>, navAgent.polyNav);
            }

            // The agent calls Callback with whether the path is valid; Callback, not Do, finishes
            // the action.
            navAgent.SetDestination(dest, Callback);
        }

        private void Callback(bool isValid)
        {
            Fsm.Event(isValid ? reachEvent : invalidEvent); Finish(); return;
        }

        public override void OnExit()
        {
            if (navAgent != null)
            {
                // Stopping on exit keeps the agent from still moving toward a goal after the state
                // has been left, such as after another transition.
                navAgent.Stop();
            }
        }

        /// <summary>
        /// Returns the first candidate that CheckIfPointIsGood accepts, or the unchanged pos when
        /// none passes. The primeGoal of every other crewmember is collected as a point to avoid; a
        /// crewmember without a NavAgent adds (0,0).
        /// </summary>
        private Vector2 AvoidOtherCrew(Vector2 pos, List<Crewmember> allCrew, PolyNav2D polyNav)
        {
            List<Vector2> goalPoses = allCrew.ConvertAll<Vector2>((c) => c.NavAgent != null ? c.NavAgent.primeGoal : Vector2.zero);

            Vector2 result = pos;
            bool foundSpot = false;

            switch((Formation)formation.Value)
            {
                case Formation.None:
                {
                    // Tries about 100 random points, with a search radius that grows by 0.1 from 0
                    // to just under 10. The first try, at radius 0, is pos itself, so a target
                    // that is free is kept.
                    for (float i = 0; i < 10; i += 0.1f)
                    {
                        result = pos + (UnityEngine.Random.insideUnitCircle * i);
                        if (CheckIfPointIsGood(result, goalPoses))
                        {
                            foundSpot = true; break;
                        }
                    }
                    break;
                }
                case Formation.Grid:
                {
                    // Each extent is half the size minus one, rounded down: sizes 3 and 4 both
                    // give 1, which is why the tooltips ask for odd sizes.
                    int gridExtW = (gridWidth.Value - 1) / 2;
                    int gridExtH = (gridHeight.Value - 1) / 2;

                    // Rows are the outer loop, so with extents 1 and 1 and cell size 2, the
                    // offsets (-2,0) and (2,0) are tried before any offset with a y of -2 or 2.
                    // Each offset is tried with both signs.
                    for (int y = 0; y <= gridExtH && !foundSpot; y++)
                    {
                        for (int x = 0; x <= gridExtW && !foundSpot; x++)
                        {
                            for(int ySign = -1; ySign <= 1 && !foundSpot; ySign += 2)
                            {
                                for(int xSign = -1; xSign <= 1; xSign += 2)
                                {
                                    result = pos + new Vector2(x * xSign, y  * ySign) * gridCellSize.Value;
                                    if (CheckIfPointIsGood(result, goalPoses))
                                    {
                                        // This break leaves only the xSign loop; the outer loops
                                        // stop through their !foundSpot conditions.
                                        foundSpot = true; break;
                                    }
                                }
                            }
                        }
                    }

                    break;
                }
            }

            return foundSpot ? result : pos;
        }

        private bool CheckIfPointIsGood(Vector2 p, List<Vector2> pointsToAvoid)
        {
            PolyNav2D polyNav = navAgent.polyNav;

            // With no nav mesh or a non-positive radius every point counts as free, so the first
            // candidate is used, which is pos itself in both formations.
            if (polyNav == null || avoidanceRadius.Value <= 0)
            {
                return true;
            }

            // Otherwise the point must be valid on the nav mesh and at least avoidanceRadius from
            // every collected goal; a radius of 1.5 rejects a point 1.2 from another crew's goal.
            return
                navAgent.polyNav.PointIsValid(p) &&
                pointsToAvoid.TrueForAll((goal) => Vector2.Distance(goal, p) >= avoidanceRadius.Value);
        }

        public enum Formation
        {
            None, Grid
        }
    }
}
