/*
 * Positions the game objects in the POIs array on the starmap according to the chosen Placement
 * mode. Place first finds the existing Star- and POI-tagged objects. If a mode lacks the stars or
 * POIs it needs, it writes Random back into the placement variable and uses that. The sampling
 * modes draw candidate points and reject any closer than minDistance to an existing star, an
 * existing POI or an item already placed in this call, giving up after MAX_ITER_COUNT tries. A
 * failed item still takes its last rejected point and is counted toward one error logged at the
 * end. Every item is parented through SetParent, where parentGameObject, when set, overrides the
 * parent chosen by the mode.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Places POIs on starmap")]
    public class PlacePOIs : FsmStateAction
    {
        public enum Placement
        {
            Random,
            AroundStars,
            OnHighways,
            AroundLeftmostStar,
            AroundRightmostStar,
            OnPOIs,
            OnStars
        }

        /// <summary>
        /// Upper bound on candidate points tried per item before its last candidate is accepted
        /// anyway.
        /// </summary>
        private const int MAX_ITER_COUNT = 500;

        [ArrayEditor(VariableType.GameObject)]
        public FsmArray POIs;

        [ObjectType(typeof (Placement))]
        public FsmEnum placement;

        [Tooltip("POI parent is normally determined by Placement. If set then this overrides that")]
        public FsmGameObject parentGameObject;

        [Tooltip("If placing around stars, this is from star. If placing randomly, this is from world center")]
        public FsmFloat minRadius;

        [Tooltip("If placing around stars, this is from star. If placing randomly, this is from world center")]
        public FsmFloat maxRadius;

        [Tooltip("Minimum distance from all other stars or POIs")]
        public FsmFloat minDistance;


        public override void Reset()
        {
        }

        public override void OnEnter()
        {
            // The action finishes immediately, and all placement happens synchronously inside this
            // call.
            Finish();
            Place();
        }

        void Place()
        {
            GameObject[] stars = GameObject.FindGameObjectsWithTag("Star");
            GameObject[] pois = GameObject.FindGameObjectsWithTag("POI");
            // Each array entry is cast to a GameObject; the array's order decides which items are
            // placed first and therefore which ones later items must keep away from.
            var placedPOIs = Array.ConvertAll(POIs.Values, x => x as GameObject);

            // The fallback overwrites the FSM variable itself, so later entries into this action
            // also use Random.
            if ((Placement) placement.Value == Placement.OnHighways)
            {
                // A highway needs two distinct stars. The check is skipped when there is nothing
                // to place.
                if (stars.Length <= 1 && placedPOIs.Length > 0)
                {
                    LogError("No star pairs to place POIs in between, falling back to Random");
                    placement.Value = Placement.Random;
                }
            }

            if ((Placement) placement.Value == Placement.AroundStars
                || (Placement) placement.Value == Placement.AroundLeftmostStar
                || (Placement) placement.Value == Placement.AroundRightmostStar
                || (Placement) placement.Value == Placement.OnStars)
            {
                // Every star-based mode needs at least one star to pick from.
                if (stars.Length <= 0 && placedPOIs.Length > 0)
                {
                    LogError("No stars to place POIs around, falling back to Random");
                    placement.Value = Placement.Random;
                }
            }


            if ((Placement) placement.Value == Placement.OnPOIs && pois.Length <= 0 && placedPOIs.Length > 0)
            {
                LogError("No POIs to place POIs on, falling back to Random");
                placement.Value = Placement.Random;
            }

            // Counts items whose final position breaks the minDistance rule.
            int poisThatNeedRelocating = 0;

            switch ((Placement) placement.Value)
            {
                case Placement.AroundStars:

                    // Each attempt draws a new star as well as a new offset. Passing i as the
                    // length limits the check against placedPOIs to items already positioned in
                    // this loop.
                    for (int i = 0; i < placedPOIs.Length; i++)
                    {
                        GameObject star;
                        Vector2 position;
                        int iterCount = 0;
                        do
                        {
                            star = stars[UnityEngine.Random.Range(0, stars.Length)];
                            position = (Vector2) star.transform.position +
                                       InsideCircle(minRadius.Value, maxRadius.Value);
                            if (!(TooClose(stars, stars.Length, position) || TooClose(pois, pois.Length, position) ||
                                  TooClose(placedPOIs, i, position)))
                            {
                                break;
                            }
                        } while (++iterCount < MAX_ITER_COUNT);

                        // break leaves iterCount below the cap, because the increment only happens
                        // in the while condition. It reaches 500 only when every attempt was
                        // rejected, and position then holds the last rejected sample.
                        if (iterCount == MAX_ITER_COUNT)
                        {
                            poisThatNeedRelocating++;
                        }

                        SetParent(placedPOIs[i], star);
                        placedPOIs[i].transform.position = position;
                        // The POI is parented to the star it was sampled around, and any orbit
                        // circle is centred on that star.
                        ShowOrbitIfPossible(placedPOIs[i], star);
                    }

                    break;
                case Placement.OnHighways:

                    for (int j = 0; j < placedPOIs.Length; j++)
                    {
                        // star1 is fixed per POI. star2 is chosen only while it is null or equal
                        // to star1, so all retries for this POI sample along the same segment and
                        // only the fraction changes.
                        Transform star1 = stars[UnityEngine.Random.Range(0, stars.Length)].transform;
                        Transform star2 = null;

                        Vector2 position;

                        int iterCount = 0;
                        do
                        {
                            while (star2 == null || star1 == star2)
                            {
                                star2 = stars[UnityEngine.Random.Range(0, stars.Length)].transform;
                            }

                            float fraction = UnityEngine.Random.value;
                            // Lerp works in 3D and the result converts to Vector2, dropping z. For
                            // example, a fraction of 0.25 gives the point a quarter of the way
                            // from star1 to star2.
                            position = Vector3.Lerp(star1.position, star2.position, fraction);

                            if (!(TooClose(stars, stars.Length, position) || TooClose(pois, pois.Length, position) ||
                                  TooClose(placedPOIs, j, position)))
                            {
                                break;
                            }
                        } while (++iterCount < MAX_ITER_COUNT);

                        if (iterCount == MAX_ITER_COUNT)
                        {
                            poisThatNeedRelocating++;
                        }

                        // Highway POIs get no star parent, so they stay at the root unless
                        // parentGameObject is set.
                        SetParent(placedPOIs[j], null);
                        placedPOIs[j].transform.position = position;
                    }

                    break;

                case Placement.AroundLeftmostStar:
                case Placement.AroundRightmostStar:

                    // Finds the star with the smallest or largest x. On a tie, the earlier star
                    // found is kept.
                    GameObject star0 = stars[0];

                    for (int ii = 1; ii < stars.Length; ii++)
                    {
                        if ((Placement) placement.Value == Placement.AroundLeftmostStar)
                        {
                            if (stars[ii].transform.position.x < star0.transform.position.x)
                            {
                                star0 = stars[ii];
                            }
                        }

                        if ((Placement) placement.Value == Placement.AroundRightmostStar)
                        {
                            if (stars[ii].transform.position.x > star0.transform.position.x)
                            {
                                star0 = stars[ii];
                            }
                        }
                    }

                    // Every POI in this mode is sampled in a ring around the same extreme star.
                    for (int ii = 0; ii < placedPOIs.Length; ii++)
                    {
                        Vector2 position;
                        int iterCount = 0;
                        do
                        {
                            position = (Vector2) star0.transform.position +
                                       InsideCircle(minRadius.Value, maxRadius.Value);


                            if (!TooClose(stars, stars.Length, position) && !TooClose(pois, pois.Length, position) &&
                                !TooClose(placedPOIs, ii, position))
                            {
                                break;
                            }
                        } while (++iterCount < MAX_ITER_COUNT);

                        if (iterCount == MAX_ITER_COUNT)
                        {
                            poisThatNeedRelocating++;
                        }

                        SetParent(placedPOIs[ii], star0);
                        placedPOIs[ii].transform.position = position;
                        ShowOrbitIfPossible(placedPOIs[ii], star0);
                    }
                    break;

                case Placement.OnPOIs:

                    for (int i = 0; i < placedPOIs.Length; i++)
                    {
                        // The POIs are stacked exactly on a random existing POI with no distance
                        // check. If no object is tagged POI, the fallback above switches to Random.
                        var poi = pois[UnityEngine.Random.Range(0, pois.Length)];

                        SetParent(placedPOIs[i], poi);
                        placedPOIs[i].transform.position = poi.transform.position;
                    }

                    break;


                case Placement.OnStars:

                    // There is no distance check here, so several items can share one star's exact
                    // position.
                    for (int i = 0; i < placedPOIs.Length; i++)
                    {
                        var star = stars[UnityEngine.Random.Range(0, stars.Length)];

                        SetParent(placedPOIs[i], star);
                        placedPOIs[i].transform.position = star.transform.position;
                    }

                    break;

                case Placement.Random:
                default:

                    // Samples a ring around the world origin, then stretches x by 1.6 into an
                    // ellipse. For example, with maxRadius 10 a point can reach 16 horizontally.
                    // The distance check uses the stretched point.
                    for (int i = 0; i < placedPOIs.Length; i++)
                    {
                        Vector2 position;
                        int iterCount = 0;
                        do
                        {
                            position = InsideCircle(minRadius.Value, maxRadius.Value);
                            position.x *= 1.6f;
                            if (!TooClose(stars, stars.Length, position) &&
                                !TooClose(pois, pois.Length, position) &&
                                !TooClose(placedPOIs, i, position)
                                )
                            {
                                break;
                            }
                        } while (++iterCount < MAX_ITER_COUNT);

                        if (iterCount == MAX_ITER_COUNT)
                        {
                            poisThatNeedRelocating++;
                        }

                        SetParent(placedPOIs[i], null);
                        placedPOIs[i].transform.position = position;
                    }

                    break;
            }

            // One summary error covers every item that hit the iteration cap.
            if (poisThatNeedRelocating > 0)
            {
                LogError("Couldn't find a point that satisfies minDistance rule for " + poisThatNeedRelocating +
                         " instances");
            }
        }

        /// <summary>
        /// Uses rejection sampling, drawing a scaled point from the unit disc until it lies in the
        /// ring between the radii, which gives points spread evenly over the ring's area. minRadius
        /// is clamped to 95% of maxRadius so the ring keeps some width; for example, max 10 and min
        /// 12 becomes min 9.5. A non-positive maxRadius returns the origin.
        /// </summary>
        private static Vector2 InsideCircle(float minRadius, float maxRadius)
        {
            if (maxRadius <= 0)
            {
                Debug.LogWarning("maxRadius=" + maxRadius + " is <=0. Returning Vector2.zero");
                return Vector2.zero;
            }
            if (minRadius > maxRadius * 0.95f)
            {
                Debug.LogWarning("minRadius=" + minRadius + " is too close to maxRadius=" + maxRadius + ". Adjusting minRadius to " + maxRadius*0.95f);
                minRadius = maxRadius * 0.95f;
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
        /// Compares squared distances to avoid square roots, and ignores z through the Vector2
        /// cast. Only the first poiPositionsLength entries are checked. A minDistance of 0 never
        /// reports a point as too close.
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
        /// When parentGameObject is set, every instance goes under it no matter which parent the
        /// mode asked for. Passing null detaches the instance to the scene root.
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

        /// <summary>
        /// Searches inactive children too, activates the orbit object and moves it onto the star.
        /// Its local x/y offset from its own parent then becomes the circle radius; for example, a
        /// local offset of (3, 4) gives a radius of 5.
        /// </summary>
        private void ShowOrbitIfPossible(GameObject poi, GameObject star)
        {
            var orbit = poi.GetComponentInChildren<DrawCircle>(true);
            if (orbit != null)
            {
                var tr = orbit.transform;

                tr.gameObject.SetActive(true);
                tr.position = star.transform.position;

                orbit.radius = Mathf.Sqrt(tr.localPosition.x*tr.localPosition.x + tr.localPosition.y*tr.localPosition.y);
            }
        }
    }
}
