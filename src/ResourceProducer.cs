// A component that adds resources per second to its owner's stores; it runs itself, or the component beside it drives it (comlpexSetup).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SOLRETOR {
	public class ResourceProducer : MonoBehaviourExtended {
		// Units per second at efficiency 1.
		public float fuelProductionSpeed;
		public float organicsProductionSpeed;
		public float explosivesProductionSpeed;
		public float exoticsProductionSpeed;
		public float syntheticsProductionSpeed;
		public float metalsProductionSpeed;

		/// <summary>Set by a module that calls Produce itself; otherwise Update produces every frame at efficiency 1.</summary>
		public bool comlpexSetup;
		/// <summary>The efficiency of the last Produce: 1 is the plain speed, 0 is idle.</summary>
		[NonSerialized]
		public float productionEfficiency = 1;

		// Fractions of units produced but not yet added to the stores.
		float[] made = new float[6];

		float[] Speeds { get { return new[] { fuelProductionSpeed, organicsProductionSpeed, explosivesProductionSpeed, exoticsProductionSpeed, syntheticsProductionSpeed, metalsProductionSpeed }; } }

		Ownership.Owner Owner { get { return ResourceConsumer.OwnerOf(this); } }

		void Update() {
			if (!comlpexSetup) Produce(Time.deltaTime, 1);
		}

		/// <summary>Adds every whole unit made so far; e.g. 0.2/s at efficiency 1.5 adds 3 units over 10 s.</summary>
		public void Produce(float dt, float efficiency) {
			productionEfficiency = efficiency;
			PlayerData pd = PerFrameCache.FindPlayerData(Owner);
			if (pd == null) return;
			PlayerResource[] stores = ResourceConsumer.Stores(pd);
			float[] speeds = Speeds;
			for (int i = 0; i < 6; i++) {
				made[i] += speeds[i] * dt * efficiency;
				int n = Mathf.FloorToInt(made[i]);
				if (n > 0) {
					stores[i].Add(n, null);
					made[i] -= n;
				}
			}
		}

		public void AddToInfoList(List<string> list) {
			ResourceConsumer.AddSpeedsToInfoList(list, Speeds, "+");
		}

		/// <summary>
		/// Units per second that the owner's enabled producers made lately. An empty or null list is filled with
		/// those producers; a list that holds some sums only them.
		/// </summary>
		public static float SumSpeeds(Ownership.Owner owner, List<ResourceProducer> list, Func<ResourceProducer, float> speed) {
			if (list == null) list = new List<ResourceProducer>();
			if (list.Count == 0) list.AddRange(FindObjectsOfType<ResourceProducer>().Where(p => p.isActiveAndEnabled && p.Owner == owner));
			return list.Sum(p => speed(p) * p.productionEfficiency);
		}
	}
}
