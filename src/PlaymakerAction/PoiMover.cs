/*
 * Moves every POI-tagged object that carries a MovingPOI toward a randomly chosen POI on each
 * update. OnEnter gathers the tagged objects once, keeping all of them as possible targets and the
 * MovingPOI ones as movers. Objects tagged later are not picked up. Each mover turns its z
 * rotation to face its target and steps toward it at its own speed.
 */
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;
using SOLRETOR.Space;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Finds components with POI tag and if it has MovingPOI attached, it moves them")]
    public class PoiMover : FsmStateAction
    {
        [RangeAttribute(0f, 1f)]
        public FsmFloat switchTargetChance;
        public FsmFloat nearTargetSlowdownRadius;

        GameObject[] POIs;
        MovingPOI[] movingPOIs;

        public override void OnEnter()
        {
            POIs = GameObject.FindGameObjectsWithTag("POI");

            var movingPOIs = new List<MovingPOI>();
            foreach (var poi in POIs)
            {
                var moving = poi.GetComponent<MovingPOI>();
                if (moving != null)
                {
                    movingPOIs.Add(moving);
                }
            }
            this.movingPOIs = movingPOIs.ToArray();
        }

        Transform FindNewTarget()
        {
            // Returns null when no POIs exist. Otherwise the pick can be any tagged object,
            // including the mover itself.
            if (POIs.Length == 0) { return null; }
            return POIs[Random.Range(0, POIs.Length)].transform;
        }

        public override void OnUpdate()
        {
            foreach (var poi in movingPOIs)
            {
                //3. Randomly switch to next target
                if (poi.nextTarget == null || (Time.deltaTime < 0.2f && Random.value < switchTargetChance.Value * Time.deltaTime))
                {
                    poi.nextTarget = FindNewTarget();
                }

                if (poi.nextTarget != null)
                {
                    Vector3 currentPosition = poi.transform.position;
                    Vector3 targetPos = poi.nextTarget.position;
                    Vector3 delta = targetPos - currentPosition;
                    float distance = delta.magnitude;
                    // Inside the radius the mover is neither turned nor moved, and it stays put
                    // until a new target is picked.
                    if (distance > nearTargetSlowdownRadius.Value)
                    {
                        Vector3 vectorToTarget = delta.normalized;

                        //1. Rotation
                        Vector3 angles = poi.transform.rotation.eulerAngles;
                        // Atan2 gives the heading measured from the +x axis, so a target straight
                        // above yields 90 degrees.
                        angles.z = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
                        poi.transform.rotation = Quaternion.Euler(angles);

                        //2. Movement
                        poi.transform.position = currentPosition + (vectorToTarget * poi.speed * Time.deltaTime);
                    }
                }
            }
        }
    }
}
