/*
 * Reads the status of the ModuleData component on the target object into FSM variables, then
 * branches the state machine on it. OnEnter runs Check once and finishes unless everyFrame is set;
 * in that case OnUpdate repeats Check each frame. Each Check sends one event. If the object or its
 * component is missing, it sends noModuleDataEvent. Otherwise it writes the outputs and sends
 * operationalEvent or notOperationalEvent, chosen by the module's IsActuallyWorking.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class GetModuleStatus : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(ModuleData))]
        public FsmOwnerDefault gameObject;

        [UIHint(UIHint.Variable)]
        public FsmBool storeInStorage;

        [UIHint(UIHint.Variable)]
        public FsmBool storeCanStore;

        [UIHint(UIHint.Variable)]
        public FsmBool storeCanScrap;

        [UIHint(UIHint.Variable)]
        [Tooltip("How long it takes in seconds to get the module ready (for next shot, for next scan, etc). 0 means Ready. It depends on operators currently at it and their 'skill operate'")]
        public FsmFloat storeReadyTime;

        [UIHint(UIHint.Variable)]
        [Tooltip("How long it takes in seconds to get the module repaired. 0 means NotBroken. It depends on operators currently at it and their 'skill repair'")]
        public FsmFloat storeRepairTime;

        [UIHint(UIHint.Variable)]
        public FsmString storeStatusString;

        [UIHint(UIHint.Variable)]
        public FsmInt storeOperators;

        [UIHint(UIHint.Variable)]
        public FsmInt storeRepairers;

        [UIHint(UIHint.Variable)]
        [Tooltip("Is there enough power to run this module (currently just a non-damaged scene reactor module presence is enough)")]
        public FsmBool storeIsPowered;

        [UIHint(UIHint.Variable)]
        [Tooltip("Is there at least one operator")]
        public FsmBool storeEnoughOps;

        [UIHint(UIHint.Variable)]
        [Tooltip("Is there at least enough ammo for one shot")]
        public FsmBool storeEnoughAmmo;

        [UIHint(UIHint.Variable)]
        [Tooltip("Is there hp left")]
        public FsmBool storeHealthy;

        public FsmEvent noModuleDataEvent;
        public FsmEvent notOperationalEvent;
        public FsmEvent operationalEvent;

        public bool everyFrame;

        public override void OnEnter()
        {
            Check();
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            Check();
        }

        /// <summary>
        /// Outputs guarded by IsNone are computed only when a variable is bound to them, so their
        /// module calls are skipped when nobody reads the result.
        /// </summary>
        void Check()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            var module = go == null ? null : go.GetComponent<ModuleData>();
            // Returning here leaves every store variable holding the value from its previous run.
            if (go == null || module == null)
            {
                Fsm.Event(noModuleDataEvent);
                return;
            }

            storeInStorage.Value = module.IsPackedForStoring;
            if (!storeCanStore.IsNone)
            {
                // A storage container can never be stored itself. Any other module can be stored
                // only while its owner's storage reports room.
                storeCanStore.Value = module.type != ModuleData.Type.StorageContainer 
                                      && CheckStorage.HasRoom(module.Ownership.GetOwner());
            }

            if (!storeCanScrap.IsNone)
            {
                // Scrapping is allowed unless the global bool named "g scrap disabled" is true.
                storeCanScrap.Value = !FsmVariables.GlobalVariables.GetFsmBool("g scrap disabled").Value;
            }

            storeOperators.Value = module.CurrentOpsCount;
            if (!storeReadyTime.IsNone)
            {
                storeReadyTime.Value = module.CalculateReadyTime();
            }
            // Repairers are counted from the module's repair spots through CrewAssignmentSpot,
            // while operators come straight from a module property.
            storeRepairers.Value = CrewAssignmentSpot.CountCrew(module.repairSpots);
            if (!storeRepairTime.IsNone)
            {
                storeRepairTime.Value = module.CalculateRepairTime();
            }

            storeIsPowered.Value = module.EnoughPower;
            storeEnoughOps.Value = module.EnoughOps;
            storeEnoughAmmo.Value = module.EnoughExplosives;
            storeHealthy.Value = module.Healthy;
            if (!storeStatusString.IsNone)
            {
                storeStatusString.Value = module.GetStatusString();
            }

            // The branch comes last, so every output is already up to date when the next state
            // reads it.
            Fsm.Event(module.IsActuallyWorking ? operationalEvent : notOperationalEvent);
        }
    }
}
