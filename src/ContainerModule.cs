/*
 * Holds six integer resource stocks for a ship module (fuel, organics, explosives, exotics,
 * synthetics, metals), each with a cap, an optional bar sprite and a leak rate. Each frame, Update
 * scales each bar to its fill ratio. While the module is not Healthy, it drains leaking stocks one
 * unit at a time and records the leak reason on the owner's matching PlayerResource. The static
 * GiveOrTake and Sum spread a change across, or total, all modules matching a predicate, using
 * per-resource delegates; PlayerResource is built on them. Save and Load keep only the six counts,
 * in one ES2 file per prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SOLRETOR
{
	[RequireComponent(typeof(ModuleData))]
	public class ContainerModule : MonoBehaviourExtended, ILoadSave
	{
		[Space]
		public int Fuel;
		public int MaxFuel;
		public SpriteRenderer fuelVisualizer;

		/// <summary>
		/// Leak rate, in timer units per second. DoLeak adds it to the matching timer and removes
		/// one unit each time the timer reaches 1.
		/// </summary>
		public float fuelLeakSpeed;
		public string fuelLeakDisplayReason = "fuel leak";

		[Space]
		public int Organics;
		public int MaxOrganics;
		public SpriteRenderer organicsVisualizer;

		public float organicsLeakSpeed;
		public string organicsLeakDisplayReason = "organics leak";

		[Space]
		public int Explosives;
		public int MaxExplosives;
		public SpriteRenderer explosivesVisualizer;

		public float explosivesLeakSpeed;
		public string explosivesLeakDisplayReason = "explosives leak";

		[Space]
		public int Exotics;
		public int MaxExotics;
		public SpriteRenderer exoticsVisualizer;

		public float exoticsLeakSpeed;
		public string exoticsLeakDisplayReason = "exotics leak";

		[Space]
		public int Synthetics;
		public int MaxSynthetics;
		public SpriteRenderer syntheticsVisualizer;

		public float syntheticsLeakSpeed;
		public string syntheticsLeakDisplayReason = "synthetics leak";

		[Space]
		public int Metals;
		public int MaxMetals;
		public SpriteRenderer metalsVisualizer;

		public float metalsLeakSpeed;
		public string metalsLeakDisplayReason = "metals leak";

		/// <summary>
		/// Per-resource leak accumulators. They are not saved, so leak progress starts from zero
		/// after a load.
		/// </summary>
		float fuelLeakTimer;
		float organicsLeakTimer;
		float explosivesLeakTimer;
		float exoticsLeakTimer;
		float syntheticsLeakTimer;
		float metalsLeakTimer;

		/// <summary>
		/// RequireComponent keeps a ModuleData on the same object for this lookup.
		/// </summary>
		public ModuleData Module { get { return GetCachedComponent<ModuleData>(true); } }

		public bool SomethingIsLeaking { get { return FuelIsLeaking || OrganicsIsLeaking || ExplosivesIsLeaking || ExoticsIsLeaking || SyntheticsIsLeaking || MetalsIsLeaking; } }
		/// <summary>
		/// A stock leaks only if it is non-zero, its leak speed is non-zero and the module is not
		/// Healthy. A negative count (a debt) also counts as non-zero here, but DoLeak never takes
		/// below 0.
		/// </summary>
		public bool FuelIsLeaking { get { return Fuel != 0 && fuelLeakSpeed != 0 && !Module.Healthy; } }
		public bool OrganicsIsLeaking { get { return Organics != 0 && organicsLeakSpeed != 0 && !Module.Healthy; } }
		public bool ExplosivesIsLeaking { get { return Explosives != 0 && explosivesLeakSpeed != 0 && !Module.Healthy; } }
		public bool ExoticsIsLeaking { get { return Exotics != 0 && exoticsLeakSpeed != 0 && !Module.Healthy; } }
		public bool SyntheticsIsLeaking { get { return Synthetics != 0 && syntheticsLeakSpeed != 0 && !Module.Healthy; } }
		public bool MetalsIsLeaking { get { return Metals != 0 && metalsLeakSpeed != 0 && !Module.Healthy; } }

		/// <summary>
		/// Adds a single unit only while the stock is below its cap, and reports whether it did. A
		/// count already above the cap is left as it is.
		/// </summary>
		static bool AddOne(ref int resource, int maxResource)
		{
			if (resource < maxResource)
			{
				resource += 1;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Each resource's field is passed by ref so the shared helpers change the field itself.
		/// PlayerResource uses these wrappers as its add-one and take-one delegates.
		/// </summary>
		public bool AddOneFuel() { return AddOne(ref Fuel, MaxFuel); }

		public bool AddOneOrganics() { return AddOne(ref Organics, MaxOrganics); }

		public bool AddOneExplosives() { return AddOne(ref Explosives, MaxExplosives); }

		public bool AddOneExotics() { return AddOne(ref Exotics, MaxExotics); }

		public bool AddOneSynthetics() { return AddOne(ref Synthetics, MaxSynthetics); }

		public bool AddOneMetals() { return AddOne(ref Metals, MaxMetals); }

		/// <summary>
		/// Takes a unit only from a positive stock, so a count never drops below 0 this way, and a
		/// debt can't be taken from.
		/// </summary>
		static bool TakeOne(ref int resource)
		{
			if (resource > 0)
			{
				resource -= 1;
				return true;
			}
			else
				return false;
		}

		public bool TakeOneFuel() { return TakeOne(ref Fuel); }

		public bool TakeOneOrganics() { return TakeOne(ref Organics); }

		public bool TakeOneExplosives() { return TakeOne(ref Explosives); }

		public bool TakeOneExotics() { return TakeOne(ref Exotics); }

		public bool TakeOneSynthetics() { return TakeOne(ref Synthetics); }

		public bool TakeOneMetals() { return TakeOne(ref Metals); }

		/// <summary>
		/// Scales the bar on x only, clamped to 0..1, and a zero cap shows a full bar. Example: 30
		/// of 120 gives 0.25, and 150 of 120 gives 1.
		/// </summary>
		static void DoVisualizer(SpriteRenderer visualizer, float resource, float maxResource)
		{
			if (visualizer != null)
			{
				float visual = Mathf.Approximately(maxResource, 0) ? 1 : Mathf.Clamp01(resource / maxResource);
				visualizer.transform.localScale = new Vector3(visual, 1, 1);
			}
		}

		/// <summary>
		/// The timer is checked before it is incremented, and it resets to 0, so any overshoot is
		/// dropped. Example: at speed 2 and 60 fps it gains 1/30 per frame and loses a unit about
		/// every 31 frames. The timer still resets when the stock is empty.
		/// </summary>
		static void DoLeak(ref int resource, ref float leakTimer, float leakSpeed, PlayerResource playerResource, string leakDisplayReason)
		{
			if(leakTimer >= 1)
			{
				if (resource > 0)
				{
					resource -= 1;
					// Only a reason is recorded; the unit removed here already lowers the
					// resource's summed InContainers.
					if (playerResource != null) playerResource.changeReasons.Add(leakDisplayReason);
				}
				leakTimer = 0;
			}

			leakTimer += Time.deltaTime * leakSpeed;
		}

		void Update()
		{
			DoVisualizer(fuelVisualizer, Fuel, MaxFuel);
			DoVisualizer(organicsVisualizer, Organics, MaxOrganics);
			DoVisualizer(explosivesVisualizer, Explosives, MaxExplosives);
			DoVisualizer(exoticsVisualizer, Exotics, MaxExotics);
			DoVisualizer(syntheticsVisualizer, Synthetics, MaxSynthetics);
			DoVisualizer(metalsVisualizer, Metals, MaxMetals);

			// PlayerData is needed only to record reasons. Without it, leaks still happen but are
			// not recorded.
			PlayerData playerData = (Module == null) ? null : PerFrameCache.FindPlayerData(Module.Ownership.GetOwner());

			// The combined check lets frames with no leak skip all six tests.
			if (SomethingIsLeaking)
			{
				if (FuelIsLeaking)
					DoLeak(ref Fuel, ref fuelLeakTimer, fuelLeakSpeed, (playerData != null) ? playerData.Fuel : null, fuelLeakDisplayReason);

				if (OrganicsIsLeaking)
					DoLeak(ref Organics, ref organicsLeakTimer, organicsLeakSpeed, (playerData != null) ? playerData.Organics : null, organicsLeakDisplayReason);

				if (ExplosivesIsLeaking)
					DoLeak(ref Explosives, ref explosivesLeakTimer, explosivesLeakSpeed, (playerData != null) ? playerData.Explosives : null, explosivesLeakDisplayReason);

				if (ExoticsIsLeaking)
					DoLeak(ref Exotics, ref exoticsLeakTimer, exoticsLeakSpeed, (playerData != null) ? playerData.Exotics : null, exoticsLeakDisplayReason);

				if (SyntheticsIsLeaking)
					DoLeak(ref Synthetics, ref syntheticsLeakTimer, syntheticsLeakSpeed, (playerData != null) ? playerData.Synthetics : null, syntheticsLeakDisplayReason);

				if (MetalsIsLeaking)
					DoLeak(ref Metals, ref metalsLeakTimer, metalsLeakSpeed, (playerData != null) ? playerData.Metals : null, metalsLeakDisplayReason);
			}
		}

		/// <summary>
		/// A delta of 0 returns before any module search. Otherwise the matching modules'
		/// containers are passed on; the private overload skips null entries.
		/// </summary>
		public static int GiveOrTake(Predicate<ModuleData> match, int delta, Func<ContainerModule, bool> addOne, Func<ContainerModule, bool> takeOne)
		{
			if (delta == 0) return 0;

			List<ModuleData> modules = PerFrameCache.FindModules(match);
			List<ContainerModule> containers = modules.ConvertAll<ContainerModule>(module => module.Container);
			return GiveOrTake(containers, delta, addOne, takeOne);
		}

		/// <summary>Makes an effort to give or take from different conatainers. Invalid containers can be given in the array.</summary>
		/// <returns>0 if everything was given or taken, the positive remainder that didn't fit into full containers, or the negative remainder that couldn't be taken from empty containers.</returns>
		static int GiveOrTake(IList<ContainerModule> containers, int delta, Func<ContainerModule, bool> addOne, Func<ContainerModule, bool> takeOne)
		{
			// Each pass gives at most one unit per container, in the order Shuffle leaves, so
			// units spread across containers instead of filling the first. Passes repeat until
			// delta is used up or a whole pass adds nothing. Example: delta 5, rooms of 1 and 10:
			// 5→3→2→1→0.
			while (delta > 0)
			{
				int oldDelta = delta;
				SolretorUtil.Shuffle(containers);
				foreach (ContainerModule c in containers)
				{
					if (c != null && addOne(c)) delta--;
					if (delta == 0) break;
				}
				if (oldDelta == delta) break; // It's impossible to add more without removing - containers are full.
			}

			// Mirror of the give loop: takes one unit per container per pass, and the negative
			// remainder is what empty containers couldn't supply.
			while (delta < 0)
			{
				int oldDelta = delta;
				SolretorUtil.Shuffle(containers);
				foreach (ContainerModule c in containers)
				{
					if (c != null && takeOne(c)) delta++;
					if (delta == 0) break;
				}
				if (oldDelta == delta) break; // It's impossible to take from containers, because they're empty.
			}

			return delta;
		}

		/// <summary>
		/// Adds get over every matching module, and returns 0 when nothing matches.
		/// </summary>
		public static int Sum(Predicate<ModuleData> match, Func<ContainerModule, int> get)
		{
			List<ModuleData> modules = PerFrameCache.FindModules(match);

			int sum = 0;

			foreach (ModuleData module in modules)
				if (module != null)
					sum += get(module.Container);

			return sum;
		}

		/// <summary>Note. All resources should be saved as signed ints, to allow saving debts from unpleasant time travel mechanics.</summary>
		public virtual bool Save(string filePrefix)
		{
			using (ES2Writer writer = ES2Writer.Create(filePrefix + ".ContainerModule.txt"))
			{
				writer.Write(Fuel, "fuel");
				writer.Write(Organics, "organics");
				writer.Write(Explosives, "explosives");
				writer.Write(Exotics, "exotics");
				writer.Write(Synthetics, "synthetics");
				writer.Write(Metals, "metals");

				writer.Save();
			}

			return true;
		}

		public virtual void Load(string filePrefix, IPrefabFinder pf)
		{
			// Counts come back as stored, including negative debts or values above the cap. AddOne
			// and TakeOne only move them back toward 0..cap.
			using (ES2Reader reader = ES2Reader.Create(filePrefix + ".ContainerModule.txt"))
			{
				Fuel = reader.Read<int>("fuel");
				Organics = reader.Read<int>("organics");
				Explosives = reader.Read<int>("explosives");
				Exotics = reader.Read<int>("exotics");
				Synthetics = reader.Read<int>("synthetics");
				Metals = reader.Read<int>("metals");
			}
		}

		public void Link(GoLinkerParams p)
		{
			// nothing special
		}
	}
}
