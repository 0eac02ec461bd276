/*
 * Publishes a module's display data from its ModuleData component into PlayMaker variables, once
 * or every frame, and fires noModuleDataEvent when the target or the component is missing. Two
 * static builders collect readable lines for effects and requirements by checking the module type
 * and each nonzero bonus. BuildString then joins each list into one comma-separated line or one
 * line per item. The builders are public and take only a ModuleData, so they can be called without
 * an action instance.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using HutongGames.PlayMaker.Extensions;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{	
	[ActionCategory("SOLRETOR")]
	[Tooltip("Gets module info for displaying purposes. Use GetModuleData for functional parts")]
	public class GetModuleInfo : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(ModuleData))]		
		public FsmOwnerDefault gameObject;
		
		[UIHint(UIHint.Variable)]
		public FsmString storeDisplayName;
		[UIHint(UIHint.Variable)]
		[ObjectType(typeof(ModuleData.Type))]
		public FsmEnum storeType;
		[UIHint(UIHint.Variable)]
		public FsmString storeDescription;
		[UIHint(UIHint.Variable)]
		[ObjectType(typeof(Sprite))]
		public FsmObject storeIcon;
		[UIHint(UIHint.Variable)]
		public FsmString storeIconHoverText;
		[UIHint(UIHint.Variable)]
		[ObjectType(typeof(Sprite))]
		public FsmObject storeImage;

		[UIHint(UIHint.Variable)]
		public FsmBool storeHasStop;
		[UIHint(UIHint.Variable)]
		public FsmBool storeHasAction;		
		[UIHint(UIHint.Variable)]
		public FsmBool storeHasTargetedAction;
		[UIHint(UIHint.Variable)]
		public FsmString storeActionName;
		[UIHint(UIHint.Variable)]
		public FsmString storeTargetedActionName;
		[UIHint(UIHint.Variable)]
		public FsmString storeEffectsString;
		[UIHint(UIHint.Variable)]
		public FsmString storeRequirementsString;
		[UIHint(UIHint.Variable)]
		public FsmString storeHealthString;
		[UIHint(UIHint.Variable)]
		public FsmString storeDeflectionString;
		[UIHint(UIHint.Variable)]
		public FsmBool storeUsesPointAiming;

		/// <summary>
		/// Sent both when the owner target is null and when it has no ModuleData; the store
		/// variables are then left as they were.
		/// </summary>
		public FsmEvent noModuleDataEvent;
		public bool everyFrame;
		
		
		public override void Reset()
		{
		}
		
		public override void OnEnter()
		{
			GetData();
			
			if (!everyFrame)
			{
				Finish();
			}
		}
		
		public override void OnUpdate()
		{
			if (everyFrame)
			{
				GetData();
			}
		}
		
		void GetData()
		{
			GameObject go = this.Fsm.GetOwnerDefaultTarget(gameObject);
			if (go != null)
			{
				ModuleData module = go.GetComponent<ModuleData>();
				if (module != null)
				{
					this.storeDisplayName.Value = module.displayName;
					this.storeDescription.Value = module.description;
					this.storeType.Value = module.type;
					this.storeIcon.Value = module.icon;
					this.storeIconHoverText.Value = module.iconHoverText;
					this.storeImage.Value = module.image;
					// storeHasStop is true only for Weapon modules, and storeUsesPointAiming below
					// is true only for Nuke modules.
					this.storeHasStop.Value = module.type == ModuleData.Type.Weapon;
					// An action counts as present when its name is neither null nor empty.
					this.storeHasAction.Value = !string.IsNullOrEmpty(module.actionName);
					this.storeHasTargetedAction.Value = !string.IsNullOrEmpty(module.targetedActionName);
					this.storeActionName.Value = module.actionName;
					this.storeTargetedActionName.Value = module.targetedActionName;
					// The two list strings are built only when a variable is bound, since IsNone
					// is true for an unassigned variable; the other outputs are written
					// regardless.
					if (!this.storeEffectsString.IsNone)
					{
						this.storeEffectsString.Value = BuildEffectString(module, false);
					}
					if (!this.storeRequirementsString.IsNone)
					{
						this.storeRequirementsString.Value = BuildRequirementsString(module, false);
					}
					// Health shows as current over maximum, e.g. "35/50", and deflection as a
					// percent, e.g. "20%".
					this.storeHealthString.Value = string.Format("{0}/{1}", module.Health, module.maxHealth);
					this.storeDeflectionString.Value = string.Format("{0}%", module.deflectionPercent);
					this.storeUsesPointAiming.Value = module.type == ModuleData.Type.Nuke;
				}
				else
				{
					Fsm.Event(noModuleDataEvent);
				}
			}
			else
			{
				Fsm.Event(noModuleDataEvent);
			}
		}
		
		public static string BuildEffectString(ModuleData module, bool oneLine)
		{
			// Lines are added in a fixed order: a type sentence first, then generic bonuses, then
			// per-type stats, so the same module always yields the same text.
			List<string> effectList = new List<string>();
			
			switch (module.type)
			{
			case ModuleData.Type.ShieldGen:
				{
					effectList.Add("shieldpoints absorb energy");
				}
				break;
			case ModuleData.Type.Medbay:
				{
					effectList.Add("heals crewmembers");
				}
				break;
			case ModuleData.Type.LongRangeSensor:
				{
					effectList.Add("required for seeing");
				}
				break;
			case ModuleData.Type.Engine:
			// Engine and Bridge share one sentence by falling through to the same case body.
			case ModuleData.Type.Bridge:
				{
					effectList.Add("required for moving");
				}
				break;
			case ModuleData.Type.Cryosleep:
				{
					effectList.Add("sleeping crew won't consume resources");
				}
				break;
			}
			
			// Medbay and Cryosleep list their spot count as an effect; BuildRequirementsString
			// skips them when listing operators, so the spots appear once.
			if (module.type == ModuleData.Type.Medbay || module.type == ModuleData.Type.Cryosleep)
			{
				effectList.Add(string.Format("{0} crew spots", module.operatorSpots.Length));	
			}
			if (module.type == ModuleData.Type.Reactor)
			{
				effectList.Add(string.Format("power capacity: {0}", module.Reactor.powerCapacity));
			}
			// The two-section format puts a sign on both sides: 5 gives "+5", -3 gives "-3"; zero
			// is never formatted because each bonus is added only when nonzero.
			if (module.maxHealthAdd != 0)
			{
				effectList.Add(string.Format("max HP: {0:+#;-#}", module.maxHealthAdd));
			}
			if (module.metersPerFuelUnitAdd != 0f)
			{
				// One optional decimal place: 1.5 gives "+1.5", 2 gives "+2".
				effectList.Add(string.Format("1 fuel per {0:+#.#;-#.#} range units", module.metersPerFuelUnitAdd));
			}
			if (module.starmapSpeedAdd != 0f)
			{
				effectList.Add(string.Format("starmap speed: {0:+#.#;-#.#}", module.starmapSpeedAdd));
			}
			if (module.asteroidDeflectionPercentAdd != 0)
			{
				effectList.Add(string.Format("ship asteroid deflection bonus: {0:+#;-#}%", module.asteroidDeflectionPercentAdd));
			}
			if (module.dodgePercentAdd != 0)
			{
				effectList.Add(string.Format("shipwide dodge bonus: {0:+#;-#}%", module.dodgePercentAdd));
			}
			if (module.toHitPercentAdd != 0)
			{
				// Bridges show accuracy through the per-crew line further down instead of this
				// flat bonus.
				if (module.type != ModuleData.Type.Bridge)
				{
					effectList.Add(string.Format("shipwide accuracy bonus: {0:+#;-#}%", module.toHitPercentAdd));
				}
			}
			
			if (module.type == ModuleData.Type.ShieldGen)
			{
				// Seconds per point are the reciprocal of rpToRegenShieldPoint times the operator
				// spot count: 0.25 with 2 spots gives 1 / 0.25 * 2 = "8.00".
				effectList.Add(string.Format("nominal regen speed: {0:0.00} seconds per one point", 1f / module.ShieldGen.rpToRegenShieldPoint * module.operatorSpots.Length));
				effectList.Add(string.Format("max shieldpoints (if powered): {0:+#;-#}", module.ShieldGen.maxShieldAdd));
			}
			else if (module.maxShieldAdd != 0)
			{
				// Modules other than shield generators show the module-level shield bonus here;
				// generators use their own maxShieldAdd above.
				effectList.Add(string.Format("max shieldpoints: {0:+#;-#}", module.maxShieldAdd));
			}
			if (module.sectorRadarRangeAdd != 0)
			{
				effectList.Add(string.Format("sector radar range: {0:+#;-#}", module.sectorRadarRangeAdd));
			}
			if (module.starmapRadarRangeAdd != 0)
			{
				effectList.Add(string.Format("starmap radar range: {0:+#;-#}", module.starmapRadarRangeAdd));
			}
			if (module.starmapStealthDetectionLevelMax != 0)
			{
				effectList.Add(string.Format("starmap stealth detection level: {0}", module.starmapStealthDetectionLevelMax));
			}
			if (module.deflectionPercent != 0)
			{
				effectList.Add(string.Format("deflection: {0}%", module.deflectionPercent));
			}
			if (module.readyPointsPerReload != 0f)
			{
				// Reload points are divided by the spot count, with 1 used when there are no
				// spots: 6 with 3 spots gives 2.
				effectList.Add(string.Format("nominal reload time: {0} seconds", module.readyPointsPerReload / (module.operatorSpots.Length > 0 ? module.operatorSpots.Length : 1)));
			}
			
			if (module.type == ModuleData.Type.Weapon)
			{
				WeaponModule weaponModule = module.Weapon;
				if (weaponModule.attack != 0)
				{
					effectList.Add(string.Format("attack: -{0} HP{1}", weaponModule.attack, weaponModule.ignoresShield ? " (ignores shield)" : string.Empty));
				}
				// Approximately skips a chance that is zero up to float error; the chance is a
				// fraction, so 0.25 shows as "25%".
				if (!Mathf.Approximately(weaponModule.CritChance, 0f))
				{
					effectList.Add(string.Format("critical chance: {0}%", Mathf.RoundToInt(weaponModule.CritChance * 100f)));
				}
				if (weaponModule.Accuracy != 0f)
				{
					// Accuracy is a fraction scaled to a whole percent: 0.85 gives "85%".
					effectList.Add(string.Format("nominal accuracy: {0:0}%", weaponModule.Accuracy * 100f));
				}
			}
			if (module.type == ModuleData.Type.Nuke)
			{
				NukeModule nukeModule = module.Nuke;
				if (!Mathf.Approximately(nukeModule.damageAreaRadius, 0f))
				{
					effectList.Add(string.Format("damage area radius: {0:0.0}", nukeModule.damageAreaRadius));
				}
				if (nukeModule.damageToModules != 0)
				{
					effectList.Add(string.Format("damage to modules: -{0} HP", nukeModule.damageToModules));
				}
				if (nukeModule.damageToShips != 0)
				{
					effectList.Add(string.Format("damage to ships: -{0} HP", nukeModule.damageToShips));
				}
			}
			if (module.type == ModuleData.Type.Warp)
			{
				WarpModule warpModule = module.Warp;
				if (warpModule.activationTime != 0f)
				{
					effectList.Add(string.Format("activation time: {0}s", warpModule.activationTime));
				}
				if (warpModule.activationFuel != 0)
				{
					effectList.Add(string.Format("activation fuel: {0}", warpModule.activationFuel));
				}
				if (warpModule.metersPerOneFuel != 0f)
				{
					effectList.Add(string.Format("meters per one fuel: {0}", warpModule.metersPerOneFuel));
				}
			}

			if (module.type == ModuleData.Type.OrganicsGen)
			{
				// AddToInfoList appends the producer's own lines to effectList.
				module.OrganicsGen.ResourceProducer.AddToInfoList(effectList);
			}
			if (module.type == ModuleData.Type.Bridge)
			{
				effectList.Add(string.Format("ship acc. bonus per crew: {0:+#;-#}%", module.Bridge.toHitPercentAddPerCrew));
			}
			if (module.type == ModuleData.Type.Medbay)
			{
				// Turns seconds per HP into HP per second: 2 seconds per HP gives "0.5".
				effectList.Add(string.Format("crew HP regen per second: {0:0.0}", 1f / module.Medbay.secondsPerHp));
			}
			if (module.type == ModuleData.Type.MaterialsConverter)
			{
				ResourceProducer resourceProducer = module.MaterialsConverter.ResourceProducer;
				if (resourceProducer != null)
				{
					resourceProducer.AddToInfoList(effectList);
				}
			}
			// OrganicsGen modules also get the container capacity lines, after their producer
			// lines.
			if (module.type == ModuleData.Type.Container || module.type == ModuleData.Type.OrganicsGen)
			{
				ContainerModule container = module.Container;
				if (container != null)
				{
					if (container.MaxFuel != 0)
					{
						effectList.Add(string.Format("max fuel: {0:+#;-#}", container.MaxFuel));
					}
					if (container.MaxOrganics != 0)
					{
						effectList.Add(string.Format("max organics: {0:+#;-#}", container.MaxOrganics));
					}
					if (container.MaxExplosives != 0)
					{
						effectList.Add(string.Format("max explosives: {0:+#;-#}", container.MaxExplosives));
					}
					if (container.MaxExotics != 0)
					{
						effectList.Add(string.Format("max exotics: {0:+#;-#}", container.MaxExotics));
					}
					if (container.MaxSynthetics != 0)
					{
						effectList.Add(string.Format("max synthetics: {0:+#;-#}", container.MaxSynthetics));
					}
					if (container.MaxMetals != 0)
					{
						effectList.Add(string.Format("max metals: {0:+#;-#}", container.MaxMetals));
					}
				}
			}
			return BuildString(effectList, oneLine);
		}
		
		public static string BuildRequirementsString(ModuleData module, bool oneLine)
		{
			List<string> requirementList = new List<string>();
			
			// Power use is listed with its priority, e.g. "3 power (priority 1)".
			if (module.powerConsumed != 0)
			{
				requirementList.Add(string.Format("{0} power (priority {1})", module.powerConsumed, module.powerPriority));
			}
			// Medbay and Cryosleep are excluded because their spots already appear as crew spots
			// in the effects.
			if (module.operatorSpots != null && module.operatorSpots.Length > 0 && module.type != ModuleData.Type.Medbay && module.type != ModuleData.Type.Cryosleep)
			{
				requirementList.Add(string.Format("{0} operators", module.operatorSpots.Length));
			}
			if (module.type == ModuleData.Type.Weapon)
			{
				if (module.Weapon.explosivesPerShot != 0)
				{
					requirementList.Add(string.Format("{0} explosives per shot", module.Weapon.explosivesPerShot));
				}
			}
			if (module.type == ModuleData.Type.Medbay)
			{
				requirementList.Add(string.Format("1 HP takes {0} organics", module.Medbay.organicsPerHp));
			}
			if (module.type == ModuleData.Type.Reactor)
			{
				// Reactor and converter consumers append their own input lines when present.
				ResourceConsumer resourceConsumer = module.Reactor.ResourceConsumer;
				if (resourceConsumer != null)
				{
					resourceConsumer.AddToInfoList(requirementList);
				}
			}
			if (module.type == ModuleData.Type.MaterialsConverter)
			{
				ResourceConsumer resourceConsumer = module.MaterialsConverter.ResourceConsumer;
				if (resourceConsumer != null)
				{
					resourceConsumer.AddToInfoList(requirementList);
				}
			}
			return BuildString(requirementList, oneLine);
		}
		
		public static string BuildString(IList<string> list, bool oneLine)
		{
			// An empty list yields the word "none", so callers always get display text.
			if (list.Count <= 0)
			{
				return "none";
			}
			
			string separator = oneLine ? ", " : "\n";
			var sb = new StringBuilder();
			for (int i = 0; i < list.Count; i++)
			{
				string effectItem = list[i];
				// In one-line mode only the first item is capitalized; in multi-line mode every
				// item is, since each starts a line. For example, ["heals crewmembers", "2 crew
				// spots"] gives "Heals crewmembers, 2 crew spots" or "Heals crewmembers\n2 crew
				// spots".
				if (oneLine && i != 0)
				{
					sb.Append(effectItem);
				}
				else
				{
					sb.Append(effectItem.Substring(0, 1).ToUpper()).Append(effectItem.Substring(1));
				}					
				// The separator goes only between items, so none follows the last.
				if (i < list.Count - 1)
				{
					sb.Append(separator);
				}
			}
			return sb.ToString();
		}
		
	}
	
}
