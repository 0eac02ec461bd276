/*
 * Shows or hides a status indicator for the parent ModuleData, at Start and in every LateUpdate.
 * Each enabled bool selects one problem condition, such as damage, lack of power, ammo or
 * operators. visualizeIf decides whether all or any of the selected conditions must be present, or
 * must be absent. The result sets visulizingGO active and visualizingBeh enabled, writing only
 * when the state differs. rootToRotate is reset to identity every frame, so it stays unrotated in
 * world space whatever the module's orientation.
 */
using UnityEngine;
using System;

namespace SOLRETOR {
	public class ModuleStatusVisualizer : MonoBehaviourExtended
	{
		public enum VisualizeIf
		{
			AllConditionsTrue,
			AllConditionsFalse,
			AnyConditionTrue,
			AnyConditionFalse
		}
		
		public Transform rootToRotate;
		public VisualizeIf visualizeIf;

		[Header("Conditions")]
		public bool broken;
		[Tooltip("There's not enough power, but power is needed NOW")]
		public bool notEnoughPower;
		public bool notEnoughAmmo;
		[Tooltip("In case it's operational, but there are no operators there")]
		public bool notEnoughOperators;
		public bool notAllOperatorsPresent;
		[Tooltip("In case it's broken, but there are no repairers there")]
		public bool notEnoughRepairers;
		[Tooltip("There's not enough power, but power is NOT needed (maybe there's no crew)")]
		public bool notPowered;
		[Tooltip("This will be activated when the status is true. Note that for example when the module doesn't need power NoPower status will never be")]
		public GameObject visulizingGO;
		public Behaviour visualizingBeh;

		/// <summary>
		/// Searches this object and its parents for the nearest ModuleData.
		/// </summary>
		private ModuleData Module { get { return this.GetCachedComponentInParent<ModuleData>(true); }}

		void Start()
		{
			UpdateData();
		}

		void LateUpdate()
		{
			UpdateData();
		}

		void UpdateData()
		{
			var mod = Module;
			// Without a module, the indicator keeps whatever state it last had.
			if (mod == null)
				return;

			if (rootToRotate != null)
				rootToRotate.rotation = Quaternion.identity;

			var cond = false;
			switch(visualizeIf) {
			case VisualizeIf.AllConditionsTrue: {
				// Unselected conditions pass, so with none selected the result is true. Example:
				// broken and notEnoughPower are selected and the module is damaged but powered, so
				// the result is false.
				cond =    (!broken               || (broken && !mod.Healthy))
				       && (!notEnoughPower       || (notEnoughPower && !mod.EnoughPower))
				       && (!notEnoughAmmo        || (notEnoughAmmo && !mod.EnoughExplosives))
				       && (!notEnoughOperators   || (notEnoughOperators && !mod.EnoughOps))
				       && (!notAllOperatorsPresent || (notAllOperatorsPresent && !mod.AllOpsPresent))
				       && (!notEnoughRepairers   || notEnoughRepairers && !mod.EnoughRepairers)
				       && (!notPowered           || (notPowered && !mod.IsPowered));
				break; }
			case VisualizeIf.AllConditionsFalse: {
				// Every selected condition must be absent; with none selected the result is true.
				cond =    (!broken               || (broken && mod.Healthy))
				       && (!notEnoughPower       || (notEnoughPower && mod.EnoughPower))
				       && (!notEnoughAmmo        || (notEnoughAmmo && mod.EnoughExplosives))
				       && (!notEnoughOperators   || (notEnoughOperators && mod.EnoughOps))
				       && (!notAllOperatorsPresent || (notAllOperatorsPresent && mod.AllOpsPresent))
				       && (!notEnoughRepairers   || notEnoughRepairers && mod.EnoughRepairers)
				       && (!notPowered           || (notPowered && mod.IsPowered));
				break; }
			// True if any selected condition is currently absent; with none selected the result is
			// false.
			case VisualizeIf.AnyConditionFalse:
				cond = false;
				if (broken && mod.Healthy)
					cond = true;
				if (notEnoughPower && mod.EnoughPower)
					cond = true;
				if (notEnoughAmmo && mod.EnoughExplosives)
					cond = true;
				if (notEnoughOperators && mod.EnoughOps)
					cond = true;
				if (notAllOperatorsPresent && mod.AllOpsPresent)
					cond = true;
				if (notEnoughRepairers && mod.EnoughRepairers)
					cond = true;
				if (notPowered && mod.IsPowered)
					cond = true;
				break;
			case VisualizeIf.AnyConditionTrue:
				// True if any selected condition currently holds.
				cond = false;
				if (broken && !mod.Healthy)
					cond = true;
				if (notEnoughPower && !mod.EnoughPower)
					cond = true;
				if (notEnoughAmmo && !mod.EnoughExplosives)
					cond = true;
				if (notEnoughOperators && !mod.EnoughOps)
					cond = true;
				if (notAllOperatorsPresent && !mod.AllOpsPresent)
					cond = true;
				if (notEnoughRepairers && !mod.EnoughRepairers)
					cond = true;
				if (notPowered && !mod.IsPowered)
					cond = true;
				break;
			default:
				// Reached only by a VisualizeIf value outside the four declared members.
				throw new NotImplementedException("VisualizeIf=" + visualizeIf + " not implemented");
			}

			if (visulizingGO != null && visulizingGO.activeSelf != cond)
				visulizingGO.SetActive(cond);
			if (visualizingBeh != null && visualizingBeh.enabled != cond)
				visualizingBeh.enabled = cond;
		}
	}
}
