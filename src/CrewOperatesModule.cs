/*
 * Lets the crewmember at an assignment spot count down the parent module's ready points each
 * frame. The rate is scaled by the crewmember's effective operate skill and by speedMultiplier.
 * Nothing happens unless a crewmember is assigned and the module has ready points, is healthy and
 * is powered.
 */
using System;
using UnityEngine;


namespace SOLRETOR
{
    [RequireComponent(typeof(CrewAssignmentSpot))]
    public class CrewOperatesModule : MonoBehaviourExtended
    {
        /// <summary>
        /// Not serialized, so it starts at 1 and changes only when other code sets it at runtime.
        /// </summary>
        [NonSerialized]
        public float speedMultiplier = 1.0f;


        private ModuleData Module => this.GetCachedComponentInParent<ModuleData>();

        private CrewAssignmentSpot AssignmentSpot => this.GetCachedComponent<CrewAssignmentSpot>();

        private void Update()
        {
            this.UpdateData();
        }

        private void UpdateData()
        {
            var hasAssignedCrewmember = this.AssignmentSpot.assignedCrewmember != null;
            if (hasAssignedCrewmember)
            {
                var hasModule = this.Module != null;
                if (hasModule)
                {
                    var hasModuleReadyPoints = this.Module.HasReadyPoints && this.Module.Healthy && this.Module.IsPowered;
                    if (hasModuleReadyPoints)
                    {
                        var crewmember = this.AssignmentSpot.assignedCrewmember;
                        var readyPoints = this.Module.ReadyPoints;
                        // Example: deltaTime 0.02, operate skill 1.5 and multiplier 1 remove 0.03
                        // points. The result is floored at zero.
                        readyPoints -= Time.deltaTime * crewmember.EffectiveSkillOperate * this.speedMultiplier;
                        if (readyPoints < 0) readyPoints = 0;
                        this.Module.ReadyPoints = readyPoints;
                    }
                }
            }
        }
    }
}
