/*
 * For each target whose PlayMakerFSM holds a float variable with the configured name, rolls a
 * random number. If the roll falls below that float, a randomly chosen prefab is instantiated as
 * the target's child. Targets without an FSM or without the variable are skipped. The whole pass
 * runs once on state entry.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    /// <summary>
    /// For each Target instantiate and add a Prefab as a child
    /// when that Target has a chance variable and it's lucky
    /// </summary>
    [ActionCategory("SOLRETOR")]
    [Tooltip("For each Target instantiate and add a Prefab as a child when that Target has a chance variable and it's lucky")]
    public class AddPrefabsByChance : FsmStateAction
    {
        [Tooltip("Some of these will get a child")]
        [ArrayEditor(VariableType.GameObject)]
        public FsmArray targets;

        [Tooltip("For each prefab to be instantiated, it's taken randomly from here")]
        [ArrayEditor(VariableType.GameObject)]
        public FsmArray prefabSelection;

        [Tooltip("Each target that can get a child must have a float variable with this name in range 0..1")]
        public FsmString fsmChanceFloatVarName;

        public FsmBool resetLocalTRS;

        public override void OnEnter()
        {
            Finish();

            DoIt();
        }

        void DoIt()
        {
            // With no targets, no prefabs or an empty variable name, nothing happens.
            if (targets.Length <= 0 || prefabSelection.Length <= 0 || string.IsNullOrEmpty(fsmChanceFloatVarName.Value))
                return;

            foreach (GameObject go in targets.Values)
            {
                var fsm = go.GetComponent<PlayMakerFSM>();
                if (fsm == null)
                    continue;

                // Only the PlayMakerFSM returned by GetComponent is searched for the variable.
                var chance = fsm.FsmVariables.FindFsmFloat(fsmChanceFloatVarName.Value);
                if (chance != null)
                {
                    // Random.value lies in 0..1, so a chance of 0.25 adds a child about one time
                    // in four. A chance of 0 or below never adds one, and a chance above 1 always
                    // does.
                    var r = UnityEngine.Random.value;
                    if (r < chance.Value)
                        Add(go);
                }
            }
        }

        void Add(GameObject go)
        {
            // The integer overload of Random.Range excludes the upper bound, so with 3 prefabs the
            // index is 0, 1 or 2.
            var r = UnityEngine.Random.Range(0, prefabSelection.Length);

            var prefab = prefabSelection.Values[r] as GameObject;
            if (prefab == null)
            {
                Debug.LogError("One of the prefab selection elements is null" + " i:" + r + " len: " + prefabSelection.Length);
                return;
            }

            // The instance is parented while keeping its world placement. When resetLocalTRS is
            // set, its local position, rotation and scale are then reset to sit exactly on the
            // target.
            var instantiated = UnityEngine.Object.Instantiate(prefab);
            var instTr = instantiated.transform;
            instTr.SetParent(go.transform);
            if (resetLocalTRS.Value)
            {
                instTr.localPosition = Vector3.zero;
                instTr.localRotation = Quaternion.identity;
                instTr.localScale = Vector3.one;
            }
        }
    }
}
