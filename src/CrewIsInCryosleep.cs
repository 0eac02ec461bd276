/*
 * Puts the crewmember assigned to a working cryosleep spot to sleep, and wakes whoever was asleep
 * there when that changes. Each frame it works out who should be asleep: this is null unless a
 * crewmember is assigned and the parent module exists, is healthy and is powered. It compares that
 * with the stored crewmember and calls WakeUp and Sleep only when the two differ.
 */
using UnityEngine;


namespace SOLRETOR
{
    [RequireComponent(typeof(CrewAssignmentSpot))]
    public class CrewIsInCryosleep : MonoBehaviourExtended
    {
        /// <summary>
        /// Crewmember this spot last put to sleep, or null. It is woken when unassigned or when the
        /// module loses health or power.
        /// </summary>
        private Crewmember lastAssignedCrewmember;

        private ModuleData Module => this.GetCachedComponentInParent<ModuleData>();

        private CrewAssignmentSpot AssignmentSpot => this.GetCachedComponent<CrewAssignmentSpot>();

        private void Update()
        {
            this.UpdateData();
        }

        private void UpdateData()
        {
            Crewmember assignedCrewmember = null;
            var hasAssignedCrewmember = this.AssignmentSpot.assignedCrewmember != null;
            if (hasAssignedCrewmember)
            {
                var hasModule = this.Module != null && this.Module.Healthy && this.Module.IsPowered;
                if (hasModule)
                {
                    assignedCrewmember = this.AssignmentSpot.assignedCrewmember;
                }
            }

            // States changed?
            if (this.lastAssignedCrewmember != assignedCrewmember)
            {
                // Wake up old crewmember
                if (this.lastAssignedCrewmember != null)
                    this.lastAssignedCrewmember.WakeUp();

                // Sleep new crewmember
                if (assignedCrewmember != null)
                    assignedCrewmember.Sleep();

                // Store last assigned crewmember
                this.lastAssignedCrewmember = assignedCrewmember;
            }
        }
    }
}
