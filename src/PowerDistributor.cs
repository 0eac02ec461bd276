// A ship's power grid: every frame it hands its providers' power to the consumers that request it, lowest PowerPriority first.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SOLRETOR {
	public class PowerDistributor : MonoBehaviourExtended {
		/// <summary>Power of the consumers that got all they asked for; units given to one that got too few are wasted.</summary>
		public int LastPowerUsefullyConsumed { get; private set; }
		public List<IPowerProvider> LastPowerProviders { get; private set; } = new List<IPowerProvider>();
		/// <summary>The consumers that requested power in the last frame, in the order they were served.</summary>
		public List<IPowerConsumer> LastPowerConsumers { get; private set; } = new List<IPowerConsumer>();

		void Update() {
			LastPowerProviders.Clear();
			foreach (IPowerProvider p in GetComponentsInChildren<IPowerProvider>()) {
				if (IsStored(p)) continue;
				p.ResetPower();
				LastPowerProviders.Add(p);
			}

			LastPowerConsumers.Clear();
			int useful = 0;
			// OrderBy is stable: equal priorities are served in hierarchy order.
			foreach (IPowerConsumer c in GetComponentsInChildren<IPowerConsumer>().OrderBy(c => c.PowerPriority)) {
				// Those that need nothing are left out.
				if (c.PowerConsumed <= 0) continue;
				if (!c.RequestsPower) {
					c.IsPowered = false;
					continue;
				}
				LastPowerConsumers.Add(c);
				int got = 0;
				while (got < c.PowerConsumed && RequestOnePower()) got++;
				c.IsPowered = got >= c.PowerConsumed;
				if (c.IsPowered) useful += c.PowerConsumed;
			}
			LastPowerUsefullyConsumed = useful;
		}

		bool RequestOnePower() {
			foreach (IPowerProvider p in LastPowerProviders)
				if (p.RequestOnePower()) return true;
			return false;
		}

		// Modules packed into storage stay under the ship but are out of the grid.
		static bool IsStored(IPowerProvider p) {
			var m = ((Component)p).GetComponent<ModuleData>();
			return m != null && m.IsPackedForStoring;
		}
	}
}
