/*
 * A PlayMaker state action that reads the ModuleData component on a target object and writes its
 * stats into UI Text fields. It can also collect the same stats as lines that are joined into a
 * string variable. DoIt finds the module and hides stale rows when the target changes. It then
 * calls one type-specific Do* method, and finally fills the stats shared by all module types. The
 * module and the line list are held in fields for the duration of one DoIt call, and every helper
 * reads them, so the Do* methods only work when called from DoIt. Values go through SafeListAdd
 * for the text list and SafeUpdateField for the UI, and a row is usually shown only when its value
 * is nonzero.
 */
using HutongGames.PlayMaker;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[HutongGames.PlayMaker.Tooltip("...")]
	public class FillModuleEffectsInfoUI : FsmStateAction
	{
		/// <summary>
		/// The target must carry ModuleData. If there is no owner or no ModuleData, the noModule
		/// event fires and nothing is updated.
		/// </summary>
		[RequiredField]
		[CheckForComponent(typeof(ModuleData))]
		public FsmOwnerDefault	gameObject;

		/// <summary>
		/// When the target object changes, every direct child of each group's object is
		/// deactivated. Only rows whose values turn out nonzero are switched back on.
		/// </summary>
		public FsmGameObject[]	itemGroups;

		/// <summary>
		/// Each stat pairs a row object, which is toggled on or off, with a Text object that
		/// receives the formatted value. A null Text skips the whole stat, while a null row object
		/// only skips the toggling.
		/// </summary>
		public FsmGameObject	cryoSleepSpotsGo;
		[ObjectType(typeof(Text))]
		public FsmObject		cryoSleepSpotsText;

		public FsmGameObject	medbayHealSpotsGo;
		[ObjectType(typeof(Text))]
		public FsmObject		medbayHealSpotsText;
		public FsmGameObject	medbayHealSpeedGo;
		[ObjectType(typeof(Text))]
		public FsmObject		medbayHealSpeedText;

		public FsmGameObject	reactorPowerProdGo;
		[ObjectType(typeof(Text))]
		public FsmObject		reactorPowerProdText;

		public FsmGameObject	shieldInvRegenSpeedGo;
		[ObjectType(typeof(Text))]
		public FsmObject		shieldInvRegenSpeedText;
		/// <summary>
		/// Optional second Text showing the difference between actual and nominal values, coloured
		/// green or red.
		/// </summary>
		[ObjectType(typeof(Text))]
		public FsmObject		shieldInvRegenSpeedBonus;

		public FsmGameObject	weaponAttackGo;
		[ObjectType(typeof(Text))]
		public FsmObject		weaponAttackText;
		public FsmGameObject	weaponAccuracyGo;
		[ObjectType(typeof(Text))]
		public FsmObject		weaponAccuracyText;
		public FsmGameObject	weaponCritChanceGo;
		[ObjectType(typeof(Text))]
		public FsmObject		weaponCritChanceText;

		public FsmGameObject	nukeDmgAreaGo;
		[ObjectType(typeof(Text))]
		public FsmObject		nukeDmgAreaText;
		public FsmGameObject	nukeDmgToModulesGo;
		[ObjectType(typeof(Text))]
		public FsmObject		nukeDmgToModulesText;
		public FsmGameObject	nukeDmgToShipsGo;
		[ObjectType(typeof(Text))]
		public FsmObject		nukeDmgToShipsText;
		public FsmGameObject	nukeDmgToCrewGo;
		[ObjectType(typeof(Text))]
		public FsmObject		nukeDmgToCrewText;

		public FsmGameObject	warpActivationTimeGo;
		[ObjectType(typeof(Text))]
		public FsmObject		warpActivationTimeText;
		public FsmGameObject	warpActivationFuelGo;
		[ObjectType(typeof(Text))]
		public FsmObject		warpActivationFuelText;
		public FsmGameObject	warpRangeFuelConsGo;
		[ObjectType(typeof(Text))]
		public FsmObject		warpRangeFuelConsText;

		public FsmGameObject	bridgeShipAccBonusGo;
		[ObjectType(typeof(Text))]
		public FsmObject		bridgeShipAccBonusText;

		public FsmGameObject	fuelContCurGo;
		[ObjectType(typeof(Text))]
		public FsmObject		fuelContCurText;
		public FsmGameObject	organicsContCurGo;
		[ObjectType(typeof(Text))]
		public FsmObject		organicsContCurText;
		public FsmGameObject	explosivesContCurGo;
		[ObjectType(typeof(Text))]
		public FsmObject		explosivesContCurText;
		public FsmGameObject	exoticsContCurGo;
		[ObjectType(typeof(Text))]
		public FsmObject		exoticsContCurText;
		public FsmGameObject	syntheticsContCurGo;
		[ObjectType(typeof(Text))]
		public FsmObject		syntheticsContCurText;
		public FsmGameObject	metalsContCurGo;
		[ObjectType(typeof(Text))]
		public FsmObject		metalsContCurText;

		public FsmGameObject	fuelProdGo;
		[ObjectType(typeof(Text))]
		public FsmObject		fuelProdText;
		[ObjectType(typeof(Text))]
		public FsmObject		fuelProdBonus;
		public FsmGameObject	organicsProdGo;
		[ObjectType(typeof(Text))]
		public FsmObject		organicsProdText;
		[ObjectType(typeof(Text))]
		public FsmObject		organicsProdBonus;
		public FsmGameObject	explosivesProdGo;
		[ObjectType(typeof(Text))]
		public FsmObject		explosivesProdText;
		[ObjectType(typeof(Text))]
		public FsmObject		explosivesProdBonus;
		public FsmGameObject	exoticsProdGo;
		[ObjectType(typeof(Text))]
		public FsmObject		exoticsProdText;
		[ObjectType(typeof(Text))]
		public FsmObject		exoticsProdBonus;
		public FsmGameObject	syntheticsProdGo;
		[ObjectType(typeof(Text))]
		public FsmObject		syntheticsProdText;
		[ObjectType(typeof(Text))]
		public FsmObject		syntheticsProdBonus;
		public FsmGameObject	metalsProdGo;
		[ObjectType(typeof(Text))]
		public FsmObject		metalsProdText;
		[ObjectType(typeof(Text))]
		public FsmObject		metalsProdBonus;

		public FsmGameObject	sMaxHealthBonusGo;
		[ObjectType(typeof(Text))]
		public FsmObject		sMaxHealthBonusText;
		public FsmGameObject	sFuelBonusGo;
		[ObjectType(typeof(Text))]
		public FsmObject		sFuelBonusText;
		public FsmGameObject	sSpeedBonusGo;
		[ObjectType(typeof(Text))]
		public FsmObject		sSpeedBonusText;
		public FsmGameObject	sAsteroidDeflBonusGo;
		[ObjectType(typeof(Text))]
		public FsmObject		sAsteroidDeflBonusText;
		public FsmGameObject	sDodgeBonusGo;
		[ObjectType(typeof(Text))]
		public FsmObject		sDodgeBonusText;
		public FsmGameObject	sAccuracyBonusGo;
		[ObjectType(typeof(Text))]
		public FsmObject		sAccuracyBonusText;
		public FsmGameObject	sMaxShieldBonusGo;
		[ObjectType(typeof(Text))]
		public FsmObject		sMaxShieldBonusText;
		public FsmGameObject	sectorRadarRangeBonusGo;
		[ObjectType(typeof(Text))]
		public FsmObject		sectorRadarRangeBonusText;
		public FsmGameObject	starmapRadarRangeBonusGo;
		[ObjectType(typeof(Text))]
		public FsmObject		starmapRadarRangeBonusText;
		public FsmGameObject	starmapStealthDetMaxGo;
		[ObjectType(typeof(Text))]
		public FsmObject		starmapStealthDetMaxText;

		public FsmGameObject	moduleDeflectionGo;
		[ObjectType(typeof(Text))]
		public FsmObject		moduleDeflectionText;
		public FsmGameObject	moduleReloadTimeGo;
		[ObjectType(typeof(Text))]
		public FsmObject		moduleReloadTimeText;
		[ObjectType(typeof(Text))]
		public FsmObject		moduleReloadTimeBonus;

		public FsmGameObject	operatorSpotsGo;
		[ObjectType(typeof(Text))]
		public FsmObject		operatorSpotsText;
		public FsmGameObject	powerConsGo;
		[ObjectType(typeof(Text))]
		public FsmObject		powerConsText;

		public FsmGameObject	explosivesPerShotGo;
		[ObjectType(typeof(Text))]
		public FsmObject		explosivesPerShotText;

		public FsmGameObject	medbayOrganicsPerHpGo;
		[ObjectType(typeof(Text))]
		public FsmObject		medbayOrganicsPerHpText;

		public FsmGameObject	fuelConsGo;
		[ObjectType(typeof(Text))]
		public FsmObject		fuelConsText;
		public FsmGameObject	organicsConsGo;
		[ObjectType(typeof(Text))]
		public FsmObject		organicsConsText;
		public FsmGameObject	explosivesConsGo;
		[ObjectType(typeof(Text))]
		public FsmObject		explosivesConsText;
		public FsmGameObject	exoticsConsGo;
		[ObjectType(typeof(Text))]
		public FsmObject		exoticsConsText;
		public FsmGameObject	syntheticsConsGo;
		[ObjectType(typeof(Text))]
		public FsmObject		syntheticsConsText;
		public FsmGameObject	metalsConsGo;
		[ObjectType(typeof(Text))]
		public FsmObject		metalsConsText;

		/// <summary>
		/// Passed to GetModuleInfo.BuildString to choose how the collected lines are joined.
		/// </summary>
		public FsmBool doOneLineString;
		/// <summary>
		/// The list of lines is only built when this variable currently holds a non-null value.
		/// </summary>
		[UIHint(UIHint.Variable)]
		public FsmString		storeString;

		/// <summary>
		/// Fired when there is no target object or it lacks ModuleData; DoIt then returns before
		/// any field is touched.
		/// </summary>
		public FsmEvent		noModule;

		/// <summary>
		/// When false, the action runs DoIt once in OnEnter and finishes; when true, it also
		/// repeats DoIt in OnUpdate.
		/// </summary>
		public bool everyFrame;

		/// <summary>
		/// The target from the previous DoIt call, used to detect a switch to another module so
		/// stale rows get hidden.
		/// </summary>
		GameObject lastGameObject;
		/// <summary>
		/// Module being displayed, set at the start of each DoIt and read by every Do* method.
		/// </summary>
		ModuleData m;
		/// <summary>
		/// Lines for storeString, or null when no string is wanted, in which case every SafeListAdd
		/// call does nothing.
		/// </summary>
		List<string> list;

		/// <summary>
		/// Clearing lastGameObject makes the first DoIt on each entry treat the target as new, so
		/// it hides all item group children.
		/// </summary>
		public override void OnEnter()
		{
			lastGameObject = null;

			DoIt();

			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			if (everyFrame)
			{
				DoIt();
			}
		}

		#region

		/// <summary>
		/// Adds a fixed description line with no zero check, as long as a list is being built.
		/// </summary>
		void SafeListAdd(string s)
		{
			if (list != null)
			{
				list.Add(s);
			}
		}

		/// <summary>
		/// Drops the line when the value is zero, so absent stats leave no text. Integer stats are
		/// cast or converted to float before the call.
		/// </summary>
		void SafeListAdd(string format, float value)
		{
			if (list != null && value != 0f)
			{
				list.Add(string.Format(format, value));
			}
		}

		/// <summary>
		/// Keeps the line if either value is nonzero. For example, a zero nominal reload with an
		/// infinite actual reload still produces a line.
		/// </summary>
		void SafeListAdd(string format, float value, float bonusValue)
		{
			if (list != null && (value != 0f || bonusValue != 0f))
			{
				list.Add(string.Format(format, value, bonusValue));
			}
		}

		/// <summary>
		/// The row is activated only for nonzero values, but the text is rewritten even when the
		/// row ends up hidden. SetActive is called only when the state actually differs.
		/// </summary>
		void SafeUpdateField(FsmGameObject fsmGo, FsmObject fsmObjText, float value, string format = "{0}")
		{
			if (fsmObjText.Value != null)
			{
				bool shouldShow = value != 0f;
				if (fsmGo.Value != null && fsmGo.Value.activeSelf != shouldShow)
				{
					fsmGo.Value.SetActive(shouldShow);
				}

				(fsmObjText.Value as Text).text = string.Format(format, value);
			}
		}

		/// <summary>
		/// The main row follows the same rules as the simpler overload. The bonus Text is shown or
		/// hidden on its own object, independent of the row.
		/// </summary>
		void SafeUpdateField(FsmGameObject fsmGo, FsmObject fsmObjText, FsmObject bonusFsmObjText, float value, float bonusValue, string format = "{0}", string bonusFormat = "{0:+0;-0}", bool inverseGoodBad = false)
		{
			if (fsmObjText.Value != null)
			{
				bool shouldShow = value != 0f;
				if (fsmGo.Value != null && fsmGo.Value.activeSelf != shouldShow)
				{
					fsmGo.Value.SetActive(shouldShow);
				}

				(fsmObjText.Value as Text).text = string.Format(format, value);

				Text bonusTextComponent = bonusFsmObjText.Value as Text;
				if (bonusTextComponent != null)
				{
					// An infinite bonus hides the bonus text. This happens for reload and shield
					// regen when the operators' skill sum is zero and the actual value is
					// +Infinity.
					shouldShow = !float.IsInfinity(bonusValue);
					if (bonusTextComponent.gameObject.activeSelf != shouldShow)
					{
						bonusTextComponent.gameObject.SetActive(shouldShow);
					}

					bonusTextComponent.text = string.Format(bonusFormat, bonusValue);

					// Normally a non-negative bonus is green. With inverseGoodBad, a non-positive
					// bonus is green instead, so a shorter time reads as good. A zero bonus is
					// green in both modes.
					if (!inverseGoodBad)
					{
						bonusTextComponent.color = (bonusValue >= 0f) ? Color.green : Color.red;
					}
					else
					{
						bonusTextComponent.color = (bonusValue <= 0f) ? Color.green : Color.red;
					}
				}
			}
		}

		/// <summary>
		/// String variant: a null or empty value hides the row. Container rows pass null when their
		/// capacity is zero.
		/// </summary>
		void SafeUpdateField(FsmGameObject fsmGo, FsmObject fsmObjText, string value)
		{
			if (fsmObjText.Value != null)
			{
				bool shouldShow = !string.IsNullOrEmpty(value);
				if (fsmGo.Value != null && fsmGo.Value.activeSelf != shouldShow)
				{
					fsmGo.Value.SetActive(shouldShow);
				}

				(fsmObjText.Value as Text).text = value;
			}
		}

#endregion

		/// <summary>
		/// Order matters here. The target is resolved first, then stale rows are hidden, then the
		/// list is created, and the type-specific rows are filled before the shared rows. Lines
		/// therefore appear with type-specific ones first.
		/// </summary>
		void DoIt()
		{
			// get module
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				Fsm.Event(noModule);
				return;
			}
			m = go.GetComponent<ModuleData>();
			if (m == null)
			{
				Fsm.Event(noModule);
				return;
			}

			// Rows left active by a previous module of another type would otherwise stay visible,
			// because the Do* methods only touch their own rows. With the same target, rows are
			// not reset, and each call toggles its row from the current value.
			if (lastGameObject != go)
			{
				foreach (var i in itemGroups)
				{
					foreach (Transform t in i.Value.transform)
					{
						t.gameObject.SetActive(false);
					}
				}

				lastGameObject = go;
			}

			// A fresh list each run keeps lines from accumulating across frames when everyFrame is
			// set.
			list = (null != storeString.Value) ? new List<string>() : null;

			// Several types map to empty methods, so for those only the shared stats below are
			// shown.
			switch (m.type)
			{
			case ModuleData.Type.Weapon:
				DoWeapon();
				break;
			case ModuleData.Type.Engine:
				DoEngine();
				break;
			case ModuleData.Type.LongRangeSensor:
				DoLongRangeSensor();
				break;
			case ModuleData.Type.Bridge:
				DoBridge();
				break;
			case ModuleData.Type.ShieldGen:
				DoShieldGen();
				break;
			case ModuleData.Type.Warp:
				DoWarp();
				break;
			case ModuleData.Type.Reactor:
				DoReactor();
				break;
			case ModuleData.Type.Medbay:
				DoMedbay();
				break;
			case ModuleData.Type.Jammer:
				DoJammer();
				break;
			case ModuleData.Type.Nuke:
				DoNuke();
				break;
			case ModuleData.Type.MaterialsConverter:
				DoMaterialsConverter();
				break;
			case ModuleData.Type.Fighter:
				DoFighter();
				break;
			case ModuleData.Type.Container:
				DoMultiContainer();
				break;
			case ModuleData.Type.StorageContainer:
				DoStorageContainer();
				break;
			case ModuleData.Type.Cryosleep:
				DoCryosleep();
				break;
			case ModuleData.Type.Dronebay:
				DoDronebay();
				break;
			case ModuleData.Type.OrganicsGen:
				DoOrganicsGen();
				break;
			case ModuleData.Type.PassiveCombatSensor:
				DoPassiveCombatSensor();
				break;
			case ModuleData.Type.PassiveECM:
				DoPassiveECM();
				break;
			case ModuleData.Type.CombatSensor:
				DoCombatSensor();
				break;
			case ModuleData.Type.Integrity:
				DoIntegrity();
				break;
			case ModuleData.Type.InternalDecoy:
				DoInternalDecoy();
				break;
			case ModuleData.Type.ExternalDecoy:
				DoExternalDecoy();
				break;
			case ModuleData.Type.Other:
				DoOther();
				break;
			}

			SafeListAdd("max HP: {0:+0;-0}", (float)m.maxHealthAdd);
			SafeUpdateField(sMaxHealthBonusGo, sMaxHealthBonusText, (float)m.maxHealthAdd);
			SafeListAdd("1 fuel per {0:+0.0;-0.0} range units", m.metersPerFuelUnitAdd);
			SafeUpdateField(sFuelBonusGo, sFuelBonusText, m.metersPerFuelUnitAdd, "{0:0.0}");
			SafeListAdd("starmap speed: {0:+0.0;-0.0}", m.starmapSpeedAdd);
			SafeUpdateField(sSpeedBonusGo, sSpeedBonusText, m.starmapSpeedAdd, "{0:0.0}");
			SafeListAdd("ship asteroid deflection bonus: {0:+0;-0}%", (float)m.asteroidDeflectionPercentAdd);
			SafeUpdateField(sAsteroidDeflBonusGo, sAsteroidDeflBonusText, (float)m.asteroidDeflectionPercentAdd, "{0}%");
			SafeListAdd("shipwide dodge bonus: {0:+0;-0}%", (float)m.dodgePercentAdd);
			SafeUpdateField(sDodgeBonusGo, sDodgeBonusText, (float)m.dodgePercentAdd, "{0}%");
			// For Bridge modules, the shipwide accuracy row and line are left out here. DoBridge
			// shows a per-crew accuracy bonus instead.
			if (m.type != ModuleData.Type.Bridge)
			{
				SafeListAdd("shipwide accuracy bonus: {0:+0;-0}%", (float)m.toHitPercentAdd);
				SafeUpdateField(sAccuracyBonusGo, sAccuracyBonusText, (float)m.toHitPercentAdd, "{0}%");
			}
			// DoShieldGen has already written this row from ShieldGen.maxShieldAdd. Skipping it
			// here keeps that value from being overwritten by m.maxShieldAdd.
			if (m.type != ModuleData.Type.ShieldGen)
			{
				SafeListAdd("max shieldpoints: {0}", (float)m.maxShieldAdd);
				SafeUpdateField(sMaxShieldBonusGo, sMaxShieldBonusText, (float)m.maxShieldAdd);
			}
			SafeListAdd("sector radar range: {0:+0;-0}", (float)m.sectorRadarRangeAdd);
			SafeUpdateField(sectorRadarRangeBonusGo, sectorRadarRangeBonusText, (float)m.sectorRadarRangeAdd);
			SafeListAdd("starmap radar range: {0:+0;-0}", (float)m.starmapRadarRangeAdd);
			SafeUpdateField(starmapRadarRangeBonusGo, starmapRadarRangeBonusText, (float)m.starmapRadarRangeAdd);
			SafeListAdd("starmap stealth detection level: {0}", (float)m.starmapStealthDetectionLevelMax);
			SafeUpdateField(starmapStealthDetMaxGo, starmapStealthDetMaxText, (float)m.starmapStealthDetectionLevelMax);

			// Nominal reload is the ready points divided by the operator spot count, with at least
			// 1. For example, 120 points with 3 spots gives 40.
			var moduleReloadTime = (m.ReadyPointsPerReload / (m.operatorSpots.Length <= 0 ? 1 : m.operatorSpots.Length));
			float opsSkillSum = m.CurrentOpsSkillSum;
			// Actual reload divides the same points by the crew's current skill sum. A sum of 2
			// gives 60, so the bonus is +20 and shown red under inverseGoodBad. A sum of 0 gives
			// +Infinity, which hides the bonus.
			var moduleReloadTimeActual = (opsSkillSum == 0f) ? float.PositiveInfinity : (m.ReadyPointsPerReload / opsSkillSum);
			SafeListAdd("reload time: {0:0.0} (actual {1:0.0})", moduleReloadTime, moduleReloadTimeActual);
			SafeUpdateField(moduleReloadTimeGo, moduleReloadTimeText, moduleReloadTimeBonus, moduleReloadTime, moduleReloadTimeActual - moduleReloadTime, "{0:0.0}", "{0:+0.0;-0.0}", true);

			// Medbay and Cryosleep report their spots as crew spots in their own methods, so the
			// operator row is not updated for them.
			if (m.type != ModuleData.Type.Medbay && m.type != ModuleData.Type.Cryosleep)
			{
				var operatorSpots = (m.operatorSpots != null) ? m.operatorSpots.Length : 0;
				SafeListAdd("{0} operators", operatorSpots);
				SafeUpdateField(operatorSpotsGo, operatorSpotsText, (float)operatorSpots);
			}
			// The priority is concatenated into the format string before formatting, and the line
			// is dropped when power consumption is zero.
			SafeListAdd("{0} power (priority " + m.powerPriority + ")", (float)m.powerConsumed);
			SafeUpdateField(powerConsGo, powerConsText, (float)m.powerConsumed);

			// store
			if (!storeString.IsNone && list != null)
			{
				storeString.Value = GetModuleInfo.BuildString(list, doOneLineString.Value);
			}
		}

		void DoWeapon()
		{
			var w = m.Weapon;

			int attack = w.attack;
			// Accuracy and crit chance are fractions turned into percentages. For example, 0.75
			// becomes 75 and is shown as "75%".
			float accuracy = w.Accuracy * 100f;
			float critChance = w.CritChance * 100f;

			// The ignores-shield suffix is appended to the format before formatting, so it
			// disappears along with the line when attack is zero.
			SafeListAdd("attack: {0} HP" + (w.ignoresShield ? " (ignores shield)" : string.Empty), (float)attack);
			SafeListAdd("nominal accuracy: {0:0}%", accuracy);
			SafeListAdd("critical chance: {0:0}%", critChance);

			SafeUpdateField(weaponAttackGo, weaponAttackText, (float)attack);
			SafeUpdateField(weaponAccuracyGo, weaponAccuracyText, accuracy, "{0:0}%");
			SafeUpdateField(weaponCritChanceGo, weaponCritChanceText, critChance, "{0:0}%");

			SafeListAdd("{0} explosives per shot", (float)w.explosivesPerShot);
			SafeUpdateField(explosivesPerShotGo, explosivesPerShotText, (float)w.explosivesPerShot);
		}

		void DoEngine()
		{
			SafeListAdd("required for moving");
		}

		void DoLongRangeSensor()
		{
			SafeListAdd("required for seeing");
		}

		void DoBridge()
		{
			int toHitPercentAddPerCrew = m.Bridge.toHitPercentAddPerCrew;

			SafeListAdd("required for moving");
			SafeListAdd("ship acc. bonus per crew: {0:+0;-0}%", (float)toHitPercentAddPerCrew);
			SafeUpdateField(bridgeShipAccBonusGo, bridgeShipAccBonusText, (float)toHitPercentAddPerCrew, "{0}%");
		}

		/// <summary>
		/// The list gets only the nominal regen rate, while the UI also shows the difference to the
		/// actual rate.
		/// </summary>
		void DoShieldGen()
		{
			int operatorSpots = (m.operatorSpots.Length <= 0 ? 1 : m.operatorSpots.Length);
			// Nominal rate is 60 divided by the ready points per shield point. For example, 10
			// gives 6.0 per minute.
			float nominalRegenShieldPointsPerMinute = (60f / m.ShieldGen.rpToRegenShieldPoint);
			float actualPointSum = m.CurrentOpsSkillSum;
			// Actual rate is the nominal rate divided by the skill sum, times the spot count. For
			// example, 6.0 / 4 * 2 = 3.0, so the bonus is -3.0 and shown green under
			// inverseGoodBad. A skill sum of 0 gives +Infinity and hides the bonus.
			float actualRegenShieldPointsPerMinute = (actualPointSum == 0f) ? float.PositiveInfinity : (60f / m.ShieldGen.rpToRegenShieldPoint) / actualPointSum * operatorSpots;
			int maxShieldAdd = m.ShieldGen.maxShieldAdd;

			SafeListAdd("shieldpoints absorb energy");
			SafeListAdd("nominal regen speed: {0:0.0} per min", nominalRegenShieldPointsPerMinute);
			SafeListAdd("max shieldpoints: {0:+0;-0}", (float)maxShieldAdd);
			SafeUpdateField(shieldInvRegenSpeedGo, shieldInvRegenSpeedText, shieldInvRegenSpeedBonus, nominalRegenShieldPointsPerMinute, actualRegenShieldPointsPerMinute - nominalRegenShieldPointsPerMinute, "{0:0.0}", "{0:+0.0;-0.0}", true);
			SafeUpdateField(sMaxShieldBonusGo, sMaxShieldBonusText, (float)maxShieldAdd);
		}

		void DoWarp()
		{
			var w = m.Warp;

			SafeListAdd("activation time: {0:0.0}", w.activationTime);
			SafeListAdd("activation fuel: {0}", (float)w.activationFuel);
			SafeListAdd("meters per one fuel: {0:0.0}", w.metersPerOneFuel);

			SafeUpdateField(warpActivationTimeGo, warpActivationTimeText, w.activationTime, "{0:0.0}");
			SafeUpdateField(warpActivationFuelGo, warpActivationFuelText, (float)w.activationFuel);
			SafeUpdateField(warpRangeFuelConsGo, warpRangeFuelConsText, w.metersPerOneFuel, "{0:0.0}");
		}

		void DoReactor()
		{
			var r = m.Reactor;

			var powerCapacity = r.powerCapacity;
			SafeListAdd("power capacity: {0}", (float)powerCapacity);
			SafeUpdateField(reactorPowerProdGo, reactorPowerProdText, (float)powerCapacity);

			// A reactor also fills the consumption rows if it has a ResourceConsumer.
			DoResourceCons(r.ResourceConsumer);
		}

		void DoMedbay()
		{
			var medbay = m.Medbay;

			// Medbay crew spots are the length of the operator spot array, and the row hides when
			// there are none.
			var operatorSpots = m.operatorSpots.Length;
			var secondsPerHp = medbay.secondsPerHp;
			var organicsPerHp = medbay.organicsPerHp;

			SafeListAdd("heals crewmembers");
			SafeListAdd("{0} crew spots", (float)operatorSpots);
			SafeListAdd("crew seconds to regen HP: {0:0.0}", secondsPerHp);
			SafeUpdateField(medbayHealSpotsGo, medbayHealSpotsText, (float)operatorSpots);
			SafeUpdateField(medbayHealSpeedGo, medbayHealSpeedText, secondsPerHp, "{0:0.0}");
			SafeListAdd("1 HP takes {0} organics", (float)organicsPerHp);
			SafeUpdateField(medbayOrganicsPerHpGo, medbayOrganicsPerHpText, (float)organicsPerHp);
		}

		/// <summary>
		/// Jammer, Fighter, StorageContainer, Dronebay and the remaining empty handlers write no
		/// type-specific rows; only DoIt's shared stats apply.
		/// </summary>
		void DoJammer()
		{
		}

		void DoNuke()
		{
			var nuke = m.Nuke;

			SafeListAdd("damage area radius: {0:0.0}", nuke.damageAreaRadius);
			SafeListAdd("damage to modules: {0} HP", (float)nuke.damageToModules);
			SafeListAdd("damage to ships: {0} HP", (float)nuke.damageToShips);
			SafeListAdd("damage to crew: {0} HP", (float)nuke.damageToCrew);

			SafeUpdateField(nukeDmgAreaGo, nukeDmgAreaText, nuke.damageAreaRadius, "{0:0.0}");
			SafeUpdateField(nukeDmgToModulesGo, nukeDmgToModulesText, (float)nuke.damageToModules);
			SafeUpdateField(nukeDmgToShipsGo, nukeDmgToShipsText, (float)nuke.damageToShips);
			SafeUpdateField(nukeDmgToCrewGo, nukeDmgToCrewText, (float)nuke.damageToCrew);
		}

		void DoMaterialsConverter()
		{
			var conv = m.MaterialsConverter;

			DoResourceCons(conv.ResourceConsumer);
			DoResourceProd(conv.ResourceProducer);
		}

		void DoFighter()
		{
		}

		/// <summary>
		/// Shows each resource's current amount against its capacity, for both the list and the UI.
		/// </summary>
		void DoMultiContainer()
		{
			var cm = m.Container;

			int fuel = cm.Fuel;
			int maxFuel = cm.MaxFuel;
			int organics = cm.Organics;
			int maxOrganics = cm.MaxOrganics;
			int explosives = cm.Explosives;
			int maxExplosives = cm.MaxExplosives;
			int exotics = cm.Exotics;
			int maxExotics = cm.MaxExotics;
			int synthetics = cm.Synthetics;
			int maxSynthetics = cm.MaxSynthetics;
			int metals = cm.Metals;
			int maxMetals = cm.MaxMetals;

			// The current amount is concatenated into the format, and only the capacity is the
			// formatted value. A zero capacity drops the line; otherwise fuel 3 of 10 reads "fuel:
			// 3/10".
			SafeListAdd("fuel: " + fuel + "/{0}", maxFuel);
			SafeListAdd("organics: " + organics + "/{0}", maxOrganics);
			SafeListAdd("explosives: " + explosives + "/{0}", maxExplosives);
			SafeListAdd("exotics: " + exotics + "/{0}", maxExotics);
			SafeListAdd("synthetics: " + synthetics + "/{0}", maxSynthetics);
			SafeListAdd("metals: " + metals + "/{0}", maxMetals);

			// A zero capacity passes null, which hides the row. Otherwise the text reads, for
			// example, "3 / 10".
			SafeUpdateField(fuelContCurGo, fuelContCurText, (maxFuel == 0) ? null : (fuel + " / " + maxFuel));
			SafeUpdateField(organicsContCurGo, organicsContCurText, (maxOrganics == 0) ? null : (organics + " / " + maxOrganics));
			SafeUpdateField(explosivesContCurGo, explosivesContCurText, (maxExplosives == 0) ? null : (explosives + " / " + maxExplosives));
			SafeUpdateField(exoticsContCurGo, exoticsContCurText, (maxExotics == 0) ? null : (exotics + " / " + maxExotics));
			SafeUpdateField(syntheticsContCurGo, syntheticsContCurText, (maxSynthetics == 0) ? null : (synthetics + " / " + maxSynthetics));
			SafeUpdateField(metalsContCurGo, metalsContCurText, (maxMetals == 0) ? null : (metals + " / " + maxMetals));
		}

		void DoStorageContainer()
		{
		}

		void DoCryosleep()
		{
			var operatorSpots = m.operatorSpots.Length;

			SafeListAdd("sleeping crew won't consume resources");
			SafeListAdd("{0} crew spots", (float)operatorSpots);
			SafeUpdateField(cryoSleepSpotsGo, cryoSleepSpotsText, (float)operatorSpots);
		}

		void DoDronebay()
		{
		}

		/// <summary>
		/// An organics generator also shows container rows when it has a Container.
		/// </summary>
		void DoOrganicsGen()
		{
			DoResourceProd(m.OrganicsGen.ResourceProducer);
			if (m.Container != null)
			{
				DoMultiContainer();
			}
		}

		void DoPassiveCombatSensor()
		{
		}

		void DoPassiveECM()
		{
		}

		void DoCombatSensor()
		{
		}

		void DoIntegrity()
		{
		}

		void DoInternalDecoy()
		{
		}

		void DoExternalDecoy()
		{
		}

		void DoOther()
		{
		}

		/// <summary>
		/// A null producer writes nothing, so production rows keep the state they were given
		/// earlier for this target.
		/// </summary>
		void DoResourceProd(ResourceProducer p)
		{
			if (null == p)
			{
				return;
			}

			// Efficiency is a multiplier, and subtracting 1 gives the fraction above or below
			// nominal.
			var effPercent = (p.productionEfficiency - 1f);
			// Speeds are per second and multiplied by 60 for per-minute display. For example, 0.5
			// becomes 30.0.
			var fuel = p.fuelProductionSpeed * 60f;
			var orga = p.organicsProductionSpeed * 60f;
			var expl = p.explosivesProductionSpeed * 60f;
			var exot = p.exoticsProductionSpeed * 60f;
			var syns = p.syntheticsProductionSpeed * 60f;
			var meta = p.metalsProductionSpeed * 60f;

			SafeListAdd("+{0:0.0} fuel/minute", fuel);
			SafeListAdd("+{0:0.0} organics/minute", orga);
			SafeListAdd("+{0:0.0} explosives/minute", expl);
			SafeListAdd("+{0:0.0} exotics/minute", exot);
			SafeListAdd("+{0:0.0} synthetics/minute", syns);
			SafeListAdd("+{0:0.0} metals/minute", meta);

			// Bonus is rate times (efficiency - 1). For example, 30.0 at efficiency 1.25 gives
			// +7.5 in green. Efficiency 1 gives +0.0, still green.
			SafeUpdateField(fuelProdGo, fuelProdText, fuelProdBonus, fuel, fuel * effPercent, "{0:0.0}", "{0:+0.0;-0.0}");
			SafeUpdateField(organicsProdGo, organicsProdText, organicsProdBonus, orga, orga * effPercent, "{0:0.0}", "{0:+0.0;-0.0}");
			SafeUpdateField(explosivesProdGo, explosivesProdText, explosivesProdBonus, expl, expl * effPercent, "{0:0.0}", "{0:+0.0;-0.0}");
			SafeUpdateField(exoticsProdGo, exoticsProdText, exoticsProdBonus, exot, exot * effPercent, "{0:0.0}", "{0:+0.0;-0.0}");
			SafeUpdateField(syntheticsProdGo, syntheticsProdText, syntheticsProdBonus, syns, syns * effPercent, "{0:0.0}", "{0:+0.0;-0.0}");
			SafeUpdateField(metalsProdGo, metalsProdText, metalsProdBonus, meta, meta * effPercent, "{0:0.0}", "{0:+0.0;-0.0}");
		}

		/// <summary>
		/// Mirrors DoResourceProd without a bonus. The list lines carry a leading minus, while the
		/// UI shows the plain per-minute amount.
		/// </summary>
		void DoResourceCons(ResourceConsumer c)
		{
			if (null == c)
			{
				return;
			}

			var fuel = c.fuelConsumptionSpeed * 60f;
			var orga = c.organicsConsumptionSpeed * 60f;
			var expl = c.explosivesConsumptionSpeed * 60f;
			var exot = c.exoticsConsumptionSpeed * 60f;
			var syns = c.syntheticsConsumptionSpeed * 60f;
			var meta = c.metalsConsumptionSpeed * 60f;

			SafeListAdd("-{0:0.0} fuel/minute", fuel);
			SafeListAdd("-{0:0.0} organics/minute", orga);
			SafeListAdd("-{0:0.0} explosives/minute", expl);
			SafeListAdd("-{0:0.0} exotics/minute", exot);
			SafeListAdd("-{0:0.0} synthetics/minute", syns);
			SafeListAdd("-{0:0.0} metals/minute", meta);

			SafeUpdateField(fuelConsGo, fuelConsText, fuel, "{0:0.0}");
			SafeUpdateField(organicsConsGo, organicsConsText, orga, "{0:0.0}");
			SafeUpdateField(explosivesConsGo, explosivesConsText, expl, "{0:0.0}");
			SafeUpdateField(exoticsConsGo, exoticsConsText, exot, "{0:0.0}");
			SafeUpdateField(syntheticsConsGo, syntheticsConsText, syns, "{0:0.0}");
			SafeUpdateField(metalsConsGo, metalsConsText, meta, "{0:0.0}");
		}
	}
}
