/*
 * Performs one chosen command on a ship each time its state is entered, then finishes at once. The
 * ship is either the local player's ship or the Ship on the owner object; if neither is found
 * nothing happens. Each command selects modules or crew through PerFrameCache predicates limited
 * to objects under the ship's transform, changes them, and can write a line to the starmap log.
 * Crew dispatch pairs the most skilled idle crew with weapons first, then with other modules by
 * power priority.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using SOLRETOR.UI;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class ShipAction : FsmStateAction {
		[CheckForComponent(typeof(Ship))]
		public FsmOwnerDefault gameObject;
		/// <summary>
		/// When true, the gameObject field is ignored and the ship comes from the local player's
		/// data.
		/// </summary>
		public FsmBool autoUsePlayerShip;
		
		[ObjectType(typeof(Action))]
		public FsmEnum action;
		
		/// <summary>
		/// When true, a command that runs adds a line to StarmapLogPanelUI.
		/// </summary>
		public FsmBool addToLog;
		
		
		public enum Action {
			None,
			ReloadShield,
			DeplateShield,
			TurnWeaponsToShipDirection,
			TurnAllModulesOn,
			TurnAllModulesOff,
			TurnAllModuleAutoOn,
			TurnAllModuleAutoOff,
			SendIdleCrewToModules
		}
		
		
		public override void OnEnter () {
			DoIt();
			Finish();
		}
		
		
		void DoIt() {
			Ship ship = null;
			if (autoUsePlayerShip.Value) {
				var pd = PerFrameCache.FindPlayerData(Ownership.Owner.Me);
				if (pd != null) ship = pd.Ship;
			} else {
				var ownerGo = Fsm.GetOwnerDefaultTarget(gameObject);
				if (ownerGo != null) {
					ship = ownerGo.GetComponent<Ship>();
				}
			}
			if(ship == null) return;
			
			// None matches no case and does nothing.
			switch((Action)action.Value) {
				case Action.ReloadShield:
					// The shield and its log line are only touched when the shield is below
					// maximum, so a full shield produces no message.
					if (ship.shield != null && ship.shield.ShieldPoints < ship.MaxShieldPoints) {
						ship.shield.ShieldPoints = ship.MaxShieldPoints;
						if (addToLog.Value) {
							StarmapLogPanelUI.AddLine(StarmapLogPanelUI.MsgType.Normal, "Shield regenerated");
						}
					}
					break;
					
				case Action.DeplateShield:
					if (ship.shield != null && ship.shield.ShieldPoints > 0) {
						ship.shield.ShieldPoints = 0;
						if (addToLog.Value) {
							StarmapLogPanelUI.AddLine(StarmapLogPanelUI.MsgType.Normal, "Shield deplated");
						}
					}
					break;
					
				case Action.TurnWeaponsToShipDirection:
					TurnWeaponsToShipDirection(ship.transform);
					if (addToLog.Value) {
						StarmapLogPanelUI.AddLine(StarmapLogPanelUI.MsgType.Normal, "Weapons pointing at default direction");
					}
					break;
				
				case Action.TurnAllModulesOn:
					SetAllModulesOn(ship, true);
					if (addToLog.Value) {
						StarmapLogPanelUI.AddLine(StarmapLogPanelUI.MsgType.Normal, "All modules turned on");
					}
					break;
				
				case Action.TurnAllModulesOff:
					SetAllModulesOn(ship, false);
					if (addToLog.Value) {
						StarmapLogPanelUI.AddLine(StarmapLogPanelUI.MsgType.Normal, "All modules turned off");
					}
					break;
				
				case Action.TurnAllModuleAutoOn:
					SetAllModuleAutoOn(ship, true);
					if (addToLog.Value) {
						StarmapLogPanelUI.AddLine(StarmapLogPanelUI.MsgType.Normal, "Automatic operations turned on for all modules");
					}
					break;
				
				case Action.TurnAllModuleAutoOff:
					SetAllModuleAutoOn(ship, false);
					if (addToLog.Value) {
						StarmapLogPanelUI.AddLine(StarmapLogPanelUI.MsgType.Normal, "Automatic operations turned off for all modules");
					}
					break;
					
				case Action.SendIdleCrewToModules:
					SendIdleCrewToModules(ship);
					if (addToLog.Value) {
						StarmapLogPanelUI.AddLine(StarmapLogPanelUI.MsgType.Normal, "Sending idle crew modules");
					}
					break;
				
			}
		}
		
		void TurnWeaponsToShipDirection(Transform ownerTransform) {
			var shipOrientation = ownerTransform.rotation;
			
			// Packed modules are left alone, as are weapons on other ships.
			var weapons = PerFrameCache.FindModules(m => {
				if (m == null) return false;
				if (m.type != ModuleData.Type.Weapon) return false;
				if (m.transform.IsChildOf(ownerTransform) == false) return false;
				if (m.IsPackedForStoring) return false;
				return true;
			});
			
			foreach(var m in weapons) {
				var fsm = m.Fsm;
				if (fsm != null) {
					// Each weapon's FSM exposes its turret object as the "rotating turret"
					// variable; aligning that object with the ship's rotation resets the aim.
					var fsmGoVar = fsm.FsmVariables.GetFsmGameObject("rotating turret");
					if (fsmGoVar != null) {
						fsmGoVar.Value.transform.rotation = shipOrientation;
					}
				}
			}
		}
		
		void SetAllModulesOn(Ship ship, bool on) {
			var modules = PerFrameCache.FindModules(m => {
				if (m == null) return false;
				if (m.IsPackedForStoring) return false;
				if (m.UsesTurnedOn == false) return false;
				// Modules already in the requested state are filtered out, so only real changes
				// are made.
				if (m.turnedOn == on) return false;
				if (m.transform.IsChildOf(ship.transform) == false) return false;
				return true;
			});
			
			foreach(var m in modules) {
				m.turnedOn = on;
			}
		}
		
		void SetAllModuleAutoOn(Ship ship, bool on) {
			var modules = PerFrameCache.FindModules(m => {
				if (m == null) return false;
				if (m.IsPackedForStoring) return false;
				if (m.UsesAutoOn == false) return false;
				if (m.autoOn == on) return false;
				if (m.transform.IsChildOf(ship.transform) == false) return false;
				return true;
			});
			
			foreach(var m in modules) {
				m.autoOn = on;
			}
		}
		
		
		void SendIdleCrewToModules(Ship ship) {
			var shipOwner = ship.Ownership.GetOwner();
			
			var crew = (List<Crewmember>)PerFrameCache.FindCrewmembers(c => {
				if (c == null) return false;
				if (c.Ownership.GetOwner() != shipOwner) return false;
				if (c.transform.IsChildOf(ship.transform) == false) return false;
				// Crew that are moving count as available, along with idle crew.
				if (c.CurrentAction != "Idle" && c.CurrentAction != "Move") return false;
				return true;
			});
			if ((crew.Count) == 0) return;
			
			var modulesThatNeedCA = PerFrameCache.FindModules(m => {
				if(m == null) return false;
				if (m.Ownership.GetOwner() != shipOwner) return false;
				if (m.transform.IsChildOf(ship.transform) == false) return false;
				if (m.IsPackedForStoring) return false;
				if (m.EnoughOps) return false;
				return true;
			});
			if ((modulesThatNeedCA.Count) == 0) return;
			
			
			// Negating the comparison sorts by descending operate skill, so the best operators are
			// handed out first.
			crew.Sort((a, b) => -a.skillOperate.CompareTo(b.skillOperate));
			modulesThatNeedCA.Sort((a, b) => {
				// Weapons get -1000 so they sort ahead of everything else, then by ascending
				// powerPriority; e.g. a weapon with priority 3 scores -997 and comes before a
				// non-weapon with priority 1, which scores 1.
				var av = (a.type == ModuleData.Type.Weapon ? -1000 : 0) + a.powerPriority;
				var bv = (b.type == ModuleData.Type.Weapon ? -1000 : 0) + b.powerPriority;
				return av.CompareTo(bv);
			});
			
			// ic is shared across modules, so each crew member is sent once; with 3 crew and two
			// modules each missing 2 operators, the first module gets the top two and the second
			// gets the third.
			for (int im=0, ic=0 ; im < modulesThatNeedCA.Count ; im++) {
				var reqCA = modulesThatNeedCA[im].operatorSpots.Length - modulesThatNeedCA[im].CurrentOpsCount;
				for(; reqCA > 0 ; reqCA--) {
					// Once crew run out the remaining modules get nobody; the outer loop still
					// runs but assigns nothing.
					if (ic >= crew.Count) break;
					crew[ic].Operate(modulesThatNeedCA[im]);
					ic++;
				}
			}
		}
	}
}
