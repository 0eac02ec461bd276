/*
 * Collects the GameObjects of every unpacked module whose Ownership reports it as an orphan into
 * an array, along with their count. This runs once on enter, or each frame when everyFrame is set.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Picks leftover modules from scene into an array (after battle loot)")]
    public class GetOrphanedModules : FsmStateAction
    {
        [UIHint(UIHint.Variable)]
        [ArrayEditor(VariableType.GameObject, "", 0, 0, 65536)]
        public FsmArray storeModuleGOs;

        [UIHint(UIHint.Variable)]
        public FsmInt storeModuleCount;

        public bool everyFrame;

        public override void OnEnter()
        {
            DoIt();
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoIt();
        }

        void DoIt()
        {
            var allOrphanedModules = PerFrameCache.FindModules(m => !m.IsPackedForStoring && m.Ownership.GetIsOrphan());
            // A fresh array is built on each call, so the FSM never shares it with a later
            // refresh. An empty result yields an empty array and a count of 0.
            var goList = new GameObject[allOrphanedModules.Count];
            for (var modIdx = 0; modIdx < allOrphanedModules.Count; modIdx++)
            {
                goList[modIdx] = allOrphanedModules[modIdx].gameObject;
            }
            storeModuleGOs.Values = goList;
            storeModuleCount.Value = goList.Length;
        }
    }
}
