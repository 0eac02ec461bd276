/*
 * Turns a ship into loot when its state is entered. Candidate modules under the ship are chosen by
 * type, their containers are emptied into resource totals, and those totals plus the ship's own
 * loot values are added to whichever output variables are set. A random number of the candidates
 * are then detached from the ship and returned through storeModuleInstances. When moduleCounts is
 * empty no modules are collected, so only the ship's loot values are added and nothing is
 * detached.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;
using Random = UnityEngine.Random;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class ShipLeavesLoot : FsmStateAction {
		
		[Tooltip("This must be the root of the intview ship")]
		[RequiredField]
		public FsmOwnerDefault gameObject;
		
		/// <summary>
		/// Each run picks one entry at random, so repeated values weight the outcome; e.g.
		/// {0,0,1,2} leaves no module half the time and one or two a quarter of the time each.
		/// </summary>
		[Tooltip("How many modules to get. It's an array for making probability distribution")]
		[RequiredField]
		[ArrayEditor(VariableType.Int)]
		public FsmArray moduleCounts;
		
		[ObjectType(typeof(ModuleData.Type))]
		public FsmEnum filterModulesByType;
		
		[UIHint(UIHint.Variable)]
		[ArrayEditor(VariableType.GameObject, "", 0, 0, 65536)]
		public FsmArray storeModuleInstances;
		
		[UIHint(UIHint.Variable)]
		public FsmInt updateLootCredits;
		[UIHint(UIHint.Variable)]
		public FsmInt updateLootFuel;
		[UIHint(UIHint.Variable)]
		public FsmInt updateLootOrganics;
		[UIHint(UIHint.Variable)]
		public FsmInt updateLootExplosives;
		[UIHint(UIHint.Variable)]
		public FsmInt updateLootExotics;
		[UIHint(UIHint.Variable)]
		public FsmInt updateLootSynthetics;
		[UIHint(UIHint.Variable)]
		public FsmInt updateLootMetals;
		
		
		public override void OnEnter() {
			Finish();
			DoIt();
		}
		
		
		void DoIt() {
			var shipGo = Fsm.GetOwnerDefaultTarget(gameObject);
			
			IList<ModuleData> modules = null;
			int moduleCount = 0;
			if (moduleCounts.Length > 0) {
				modules = PerFrameCache.FindModules(m => {
					// A type of None, or a null filter, means all types are allowed. Storage
					// containers are never looted as modules.
					var typeOk = filterModulesByType == null || ((ModuleData.Type)filterModulesByType.Value) == ModuleData.Type.None || m.type == (ModuleData.Type?)filterModulesByType.Value;
					if (typeOk == false) return false;
					
					if (m.type == ModuleData.Type.StorageContainer) return false;
					
					if (m.transform.IsChildOf(shipGo.transform) == false) return false;
					
					return true;
				});
				var counts = moduleCounts.intValues;
				moduleCount = counts.Length > 0 ? counts[Random.Range(0, counts.Length)] : 0;
				// The pick is capped at the number of candidates, so fewer modules than requested
				// may be left.
				moduleCount = Mathf.Clamp(moduleCount, 0, modules.Count);
			}
			
			int lootFuel = 0, lootOrganics = 0, lootExplosives = 0, lootExotics = 0, lootSynthetics = 0, lootMetals = 0;
			// Every candidate's container is drained, not only the modules that get detached.
			if (modules != null) {
				foreach (var m in modules) {
					var container = m.Container;
					if (container != null) {
						lootFuel += container.Fuel;
						lootOrganics += container.Organics;
						lootExplosives += container.Explosives;
						lootExotics += container.Exotics;
						lootSynthetics += container.Synthetics;
						lootMetals += container.Metals;
						
						container.Fuel = 0;
						container.Organics = 0;
						container.Explosives = 0;
						container.Exotics = 0;
						container.Synthetics = 0;
						container.Metals = 0;
					}
				}
			}
			
			var ship = shipGo.GetComponent<Ship>();
			
			// Values are added to the variables, so they accumulate across runs; variables left
			// unset are skipped.
			if (updateLootCredits.IsNone == false) updateLootCredits.Value += ship.lootCredits;
			if (updateLootFuel.IsNone == false) updateLootFuel.Value += ship.lootFuel + lootFuel;
			if (updateLootOrganics.IsNone == false) updateLootOrganics.Value += ship.lootOrganics + lootOrganics;
			if (updateLootExplosives.IsNone == false) updateLootExplosives.Value += ship.lootExplosives + lootExplosives;
			if (updateLootExotics.IsNone == false) updateLootExotics.Value += ship.lootExotics + lootExotics;
			if (updateLootSynthetics.IsNone == false) updateLootSynthetics.Value += ship.lootSynthetics + lootSynthetics;
			if (updateLootMetals.IsNone == false) updateLootMetals.Value += ship.lootMetals + lootMetals;
			
			var storeGoList = new List<GameObject>();
			if (modules != null) {
				for (int i=0 ; i<moduleCount ; i++) {
					int tryCount = 100;
					ModuleData module = null;
					// Random picks repeat until an unused module turns up, within a fixed number
					// of attempts, so no module is detached twice.
					do {
						module = modules[Random.Range(0, modules.Count)];
						if (storeGoList.Contains(module.gameObject) == false) break;
					}while(tryCount-- > 0);
					if (tryCount <= 0) {
						Debug.LogError("Possible coding error in ShipLeavesLoot. Decided that ship leaves behind " + moduleCount + " modules, but couldn't identify unique module");
						// The error is logged and this slot is skipped, leaving fewer modules in
						// the output.
						continue;
					}
					
					DetachModule(module);
					
					storeGoList.Add(module.gameObject);
				}
			}
			
			if (storeModuleInstances.IsNone == false) {
				storeModuleInstances.Values = storeGoList.ToArray();
			}
		}
		
		static void DetachModule(ModuleData module) {
			// Crew assignments are cleared first so no crewmember stays tied to a spot on a module
			// that leaves the ship.
			foreach(var spot in module.operatorSpots) spot.assignedCrewmember = null;
			foreach(var spot in module.repairSpots) spot.assignedCrewmember = null;
			
			var fsm = module.Fsm;
			if (fsm != null) fsm.SendEvent("cmd stopmodule");
			
			// Unparenting takes the module out of the ship hierarchy, and it is then parked at a
			// distant fixed position with default rotation.
			module.transform.SetParent(null);
			module.transform.position = new Vector3(10000f, 0, 0);
			module.transform.rotation = Quaternion.identity;
		}
		
	}
}
