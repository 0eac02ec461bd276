/*
 * Runs this module's ResourceProducer each frame while the module is working, and sets its
 * efficiency to zero otherwise.
 */
using UnityEngine;
using QuikGraph;

namespace SOLRETOR
{
    [RequireComponent(typeof(ResourceProducer))]
    [RequireComponent(typeof(ModuleData))]
    public class OrganicsGenModule : MonoBehaviourExtended
    {
        private void OnEnable()
        {
            // Enabling the component switches the producer's comlpexSetup flag on.
            ResourceProducer.comlpexSetup = true;
        }

        private ModuleData Module
        {
            get
            {
                return this.GetCachedComponent<ModuleData>(true);
            }
        }

        public ResourceProducer ResourceProducer
        {
            get
            {
                return this.GetCachedComponent<ResourceProducer>(true);
            }
        }

        private void Update()
        {
            if (Module.IsWorking)
            {
                // Efficiency is the average operator skill, so a skill sum of 6 over 3 operator
                // spots passes 2.
                ResourceProducer.Produce(Time.deltaTime, Module.CurrentOpsSkillSum / Module.operatorSpots.Length);
            }
            else
            {
                ResourceProducer.productionEfficiency = 0;
            }
        }
    }
}
