/*
 * Scatters the game objects in the POIs array as stars inside an ellipse centred on the origin,
 * sized from SceneCharacteristics width and height. Each item tries up to MAX_ITER_COUNT random
 * points and keeps the first one that is at least minDistance from existing Star- and POI-tagged
 * objects and from items placed earlier in this call. An item that never finds such a point takes
 * its last sample and is counted toward a single error logged at the end. Parenting goes through
 * SetParent, where parentGameObject, when set, overrides the default of no parent.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Places stars on starmap")]
    public class PlaceStars : FsmStateAction
    {
        /// <summary>
        /// Per-item cap on candidate points, after which the last candidate is used anyway.
        /// </summary>
        private const int MAX_ITER_COUNT = 1000;

        [ArrayEditor(VariableType.GameObject)]
        public FsmArray POIs;

        [Tooltip("POI parent is normally determined by Placement. If set then this overrides that")]
        public FsmGameObject parentGameObject;

        [ObjectType(typeof (SceneCharacteristics))]
        public FsmObject sceneCharacteristics;

        [Tooltip("Minimum distance from all other stars or POIs")]
        public FsmFloat minDistance;

        public override void OnEnter()
        {
            Finish();
            Place();
        }

        void Place()
        {
            GameObject[] stars = GameObject.FindGameObjectsWithTag("Star");
            GameObject[] pois = GameObject.FindGameObjectsWithTag("POI");
            var placedStars = Array.ConvertAll(POIs.Values, x => x as GameObject);

            var characteristics = sceneCharacteristics.Value as SceneCharacteristics;
            int poisThatNeedRelocating = 0;


            for (int i = 0; i < placedStars.Length; i++)
            {
                Vector2 position;
                int iterCount = 0;
                do
                {
                    // A disc of radius height/2 is stretched in x by width/height. For example,
                    // with width 16 and height 9, the radius is 4.5, x reaches ±8 and y reaches
                    // ±4.5, so the ellipse spans the full 16 by 9 area.
                    position = InsideCircle(0, characteristics.height/2);

                    position.x *= (characteristics.width/characteristics.height);

                    if (!TooClose(stars, stars.Length, position) && !TooClose(pois, pois.Length, position) &&
                        !TooClose(placedStars, i, position)
                        )
                    {
                        break;
                    }
                } while (++iterCount < MAX_ITER_COUNT);

                // As with the other placement actions, reaching the cap means every sample was
                // rejected.
                if (iterCount == MAX_ITER_COUNT)
                {
                    poisThatNeedRelocating++;
                }

                // With no override, stars are detached to the scene root.
                SetParent(placedStars[i], null);
                placedStars[i].transform.position = position;
            }

            if (poisThatNeedRelocating > 0)
            {
                LogError("Couldn't find a point that satisfies minDistance rule for " + poisThatNeedRelocating +
                         " instances");
            }
        }

        /// <summary>
        /// The sampling is the same as the ring sampler used for POIs. Called here with minRadius
        /// 0, so the first scaled unit-disc sample normally passes.
        /// </summary>
        private static Vector2 InsideCircle(float minRadius, float maxRadius)
        {
            if (maxRadius <= 0)
            {
                Debug.LogWarning("maxRadius=" + maxRadius + " is <=0. Returning Vector2.zero");
                return Vector2.zero;
            }
            if (minRadius > maxRadius*0.95f)
            {
                Debug.LogWarning("minRadius=" + minRadius + " is too close to maxRadius=" + maxRadius + ". Adjusting minRadius to " + maxRadius*0.95f);
                minRadius = maxRadius*0.95f;
            }

            Vector2 outputVector;
            float magnitude;
            do
            {
                outputVector = UnityEngine.Random.insideUnitCircle*maxRadius;
                magnitude = outputVector.magnitude;
            } while (magnitude < minRadius || magnitude > maxRadius);

            return outputVector;
        }

        /// <summary>
        /// Checks squared x/y distance against the first poiPositionsLength entries only. z is
        /// ignored.
        /// </summary>
        bool TooClose(GameObject[] poiPositions, int poiPositionsLength, Vector2 newPoiPos)
        {
            float minDistSqr = minDistance.Value*minDistance.Value;
            for (int i = 0; i < poiPositionsLength; i++)
            {
                if (((Vector2) poiPositions[i].transform.position - newPoiPos).sqrMagnitude < minDistSqr)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A set parentGameObject takes precedence over the parent passed in.
        /// </summary>
        private void SetParent(GameObject instance, GameObject parent)
        {
            if (parentGameObject.Value == null)
            {
                instance.transform.SetParent(parent == null ? null : parent.transform);
            }
            else
            {
                instance.transform.SetParent(parentGameObject.Value == null ? null : parentGameObject.Value.transform);
            }
        }
    }
}
