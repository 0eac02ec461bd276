/*
 * Heals the crewmember assigned to a medbay spot by one hit point each time a timer reaches the
 * medbay's secondsPerHp, charging the owner organicsPerHp organics for each point. Each frame,
 * Update does work only when a crewmember is assigned and the parent module exists, is healthy and
 * is powered. EnoughResources decides whether a heal may happen. The spot's assignmentDoneFlag is
 * raised once the crewmember is at full health.
 */
using UnityEngine;


namespace SOLRETOR
{
    [RequireComponent(typeof(CrewAssignmentSpot))]
    public class CrewIsHealed : MonoBehaviourExtended
    {
        /// <summary>
        /// Label passed to Consume along with the organics spent on each healed point.
        /// </summary>
        public string reasonToDisplay = "1 HP healed";

        /// <summary>
        /// Seconds gathered toward the next heal. It only advances while the module works and only
        /// resets after a heal, so a full-health or unfed crewmember lets it grow past the interval
        /// and the next heal fires at once.
        /// </summary>
        private float timer;

        private ModuleData Module => this.GetCachedComponentInParent<ModuleData>();

        private CrewAssignmentSpot AssignmentSpot => this.GetCachedComponent<CrewAssignmentSpot>();

        /// <summary>
        /// True when the owner has at least organicsPerHp organics, or when no player data is found
        /// for the owner, in which case healing is never blocked. Example: organicsPerHp 2 and a
        /// Total of 1 give false.
        /// </summary>
        public bool EnoughResources
        {
            get
            {
                var pd = PerFrameCache.FindPlayerData(this.Module.Ownership.GetOwner());
                if (pd != null)
                {
                    // Enough organics?
                    if (pd.Organics.Total < this.Module.Medbay.organicsPerHp)
                        return false;
                }

                return true;
            }
        }

        private void Update()
        {
            this.UpdateData();
        }

        private void UpdateData()
        {
            var hasAssignedCrewmember = this.AssignmentSpot.assignedCrewmember != null;
            if (hasAssignedCrewmember)
            {
                var hasModule = this.Module != null && this.Module.Healthy && this.Module.IsPowered;
                if (hasModule)
                {
                    if (hasModule)
                    {
                        var crewmember = this.AssignmentSpot.assignedCrewmember;
                        var medbay = this.Module.Medbay;
                        // Should we heal?
                        if (this.timer >= medbay.secondsPerHp)
                        {
                            var canHeal = crewmember.health < crewmember.maxHealth;

                            // Enough resources?
                            if (canHeal && !this.EnoughResources)
                                canHeal = false;

                            if (canHeal)
                            {
                                // Heal
                                crewmember.health = Mathf.Clamp(crewmember.health + 1, 0, crewmember.maxHealth);

                                // Take resources
                                var pd = PerFrameCache.FindPlayerData(this.Module.Ownership.GetOwner());
                                // With no player data the heal is free.
                                if (pd != null)
                                {
                                    pd.Organics.Consume(medbay.organicsPerHp, this.reasonToDisplay);
                                }

                                // Time
                                this.timer = 0;
                            }
                        }

                        // Recomputed on every frame the module works, so the flag drops again if
                        // the crewmember is hurt while still assigned.
                        this.AssignmentSpot.assignmentDoneFlag = (crewmember.health >= crewmember.maxHealth);
                        // Added after the check, so the first heal waits for secondsPerHp of
                        // accumulated frames.
                        this.timer += Time.deltaTime;
                    }
                }
            }
        }
    }
}
