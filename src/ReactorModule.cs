// A reactor module's power source: while its module works, is turned on and has its fuel, it grants up to powerCapacity units a frame.
using UnityEngine;

namespace SOLRETOR {
	[RequireComponent(typeof(ModuleData))]
	public class ReactorModule : MonoBehaviourExtended, IPowerProvider {
		public int powerCapacity;

		int powerProduced;

		public ModuleData Module { get { return GetCachedComponent<ModuleData>(true); } }
		// A reactor without a consumer needs no fuel.
		public ResourceConsumer ResourceConsumer { get { return GetCachedComponent<ResourceConsumer>(true); } }

		/// <summary>Units handed out since the last ResetPower, i.e. this frame.</summary>
		public int PowerProduced { get { return powerProduced; } }

		bool Producing { get { var rc = ResourceConsumer; return Module.IsActuallyWorking && (rc == null || rc.RecentDidConsume); } }

		void OnEnable() {
			if (ResourceConsumer != null) ResourceConsumer.comlpexSetup = true;
		}

		void Update() {
			var rc = ResourceConsumer;
			if (rc == null) return;
			// Burns its fuel only while it runs; a reactor turned off or broken shows no consumption.
			rc.ClearConsumptionMultiplierSum();
			if (Module.IsActuallyWorking)
				rc.Consume(Time.deltaTime);
			else
				rc.consumptionMultiplier = 0;
		}

		public void ResetPower() {
			powerProduced = 0;
		}

		public bool RequestOnePower() {
			if (powerProduced >= powerCapacity || !Producing) return false;
			powerProduced++;
			return true;
		}
	}
}
