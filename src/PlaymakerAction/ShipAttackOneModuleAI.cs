/*
 * Picks an enemy target for a ship and tells its modules to attack it, either all at once or one
 * at a time with a delay. ChooseTarget gathers the ship's own unpacked modules as attackers and
 * searches shuffled enemy modules for the first-priority type, falling back to any enemy module
 * and then to a random enemy ship. Commands pass the target through a global FSM variable and a
 * "cmd attack" event. With a positive delay the state stays active while OnUpdate commands modules
 * from the front of the list.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Random = UnityEngine.Random;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class ShipAttackOneModuleAI : FsmStateAction {
		[CheckForComponent(typeof(Ship))]
		public FsmOwnerDefault gameObject;
		
		[ObjectType(typeof(ModuleData.Type))]
		public FsmEnum firstPriority;
		public FsmBool lastPriorityIsAny;
		public FsmBool lastPriorityIsShip;
		
		[Tooltip("If 0 then all weapons get the command and shoot at the same time")]
		public FsmFloat delayBetweenCommands;
		
		/// <summary>
		/// Filled by ChooseTarget through its ref parameter and consumed from the front by
		/// OnUpdate.
		/// </summary>
		private List<ModuleData> sourceModules;
		private GameObject target;
		
		float timer;
		
		
		public override void OnEnter() {
			timer = 0f;
			
			var ownerGo = Fsm.GetOwnerDefaultTarget(gameObject);
			
			target = ChooseTarget(ownerGo.GetComponent<Ship>(), (ModuleData.Type)firstPriority.Value, lastPriorityIsAny.Value, lastPriorityIsShip.Value, ref sourceModules);
			
			if (target != null && delayBetweenCommands.Value <= 0) {
				foreach(var module in sourceModules) {
					GiveAttackCmd(module, target);
				}
			}
			
			if (delayBetweenCommands.Value <= 0) Finish();
		}
		
		public override void OnUpdate() {
			// Also ends the state when the target has been destroyed mid-sequence, or when no
			// target was found and the delay is positive.
			if (sourceModules == null || sourceModules.Count <= 0 || target == null) {
				Finish();
				return;
			}
			
			// The timer starts at 0, so the first command goes out on the first update; with a
			// delay of 0.5 the rest follow roughly every half second.
			if (timer <= 0) {
				GiveAttackCmd(sourceModules[0], target);
				sourceModules.RemoveAt(0);
				
				timer = delayBetweenCommands.Value;
			}
			
			timer -= Time.deltaTime;
		}
		
		
		
		public static GameObject ChooseTarget(Ship chooserShip, ModuleData.Type firstPriority, bool lastPriorityIsAny, bool lastPriorityIsShip, ref List<ModuleData> sourceModules) {
			if (chooserShip == null) return null;
			var chooserOwnership = chooserShip.Ownership;
			if (chooserOwnership == null) return null;
			
			var chooserOwner = chooserOwnership.GetOwner();
			var enemy = Ownership.GetOpposite(chooserOwner);
			
			var chooserShipTr = chooserShip.transform;
			
			sourceModules = PerFrameCache.FindModules(m => {
				if (m == null) return false;
				if (m.transform.IsChildOf(chooserShipTr) == false) return false;
				if (m.Ownership.GetOwner() != chooserOwner) return false;
				if (m.IsPackedForStoring) return false;
				return true;
			});
			
			var enemyModules = PerFrameCache.FindModules(m => {
				if (m == null) return false;
				if (m.Ownership.GetOwner() != enemy) return false;
				if (m.IsPackedForStoring) return false;
				return true;
			});
			
			if (sourceModules.Count <= 0 || enemyModules.Count <= 0) {
				return null; // nothing to do
			}
			
			
			GameObject target = null;
			
			// Shuffling makes Find below return a random matching module, and makes
			// enemyModules[0] a random fallback.
			SolretorUtil.Shuffle(enemyModules);
			
			ModuleData enemyModule;
			
			enemyModule = enemyModules.Find(m => m.type == firstPriority);
			if (enemyModule != null) target = enemyModule.gameObject;
			
			if (target == null && lastPriorityIsAny && enemyModules.Count > 0) {
				target = enemyModules[0].gameObject;
			}
			
			if (target == null && lastPriorityIsShip) {
				var enemyShips = PerFrameCache.FindShips(enemy);
				if (enemyShips.Count > 0) {
					var ship = enemyShips[Random.Range(0, enemyShips.Count)];
					if(ship != null) target = ship.gameObject;
				}
			}
			
			return target;
		}
		
		
		static void GiveAttackCmd(ModuleData module, GameObject target) {
			// The target is stored in the global before the event is sent, since the receiving FSM
			// reads it from there.
			FsmVariables.GlobalVariables.GetFsmGameObject("cmd target GO").Value = target;
			var fsm = module.Fsm;
			if (fsm != null) fsm.SendEvent("cmd attack");
		}
		
	}
}
