/*
 * Repairs the parent module one health point at a time while a crewmember is assigned and the
 * module is below max health; unlike the other crew tasks, it does not check that the module is
 * healthy or powered. The timer fills at deltaTime times the crewmember's effective repair skill,
 * so a point is repaired about every 1/skill seconds. On a ship owned by Me each point costs the
 * per-point resources in the world rules: CheckHasEnoughResources tests them and ConsumeResources
 * takes them. Any other owner, or a module with no Ship parent, repairs for free. Both helpers are
 * public and static and take the player data and rules as arguments.
 */
using UnityEngine;


namespace SOLRETOR
{
    [RequireComponent(typeof(CrewAssignmentSpot))]
    public class CrewRepairsModule : MonoBehaviourExtended
    {
        /// <summary>
        /// Label passed to every Consume call for a repaired point.
        /// </summary>
        public string reasonToDisplay = "1 HP repaired";

        /// <summary>
        /// Repair progress in skill-weighted seconds. A point is repaired once it reaches 1, after
        /// which it resets to zero.
        /// </summary>
        private float timer;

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
                    var hasModuleHealth = this.Module.Health < this.Module.MaxHealth;
                    if (hasModuleHealth)
                    {
                        var crewmember = this.AssignmentSpot.assignedCrewmember;
                        // Example: a repair skill of 2 brings the timer to 1 after about half a
                        // second.
                        var timeToRepair = this.timer >= 1.0f;
                        if (timeToRepair)
                        {
                            var ship = this.GetCachedComponentInParent<Ship>(false);
                            var ownership = ship == null ? null : ship.Ownership;
                            // Only the Me owner pays. An enemy ship, or a module without a Ship
                            // parent or ownership, takes the else branch.
                            if (ownership != null && ownership.GetOwner() == Ownership.Owner.Me)
                            {
                                var pd = (ownership == null) ? null : PerFrameCache.FindPlayerData(ownership.GetOwner());
                                var wr = Space.WorldRules.Instance;

                                // When resources are short the timer is not reset. It keeps
                                // growing, so the repair is retried every frame until the
                                // resources are there.
                                if (CheckHasEnoughResources(pd, wr))
                                {
                                    this.Module.Health = Mathf.Clamp(this.Module.Health + 1, 0, this.Module.MaxHealth);
                                    ConsumeResources(pd, wr, this.reasonToDisplay);

                                    this.timer = 0;
                                }
                            }
                            else
                            {
                                // NPC repair without resources
                                this.Module.Health = Mathf.Clamp(this.Module.Health + 1, 0, this.Module.MaxHealth);
                                this.timer = 0;
                            }
                        }
                        // Added on every frame the module is damaged, after the repair check.
                        this.timer += Time.deltaTime * crewmember.EffectiveSkillRepair;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when either argument is null. Otherwise every resource whose per-point cost
        /// is above zero must be covered by its matching Total, and a cost of zero or less counts
        /// as met. Example: a metals cost of 2 with 1 metal in stock gives false, however plentiful
        /// the other resources are.
        /// </summary>
        public static bool CheckHasEnoughResources(PlayerData pd, Space.WorldRules wr)
        {
            if (pd == null || wr == null)
                return true;

            var fuel = wr.fuelPerRepairHp;
            var organics = wr.organicsPerRepairHp;
            var explosives = wr.explosivesPerRepairHp;
            var exotics = wr.exoticsPerRepairHp;
            var synthetics = wr.syntheticsPerRepairHp;
            var metals = wr.metalsPerRepairHp;

            // Resources for repair for free?
            var resourcesFuelOk = fuel <= 0 ? true : fuel <= pd.Fuel.Total;
            var resourcesOrganicsOk = organics <= 0 ? true : organics <= pd.Organics.Total;
            var resourcesExplosivesOk = explosives <= 0 ? true : explosives <= pd.Explosives.Total;
            var resourcesExoticsOk = exotics <= 0 ? true : exotics <= pd.Exotics.Total;
            var resourcesSynteticsOk = synthetics <= 0 ? true : synthetics <= pd.Synthetics.Total;
            var resourcesMetalsOk = metals <= 0 ? true : metals <= pd.Metals.Total;

            return resourcesFuelOk && resourcesOrganicsOk && resourcesExplosivesOk && resourcesExoticsOk && resourcesSynteticsOk && resourcesMetalsOk;
        }

        /// <summary>
        /// Does nothing if either argument is null. Otherwise it passes each of the six per-point
        /// costs to the matching resource's Consume, including costs of zero or less. The repair
        /// path calls CheckHasEnoughResources first.
        /// </summary>
        public static void ConsumeResources(PlayerData pd, Space.WorldRules wr, string reasonToDisplay)
        {
            if (pd == null || wr == null)
                return;

            pd.Fuel.Consume(wr.fuelPerRepairHp, reasonToDisplay);
            pd.Organics.Consume(wr.organicsPerRepairHp, reasonToDisplay);
            pd.Explosives.Consume(wr.explosivesPerRepairHp, reasonToDisplay);
            pd.Exotics.Consume(wr.exoticsPerRepairHp, reasonToDisplay);
            pd.Synthetics.Consume(wr.syntheticsPerRepairHp, reasonToDisplay);
            pd.Metals.Consume(wr.metalsPerRepairHp, reasonToDisplay);
        }
    }
}
