/*
 * Turns a crewmember to face a target and keeps a freshly spawned beam placed between the
 * crewmember's hand and that target on every update. OnEnter resolves the crewmember and
 * instantiates the beam prefab once per state entry. Do then re-aims until the crew is gone, the
 * beam no longer exists (beamDone) or the target variable is empty (targetLost).
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class CrewAttacks : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;

        public FsmFloat angleOffset;
        public FsmGameObject target;
        public FsmEvent targetLost;
        public FsmEvent beamDone;
        public FsmGameObject beamPrefab;

        private Crewmember crew;
        private Beam beam;

		public override void OnEnter()
			{
                GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);

                if (go != null)
                {
                    crew = go.GetComponent<Crewmember>();
                    // A new beam is spawned on every entry into the state, so re-entering creates
                    // another instance.
                    GameObject instantiatedBeam = Object.Instantiate(beamPrefab.Value);

                    if (instantiatedBeam != null)
                    {
                        beam = instantiatedBeam.GetComponent<Beam>();  
                    }


                }

                Do();
			}
			
		public override void OnUpdate()
			{
                Do();
			}
			
			private void Do()
			{
                if (crew == null)
                {
                    Finish(); return;
                }

                // A destroyed Unity object compares equal to null, so the beam ending its own life
                // is what raises beamDone.
                if (beam == null)
                {
                    Fsm.Event(beamDone);
                    return;
                }

                GameObject crewTarget = target.Value;
                
                if (crewTarget == null)
                {
                    Fsm.Event(targetLost); return;
                }

                Vector2 crewPos = crew.transform.position;
                Vector2 targetPos = crewTarget.transform.position;
                Vector2 aim = (targetPos - crewPos).normalized;
                // Atan2 gives the world angle of the aim vector in degrees; a target straight
                // above gives 90, and with an angleOffset of -90 the final rotation is 0.
                float angle = Mathf.Atan2(aim.y, aim.x) * Mathf.Rad2Deg + angleOffset.Value;   
                crew.transform.rotation = Quaternion.Euler(0, 0, angle);

                beam.sourceCrew = crew;
                // Falls back to the crew's own position when no hand transform is set.
                beam.transform.position = crew.handTransform != null ? (Vector2)(crew.handTransform.position): crewPos;
                beam.target = crewTarget.transform;
			}
    }
}
