/*
 * Drives a module that turns consumed resources into produced ones. Each frame, while the module
 * is working and the consumer manages to consume for the elapsed time, the producer produces with
 * an efficiency equal to the operators' skill sum divided by the number of operator spots.
 */
using UnityEngine;

// Required by the game
namespace SOLRETOR
{
    // Attached to a module GameObject
    [RequireComponent(typeof(ModuleData))]
    [RequireComponent(typeof(ResourceConsumer))]
    [RequireComponent(typeof(ResourceProducer))]
    public class MaterialsConverterModule : MonoBehaviourExtended
    {
        ModuleData Module
        {
            get
            {
                return GetCachedComponent<ModuleData>(true);
            }
        }

        public ResourceConsumer ResourceConsumer
        {
            get
            {
                return GetCachedComponent<ResourceConsumer>(true);
             }
        }
        public ResourceProducer ResourceProducer
        {
            get
            {
                return GetCachedComponent<ResourceProducer>(true);
            }
        }            

        void OnEnable()
        {
            ResourceConsumer.comlpexSetup = true;
            ResourceProducer.comlpexSetup = true;
        }

        void Update()
        {
            // The multiplier sum is cleared every frame before any consumption.
            ResourceConsumer.ClearConsumptionMultiplierSum();
            if(Module.IsWorking) {
                if(ResourceConsumer.Consume(Time.deltaTime)) {
                    // Example: a skill sum of 6 over 3 operator spots gives an efficiency of 2.
                    ResourceProducer.Produce(Time.deltaTime, Module.CurrentOpsSkillSum/Module.operatorSpots.Length);
                }
            } else {
                // An idle module reports zero consumption and zero production efficiency.
                ResourceConsumer.consumptionMultiplier = 0;
                ResourceProducer.productionEfficiency = 0;
            }
        }
    }
}
