/*
 * On entry, looks up PlayerData for the chosen owner and passes it to TakeRepAndApplyEffects on
 * the Perk of each prefab in the array. Null entries and prefabs without a Perk are skipped. If no
 * PlayerData is found, noPlayerDataEvent is sent and nothing is applied.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {

	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class ApplyPerkEffects : FsmStateAction {
        [ArrayEditor(VariableType.GameObject)]
        public FsmArray perkPrefabs;
        public FsmEvent noPlayerDataEvent;
        [Tooltip("On which dataset it operates on")]
        [ObjectType(typeof(Ownership.Owner))]
        public FsmEnum ownership = new FsmEnum() { Value = Ownership.Owner.Me };

        public override void OnEnter() {
			DoIt();
		}

		private void DoIt() {
            var owner = (Ownership.Owner)ownership.Value;
            PlayerData pd = PerFrameCache.FindPlayerData(owner);
            if (pd == null) {
                Fsm.Event(noPlayerDataEvent);
                Finish();
                return;
            }
            foreach (GameObject perkProto in perkPrefabs.Values) {
                if (perkProto != null) {
                    // The Perk is read from the prefab itself, which is not instantiated.
                    var perk = perkProto.GetComponent<Perk>();
                    if (perk != null) {
                        perk.TakeRepAndApplyEffects(pd);
                    }
                }
            }

            Finish();
		}
	}
}
