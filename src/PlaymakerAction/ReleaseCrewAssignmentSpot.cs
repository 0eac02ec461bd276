/*
 * Clears the crewmember assigned to a spot and passes the freed crewmember's GameObject out
 * through storeAssignedCrew. The stored value is null when the spot was empty.
 */
using HutongGames.PlayMaker;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Removes a crewmember on an assigment spot")]
    public class ReleaseCrewAssignmentSpot : FsmStateAction
    {
        [Tooltip("It has to have CrewAssignmentSpot on it or it won't work")]
        public FsmGameObject targetSpot;

        [UIHint(UIHint.Variable)]
        public FsmGameObject storeAssignedCrew;
        public FsmEvent notValidEvent;

        public override void OnEnter()
        {
            // With no target the action just finishes: no event is sent and storeAssignedCrew is
            // left unchanged.
            if (this.targetSpot.Value != null)
            {
                CrewAssignmentSpot spot = this.targetSpot.Value.GetComponent<CrewAssignmentSpot>();
                if (spot != null)
                {
                    this.storeAssignedCrew.Value = spot.assignedCrewmember != null ? spot.assignedCrewmember.gameObject : null;
                    spot.assignedCrewmember = null;
                }
                else
                {
                    // A target without a CrewAssignmentSpot sends notValidEvent before finishing.
                    this.Fsm.Event(this.notValidEvent);
                }
            }

            this.Finish();
        }
    }
}
