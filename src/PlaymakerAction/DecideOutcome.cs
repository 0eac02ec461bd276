/*
 * Rolls the result of one weapon shot and stores it as an outcome code and a damage value in FSM
 * integers. CalcChances turns the shooter's fighter or parent ship accuracy, the weapon's
 * accuracy, crit chance and attack, and the target's dodge and deflection into chances and base
 * damage. OnEnter reads the owner's ModuleData and calls CalcChances with the target. It then
 * draws random numbers against the damage chance and the crit chance, with a fixed fallback for
 * hull hits.
 */
namespace SOLRETOR.PlaymakerAction
{
    using System;
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;
    [ActionCategory("SOLRETOR")]
    [Tooltip("Instantiates projectile or beam prefabs at barrel tips. Sets Projectile or Beam component target value")]
    public class DecideOutcome : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(ModuleData))]
        [Tooltip("Takes moduleIndex from ModuleData component on this GO")]
        public FsmOwnerDefault gameObject;

		/// <summary>Target GO we're shooting, ???</summary>
        [Tooltip("Target GO we're shooting, ???")]
        public FsmGameObject target;

        public FsmInt storeResult;

        public FsmInt storeDamage;
		// -----------------------------------------------------------------------------------------
		public static void CalcChances(
			out float targetDamageChance, 
            out float targetDeflectChance,
            out float targetCritChance,
			out int damagePoints,
			ModuleData sourceModule, 
            GameObject target)
        {
            // With no Weapon on the module, weapon accuracy, crit chance and damage all come out
            // as zero below.
            WeaponModule sourceModuleWeapon = sourceModule.Weapon;
			Fighter ownFighter = sourceModule.GetCachedComponent<Fighter>(true);
			Ship ownShip = sourceModule.GetCachedComponentInParent<Ship>(false);
			bool isFighterModule = ownFighter != null;

			Ship targetShip = target.GetComponent<Ship>();
			Fighter targetFighter = target.GetComponent<Fighter>();
			ModuleData targetModuleData = target.GetComponent<ModuleData>();
			Ship targetModuleOwnerShip = (null != targetModuleData) ? targetModuleData.GetCachedComponentInParent<Ship>(false) : (null);

            // A target counts as a plain ship only by its tag, whatever components it carries.
            bool isValidJustShip = (target.tag == "IntViewShip");
			bool isFighter = (null != targetFighter);
			// A ModuleData on a fighter is ignored here, so fighters take the fighter branch for
			// dodge and deflect.
			bool isValidModule = (null != targetModuleData) && (false == isFighter);

			// Fighter accuracy is used as it is, but ship ToHitPercent is scaled by 0.01, so a
			// ToHitPercent of 60 gives 0.6; a module with neither a fighter nor a parent ship gets
			// 0.
			float sourceShipAccuracy = isFighterModule 
                ? ownFighter.accuracy 
                : 0.01f * (ownShip != null ? ownShip.ToHitPercent : 0);

			float sourceModuleWeaponAccuracy = (null != sourceModuleWeapon) ? sourceModuleWeapon.Accuracy : 0f;

			// Dodge is chosen in this order: a tagged ship uses its own DodgePercent, then a
			// module uses its owning ship's DodgePercent, then a fighter uses its dodge scaled by
			// 0.01; anything else has no dodge.
			float targetDodgePercent = 0f;
			if (isValidJustShip) {
				targetDodgePercent = (targetShip != null ? targetShip.DodgePercent : (0)) * 0.01f;
			} else if (isValidModule) {
				targetDodgePercent = 0.01f * ((targetModuleOwnerShip != null) ? targetModuleOwnerShip.DodgePercent : (0));
			} else if (isFighter) {
				targetDodgePercent = 0.01f * targetFighter.dodge;
            }

			// Example: ToHitPercent 60, weapon Accuracy 0.2, owning ship DodgePercent 15 and
			// module deflectionPercent 10 give a damage chance of 0.6 + 0.2 - 0.15 - 0.1 = 0.55.
			// The result is clamped to the 0 to 1 range.
			float targetModuleDeflectPercent = (null != targetModuleData) ? (targetModuleData.deflectionPercent * 0.01f) : (0f);

            // simple chance calculations
			targetDamageChance = Mathf.Clamp01(sourceShipAccuracy + sourceModuleWeaponAccuracy - targetDodgePercent - targetModuleDeflectPercent);
            // Ships and modules report the module deflection fraction, while fighters report their
            // deflect value unscaled.
            targetDeflectChance = ((isValidJustShip || isValidModule) ?
                targetModuleDeflectPercent :
                (isFighter
                    ? targetFighter.deflect
                    : 0f));
			targetCritChance = ((sourceModuleWeapon != null) ? sourceModuleWeapon.CritChance : 0f);
			// get damage in one calc
			damagePoints = (sourceModuleWeapon != null) ? sourceModuleWeapon.attack : (0);
		}
		/// <summary>
		/// Finish is called first, so the state completes this frame even on the early return. With
		/// no target, storeResult and storeDamage keep their previous values.
		/// </summary>
		public override void OnEnter()
        {
			Finish();
			if (target.Value == null) {
				return;
			}

            // damage/miss chance
            ModuleData moduleWeSitOn = (Fsm.GetOwnerDefaultTarget(gameObject).GetComponent<ModuleData>());
			float targetDamageChance, targetDeflectChance, targetCritChance;
			int damagePoints;
            CalcChances(
                out targetDamageChance, 
                out targetDeflectChance,
                out targetCritChance,
                out damagePoints,
				moduleWeSitOn,
				target.Value);
			DecidedResult decidedOutcome = DecidedResult.None;
			// Three separate draws are used. A failed hit still becomes a hull hit 30% of the
			// time. With a damage chance of 0.55, that gives a hit or crit 55% of the time, a hull
			// hit 0.45 × 0.3 = 13.5% and a miss 31.5%.
			if (UnityEngine.Random.value < targetDamageChance) {
				bool wasCritAttack = (UnityEngine.Random.value < targetCritChance);
				decidedOutcome = wasCritAttack ? DecidedResult.CritHitDoubleDamage : DecidedResult.Hit;
			} else if (UnityEngine.Random.value < 0.3f) { // hard-coded value
				// just damages hull
				decidedOutcome = DecidedResult.HullHit;
			} else {
				// let's see attack failed
				decidedOutcome = DecidedResult.Miss;
			}
			// The enum is stored as its int value. The damage is the weapon's attack unchanged,
			// whatever the outcome, including misses and crits.
			storeResult.Value = (int)decidedOutcome;
			storeDamage.Value = damagePoints;
        }
    }
}
