/*
 * On entry, sets the health of each module GameObject in the array. In MinMaxPercent mode, health
 * becomes MaxHealth reduced by a random percent between min and max, clamped between 0 (or 1) and
 * MaxHealth. The other mode leaves modules untouched.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {

	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class ApplyDamageToModules : FsmStateAction {
        public enum How {
            DontApplyDamage,
            MinMaxPercent
        }

		[ArrayEditor(VariableType.GameObject)]
		public FsmArray modules;
        [ObjectType(typeof(How))]
        public FsmEnum how;
		public FsmFloat damagePercentMin;
		public FsmFloat damagePercentMax;
		public FsmBool leaveAtLeastOneHealth;

		public override void OnEnter() {
			Finish();
			foreach (var mod in modules.Values) {
				var go = mod as GameObject;
				if (go != null) {
					var how = (How)this.how.Value;
					if (how != How.MinMaxPercent) {
						continue;
					}
					var modData = go.GetComponent<ModuleData>();
					// With MaxHealth 50 and a rolled percent of 30, round(50 × 0.7) gives health
					// 35.
					int health = Mathf.RoundToInt(modData.MaxHealth * ((100 - Random.Range(damagePercentMin.Value, damagePercentMax.Value)) * 0.01f));
					modData.Health = Mathf.Clamp(health, leaveAtLeastOneHealth.Value ? 1 : 0, modData.MaxHealth);
				}
			}
		}
	}
}
