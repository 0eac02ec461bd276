/*
 * Each frame, writes the module's hit bonus as its current crew count times
 * toHitPercentAddPerCrew.
 */
using UnityEngine;

namespace SOLRETOR
{
    [RequireComponent(typeof(ModuleData))]
    public class BridgeModule : MonoBehaviourExtended
    {
        public int toHitPercentAddPerCrew;

        private ModuleData Module
        {
            get { return GetCachedComponent<ModuleData>(isStatic: true); }
        }

        public int ActualAccuracyPercent
        {
            get
            {
                return Module.CurrentOpsCount * toHitPercentAddPerCrew;
            }
        }

        private void Update()
        {
            // For example, 3 operators at 5 per crew set toHitPercentAdd to 15.
            Module.toHitPercentAdd = ActualAccuracyPercent;
        }
    }
}
