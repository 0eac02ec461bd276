/*
 * Applies a resolved weapon result to a target object, which it treats as a fighter, a ship or a
 * ship module depending on the components it carries. DoDamageFromModule doubles damage on a
 * critical result and lets shields absorb it unless the source weapon ignores shields. For a
 * module it passes what remains to the module itself, to its crew through DoCrewDamageFromModule,
 * and half to the owning ship, where DoFireSometimes may start a fire. Outcomes are written to the
 * starmap log through Logg, and derived classes inherit the targeting fields and the range check.
 */
using System;
using SOLRETOR.UI;
using UnityEngine;

namespace SOLRETOR {
public abstract class ShootAtDamageDealer : MonoBehaviourExtended {
	public Transform target;
	public PlaymakerAction.DecidedResult decidedResult;
	public bool projectileDoesDamage;
	public ModuleData sourceModule;
	public Crewmember sourceCrew;
	public int decidedDamage;
	// Must be set to true when the object is being destroyed, but still needs to live for a bit
	// due to a callback (e.g. StatFX or AnimationFX), otherwise the callback won't be called at all.
	// So if you set this to true, it's your job to destroy the object later.
	[NonSerialized]
	public bool toBeDestroyed;

	/// <summary>
	/// True only when a target is set and lies more than 200 units from this object; with no target
	/// it counts as in range.
	/// </summary>
	protected bool TargetIsOutOfRange {
		get {
			float range = 200;
			if (target!=null &&
			    Vector3.Distance(target.transform.position, this.transform.position) > range) {
				return true;
			}
			return false;
		}
	}

	// sourceModule can be null
	public static void DoDamageFromModule(ModuleData sourceModule, GameObject targetGO,
	                                      PlaymakerAction.DecidedResult decidedResult, int decidedDamage) {
		// Each lookup tolerates a null target object; with none, every flag below is false and
		// nothing is damaged.
		var targetShip = targetGO==null ? null : targetGO.GetComponent<Ship>();
		var targetFighter = targetGO==null ? null : targetGO.GetComponent<Fighter>();
		var targetModule = targetGO==null ? null : targetGO.GetComponent<ModuleData>();
		bool isTargetFighter = targetFighter != null;
		bool isTargetShip = targetShip != null;
		// A fighter may also carry a ModuleData, so the module case excludes fighters; the
		// if-chains below also check fighter before ship, and ship before module.
		bool isTargetModule = targetModule != null && !isTargetFighter;
		switch (decidedResult) {
		case PlaymakerAction.DecidedResult.Hit:
		case PlaymakerAction.DecidedResult.HullHit:
		case PlaymakerAction.DecidedResult.CritHitDoubleDamage:
			bool isCrit = decidedResult == PlaymakerAction.DecidedResult.CritHitDoubleDamage;
			// Example: decidedDamage 5 with a critical result gives 10, while Hit and HullHit keep
			// 5.
			int moduleDamage = isCrit ? decidedDamage * 2 : decidedDamage;
			// Only a weapon-type source module with ignoresShield bypasses shields; a null source
			// always goes through shields.
			bool sourceModuleIgnoresShields = sourceModule == null ? false :
				sourceModule.type==ModuleData.Type.Weapon && sourceModule.Weapon.ignoresShield;
			if (sourceModuleIgnoresShields) {
				if (isTargetFighter) {
					targetFighter.Module.health = Mathf.Max(targetFighter.Module.health - moduleDamage, 0);
					Logg(string.Format("{0} {1}hit. Damage {2}", targetFighter.Module.displayName, isCrit ? "critical " : string.Empty, moduleDamage));
				} else if (isTargetShip) {
					targetShip.Health = Mathf.Max(targetShip.Health - moduleDamage, 0);
					if (isCrit) {
						Logg(string.Format("Ship critical hit. Damage {0}", moduleDamage));
					}
				} else if (isTargetModule) {
					// A hull hit leaves the module and its crew untouched but still damages the
					// owning ship below.
					if (decidedResult != PlaymakerAction.DecidedResult.HullHit) {
						targetModule.Health = Mathf.Max(targetModule.Health - moduleDamage, 0);
						DoCrewDamageFromModule(sourceModule, targetModule, moduleDamage);
					}
					var ownerShip = targetModule.GetCachedComponentInParent<Ship>();
					if (ownerShip != null) {
						// The ship takes half the damage by integer division, so 7 becomes 3, and
						// its health never drops below zero.
						ownerShip.Health = Mathf.Max(ownerShip.Health - moduleDamage / 2, 0);
						DoFireSometimes(decidedResult, targetModule, ownerShip);
					}
					Logg(string.Format("{0} module {1}hit. Damage {2}.{3}", targetModule.displayName,
					                   isCrit ? "critical " : string.Empty, moduleDamage,
					                   decidedResult == PlaymakerAction.DecidedResult.HullHit ? " (hull hit)" : " (hull and module hit)"));
				}
			} else { // !sourceModuleIgnoresShields
				if (isTargetFighter) {
					// Overbleed is the damage left after the shield, and shield points drop by the
					// full damage, clamped at zero. Example: 10 damage against 4 shield points
					// leaves the shield at 0 and 6 for health; 3 damage against 4 leaves the
					// shield at 1 and an overbleed of -1, so health is untouched.
					int overbleed = moduleDamage;
					if (targetFighter.HasShield) {
						overbleed -= targetFighter.shield.ShieldPoints;
						targetFighter.shield.ShieldPoints = Mathf.Max(targetFighter.shield.ShieldPoints - moduleDamage, 0);
					}
					if (overbleed > 0) {
						targetFighter.Module.health = Mathf.Max(targetFighter.Module.health - overbleed, 0);
					}
				} else if (isTargetShip) {
					// Applies the same shield rule as for fighters to the ship's hull Health.
					int overbleed = moduleDamage;
					if (targetShip.HasShield) {
						overbleed -= targetShip.shield.ShieldPoints;
						targetShip.shield.ShieldPoints = Mathf.Max(targetShip.shield.ShieldPoints - moduleDamage, 0);
					}
					if (overbleed > 0) {
						targetShip.Health = Mathf.Max(targetShip.Health - overbleed, 0);
					}
				} else if (isTargetModule) {
					// The module's owning ship's shield absorbs first, and a module with no owning
					// ship takes the full damage.
					var ownerShip = targetModule.GetCachedComponentInParent<Ship>();
					int overbleed = 0;
					if (ownerShip == null) {
						overbleed = moduleDamage;
					} else {
						overbleed = moduleDamage;
						if (ownerShip.HasShield) {
							overbleed -= ownerShip.shield.ShieldPoints;
							ownerShip.shield.ShieldPoints = Mathf.Max(ownerShip.shield.ShieldPoints - moduleDamage, 0);
						}
					}
					// When the ship's shield absorbs everything, nothing else happens: no module
					// or crew damage, no fire and no log line.
					if (overbleed > 0) {
						if (decidedResult != PlaymakerAction.DecidedResult.HullHit) {
							targetModule.Health = Mathf.Max(targetModule.Health - overbleed, 0);
							DoCrewDamageFromModule(sourceModule, targetModule, overbleed);
						}
						if (ownerShip != null) {
							ownerShip.Health = Mathf.Max(ownerShip.Health - overbleed / 2, 0);
							DoFireSometimes(decidedResult, targetModule, ownerShip);
						}
						Logg(string.Format("{0} module {1}hit through shield. Damage {2}.{3}", targetModule.displayName,
						                   isCrit ? "critical " : string.Empty, overbleed,
						                   decidedResult == PlaymakerAction.DecidedResult.HullHit ? " (hull hit)" : " (hull and module hit)"
						                  ));
					}
				}
			}
			break;
		// A miss, and any result not listed in this switch, changes nothing.
		case PlaymakerAction.DecidedResult.Miss:
			break;
		}
	}

	/// <summary>
	/// Each crew member at an operator or repair spot rolls separately to dodge, and every hit
	/// removes the full damage passed in rather than a share of it.
	/// </summary>
	static void DoCrewDamageFromModule(ModuleData sourceModule, ModuleData targetModule, int moduleDamage) {
		// damage crew operating or repairing this module
		foreach (var cas in targetModule.operatorSpots) {
			if (cas.assignedCrewmember != null) {
				var crew = cas.assignedCrewmember;
				// we check if it's not null because it may have
				// been destroyed when damaging the prev crew member
				if (crew != null) {
					// dodgePercentInModule is a percentage: at 25 the roll must exceed 0.25, so
					// about three hits in four land. Health is clamped to the range 0 to
					// maxHealth.
					if (UnityEngine.Random.value > (crew.dodgePercentInModule / 100.0f)) {
						crew.health = Mathf.Clamp(crew.health - moduleDamage, 0, crew.maxHealth);
					}
				}
			}
		}
		foreach (var csr in targetModule.repairSpots) {
			if (csr.assignedCrewmember != null) {
				var repairer = csr.assignedCrewmember;
				if (repairer != null) {
					if (UnityEngine.Random.value > (repairer.dodgePercentInModule / 100.0f)) {
						repairer.health = Mathf.Clamp(repairer.health - moduleDamage, 0, repairer.maxHealth);
					}
				}
			}
		}
	}

	/// <summary>
	/// A critical result always tries to start a fire, a plain Hit does so on a 10% roll, and a
	/// HullHit never does; nothing happens if the ship's Fire is null.
	/// </summary>
	static void DoFireSometimes(PlaymakerAction.DecidedResult decidedResult, ModuleData targetModule, Ship ownerShip) {
		if (decidedResult == PlaymakerAction.DecidedResult.CritHitDoubleDamage
		    || (decidedResult==PlaymakerAction.DecidedResult.Hit && UnityEngine.Random.value < 0.10f)
		    // 10% chance to set fire at module with every hit
		   ) {
			// set fire
			var shipFire = ownerShip.Fire;
			if (shipFire != null) {
				shipFire.SetFireAt(targetModule.transform.position);
			}
		}
	}

	/// <summary>
	/// Sends each combat message to the starmap log panel as a normal-type line.
	/// </summary>
	static void Logg(string msg) {
		StarmapLogPanelUI.AddLine(StarmapLogPanelUI.MsgType.Normal, msg);
	}
}
}
