using UnityEngine;

namespace SOLRETOR
{
    /// <summary>
    /// Draws a beam from the shooter toward its target for duration seconds, then applies its
    /// damage once and destroys itself. Each frame every line renderer is laid from the shooter to
    /// an end point. For hit results that point is the nearest qualifying raycast contact, or the
    /// target itself. For misses it lies far beyond the target. The first hitting frame may start a
    /// shield animation. When the beam ends, a module source deals damage through
    /// DoDamageFromModule and shows floating text, while a crew source takes one health from the
    /// target.
    /// </summary>
    public class Beam : ShootAtDamageDealer
    {
        ////////////////////////////////////////////////////////////////////////
        // fields
        ////////////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////
        // serialized

        public float duration = 2f;
        /// <summary>
        /// Straight stretch kept at each end before the interior points are spread out; used only
        /// by renderers with four or more points.
        /// </summary>
        public float firstAndLastSegmentLength = 0.5f;
        public LineRenderer[] lineRenderers;
        public GameObject hitEffect;
        public LayerMask raycastMask;
        public bool hitsNonTargets;

        /////////////////////////////////////////////////
        // offsets

        // x y for screen position offset, z for positioning in front of target (temporary solution)
        private Vector3 offset = new Vector3(0, 0, -0.1f);
        /// <summary>
        /// Added to the target position when aiming a miss.
        /// </summary>
        private Vector3 missOffset = Vector3.zero;


        /////////////////////////////////////////////////
        // transient

        private float timer;

        /// <summary>
        /// Makes the shield-hit check run on one frame only.
        /// </summary>
        private bool shieldAnimationStarted;
        /// <summary>
        /// Keeps module damage from being applied twice.
        /// </summary>
        private bool doDamageDone;

        /// <summary>
        /// Reused raycast buffer; contacts beyond the first 16 are ignored.
        /// </summary>
        private RaycastHit2D[] hitsNoAlloc = new RaycastHit2D[16];


        ////////////////////////////////////////////////////////////////////////
        // p methods
        ////////////////////////////////////////////////////////////////////////

        private void Start()
        {
            // Renderers stay hidden until Update has given them real positions.
            foreach (LineRenderer lineRenderer in lineRenderers)
            {
                lineRenderer.enabled = false;
            }
            timer = 0;
            shieldAnimationStarted = false;
            doDamageDone = false;
        }

        private void Update()
        {
            if (target != null)
            {
                Vector3 targetPos = target.position;
                Vector3 ownPos = transform.position;

                // Starts as the full distance to the target; the hit loop shortens it to the
                // closest qualifying contact.
                float actualDistance = ((Vector2)targetPos - (Vector2)ownPos).magnitude;

                Collider2D hittedCollider = null;
                Vector2 toTarget = (Vector2)target.position - (Vector2)ownPos;
                Vector2 toTargetDir = toTarget.normalized;
                float toTargetMag = toTarget.magnitude;

                // Results of CritHitDoubleDamage and above also count as hits, so this relies on the order
                // of the DecidedResult values.
                if (decidedResult == SOLRETOR.PlaymakerAction.DecidedResult.Hit || 
                    decidedResult == SOLRETOR.PlaymakerAction.DecidedResult.HullHit ||
                    decidedResult >= PlaymakerAction.DecidedResult.CritHitDoubleDamage)
                {
                    Transform targetObjectOrAncestor = target.transform;
                    // A hull hit aims at the whole ship: colliders anywhere under the Ship above
                    // the target count, not only the target's own.
                    if (decidedResult == SOLRETOR.PlaymakerAction.DecidedResult.HullHit)
                    {
                        var targetShip = TransformUtil.FindUpwards<Ship>(target.transform);
                        if (targetShip != null)
                        {
                            targetObjectOrAncestor = targetShip.transform;
                        }
                    }

                    int hitsCount = Physics2D.RaycastNonAlloc(ownPos, toTargetDir, hitsNoAlloc, toTargetMag, raycastMask.value);
                    for (int i = 0; i < hitsCount; i++)
                    {
                        RaycastHit2D hit = hitsNoAlloc[i];
                        // Only contacts on the target's hierarchy count unless hitsNonTargets is
                        // set. The closest contact nearer than the target's centre becomes the end
                        // point; with none, the beam ends at the target position.
                        if (hitsNonTargets || (targetObjectOrAncestor != null && hit.transform.IsChildOf(targetObjectOrAncestor)))
                        {
                            float hitDist = (hit.point - (Vector2)ownPos).magnitude;
                            if (hitDist < actualDistance)
                            {
                                targetPos = hit.point;
                                hittedCollider = hit.collider;
                                actualDistance = hitDist;
                            }
                        }
                    }

                    // Runs only on the first hitting frame. If that frame found no collider, no
                    // shield animation plays later.
                    if (!shieldAnimationStarted)
                    {
                        if (hittedCollider != null)
                        {
                            Shield shield = TransformUtil.FindUpwards<Shield>(hittedCollider.transform);
                            if (shield != null)
                            {
                                shield.PlayHitAnimation();
                            }
                        }

                        shieldAnimationStarted = true;
                    }
                }
                else
                {
                    // A miss stretches the shooter-to-target vector tenfold, so a target 3 units
                    // away puts the end 30 units out.
                    Vector3 shootingDir = (target.position + missOffset) - ownPos;
                    targetPos = ownPos + shootingDir * 10;
                }

                // Pulls the interior end points in along the beam direction by
                // firstAndLastSegmentLength.
                Vector3 extraOffset = (Vector3)(toTargetDir * firstAndLastSegmentLength);

                for (int i = 0; i < lineRenderers.Length; i++)
                {
                    LineRenderer lineRenderer = lineRenderers[i];
                    int pc = lineRenderer.positionCount;

                    lineRenderer.SetPosition(0, ownPos + offset);
                    lineRenderer.SetPosition(pc - 1, targetPos + offset);
                    if (pc == 3)
                    {
                        // With three points, the middle one sits halfway between the ends.
                        lineRenderer.SetPosition(1, Vector3.Lerp(ownPos, targetPos, 0.5f) + offset);
                    }
                    else if (pc >= 4)
                    {
                        Vector3 extent1 = ownPos + extraOffset + offset;
                        Vector3 extent2 = targetPos - extraOffset + offset;
                        for (int j = 1; j < pc - 1; j++)
                        {
                            // Interior points are spread evenly from extent1 to extent2. With 5
                            // points the fractions are 0, 0.5 and 1, so points 1 and 3 sit
                            // firstAndLastSegmentLength in from each end.
                            float lerpFraction = (float)(j - 1) / (float)(pc - 3);
                            lineRenderer.SetPosition(j, Vector3.Lerp(extent1, extent2, lerpFraction));
                        }
                    }

                    if (!lineRenderer.enabled)
                    {
                        lineRenderer.enabled = true;
                    }
                }

                hitEffect.transform.position = targetPos;
                // Turns the hit effect's forward axis back toward the shooter.
                hitEffect.transform.rotation = Quaternion.FromToRotation(Vector3.forward, ownPos - targetPos);
            }


            // exit and destroy conditions

            bool targetIsDestroyed = target == null;
            // The source counts as gone only when both the module and the crew are missing.
            bool sourceIsDestroyed = sourceModule == null && sourceCrew == null;
            timer += Time.deltaTime;
            // The beam ends on timeout, on loss of the target or source, or when out of range.
            // Damage applies only if the target still exists and is in range.
            if (timer >= duration || targetIsDestroyed || sourceIsDestroyed || TargetIsOutOfRange)
            {
                if (!targetIsDestroyed && !TargetIsOutOfRange && !doDamageDone)
                {
                    if (sourceModule != null)
                    {
                        ShootAtDamageDealer.DoDamageFromModule(sourceModule, target.gameObject, decidedResult, decidedDamage);
                        RisingText.FireAndForget(target.gameObject, 
                                SOLRETOR.PlaymakerAction.DoDamage.DecidedResultToString(decidedResult, decidedDamage), 
                                Color.red, 
                                RisingText.Space.World);
                        doDamageDone = true;
                    }
                    // Checked separately from the module branch, so a beam with both sources
                    // applies both. Crew damage takes one point from the first of Crewmember,
                    // ModuleData or Door found on the target.
                    if (sourceCrew != null)
                    {
                        print("TODO proper damage from crew to other crew and modules");

                        Crewmember targetCrew = target.gameObject.GetComponent<Crewmember>();
                        if (targetCrew != null)
                        {
                            targetCrew.health--;
                        }
                        else
                        {
                            ModuleData targetModule = target.gameObject.GetComponent<ModuleData>();
                            if (targetModule != null)
                            {
                                targetModule.health--;
                            }
                            else
                            {
                                Door targetDoor = target.gameObject.GetComponent<Door>();
                                if (targetDoor != null)
                                {
                                    targetDoor.Health--;
                                }
                            }
                        }
                    }
                }

                // The flag is set alongside Destroy, which takes effect at the end of the frame.
                toBeDestroyed = true;
                Destroy(gameObject);
            }
        }
    }
}
