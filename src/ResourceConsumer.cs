// A component that takes resources per second from its owner's stores; it runs itself, or the component beside it drives it (comlpexSetup).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SOLRETOR {
	public class ResourceConsumer : MonoBehaviourExtended {
		// Units per second.
		public float fuelConsumptionSpeed;
		public float organicsConsumptionSpeed;
		public float explosivesConsumptionSpeed;
		public float exoticsConsumptionSpeed;
		public float syntheticsConsumptionSpeed;
		public float metalsConsumptionSpeed;

		/// <summary>Set by a Crewmember or module that calls Consume itself; otherwise Update consumes every frame.</summary>
		public bool comlpexSetup;
		/// <summary>The multiplier of the last Consume, whether it succeeded or not.</summary>
		[NonSerialized]
		public float consumptionMultiplier = 1;

		/// <summary>Multipliers of the consumptions that succeeded since the last clear: what was really consumed.</summary>
		public float ConsumptionMultiplierSum { get; private set; }
		/// <summary>Whether the last Consume could take what was due.</summary>
		public bool RecentDidConsume { get; private set; } = true;

		// Fractions of units consumed but not yet taken from the stores.
		float[] due = new float[6];

		float[] Speeds { get { return new[] { fuelConsumptionSpeed, organicsConsumptionSpeed, explosivesConsumptionSpeed, exoticsConsumptionSpeed, syntheticsConsumptionSpeed, metalsConsumptionSpeed }; } }

		Ownership.Owner Owner { get { return OwnerOf(this); } }

		// Shared with ResourceProducer: the owner of the component's object (or of a parent), the owner's six stores in
		// the order of the speeds, and the info lines of nonzero speeds.
		internal static Ownership.Owner OwnerOf(MonoBehaviourExtended c) {
			var o = c.GetCachedComponent<Ownership>(true) ?? c.GetCachedComponentInParent<Ownership>();
			return o == null ? Ownership.Owner.None : o.GetOwner();
		}

		internal static PlayerResource[] Stores(PlayerData pd) {
			return new[] { pd.Fuel, pd.Organics, pd.Explosives, pd.Exotics, pd.Synthetics, pd.Metals };
		}

		internal static void AddSpeedsToInfoList(List<string> list, float[] speeds, string sign) {
			string[] names = { "fuel", "organics", "explosives", "exotics", "synthetics", "metals" };
			for (int i = 0; i < 6; i++)
				if (speeds[i] != 0) list.Add(string.Format("{0}{1:0.0} {2}/minute", sign, speeds[i] * 60f, names[i]));
		}

		void Update() {
			if (comlpexSetup) return;
			ClearConsumptionMultiplierSum();
			Consume(Time.deltaTime);
		}

		public void ClearConsumptionMultiplierSum() {
			ConsumptionMultiplierSum = 0;
		}

		/// <summary>All or nothing: takes every whole unit now due only if the owner has them all; e.g. 0.5/s over 3 s takes 1 unit, then 2.</summary>
		public bool Consume(float dt, float multiplier = 1) {
			consumptionMultiplier = multiplier;
			float[] speeds = Speeds;
			PlayerData pd = PerFrameCache.FindPlayerData(Owner);
			PlayerResource[] stores = pd == null ? null : Stores(pd);
			int[] take = new int[6];
			for (int i = 0; i < 6; i++) {
				take[i] = Mathf.FloorToInt(due[i] + speeds[i] * dt * multiplier);
				if (take[i] > 0 && (stores == null || stores[i].Total < take[i])) {
					RecentDidConsume = false;
					return false;
				}
			}
			for (int i = 0; i < 6; i++) {
				due[i] += speeds[i] * dt * multiplier - take[i];
				if (take[i] > 0) stores[i].Consume(take[i], null);
			}
			ConsumptionMultiplierSum += multiplier;
			RecentDidConsume = true;
			return true;
		}

		public void AddToInfoList(List<string> list) {
			AddSpeedsToInfoList(list, Speeds, "-");
		}

		/// <summary>
		/// Units per second that the owner's enabled consumers really consumed lately. An empty or null list is
		/// filled with those consumers; a list that holds some sums only them.
		/// </summary>
		public static float SumSpeeds(Ownership.Owner owner, List<ResourceConsumer> list, Func<ResourceConsumer, float> speed) {
			if (list == null) list = new List<ResourceConsumer>();
			if (list.Count == 0) list.AddRange(FindObjectsOfType<ResourceConsumer>().Where(c => c.isActiveAndEnabled && c.Owner == owner));
			return list.Sum(c => speed(c) * c.ConsumptionMultiplierSum);
		}
	}
}
