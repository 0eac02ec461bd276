/*
 * Pairs up warp gates at random and links each pair both ways. It collects objects tagged POI
 * whose names start with Warpgate, seeds Unity's random generator with seed and shuffles the list.
 * It then sets each gate's destination FSM variable to the other gate's arrivals object and points
 * any child line renderer endpoints from one gate to the other.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;
using System;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{    
    [ActionCategory("SOLRETOR")]
    [Tooltip("Finds all warp POIs and links them")]
    public class LinkWarps : FsmStateAction
    {
        const int MAX_ITER_COUNT = 100;

        public FsmInt seed;

        public override void Reset()
        {
            
        }

        public override void OnEnter()
        {
            Finish();

            Link();
        }

        void Link()
        {
            var gos = GameObject.FindGameObjectsWithTag("POI");
            var warps = new List<GameObject>();
            foreach(var go in gos)
            {
                if (go.name.StartsWith("Warpgate"))
                {
                    warps.Add(go);
                }
            }

            // Seeding here also resets Unity's shared random state for whatever draws from it
            // afterwards.
            UnityEngine.Random.InitState(seed.Value);
            SolretorUtil.Shuffle(warps);
            // Gates are taken two at a time, so with five gates the pairs after shuffling are 0-1
            // and 2-3, and the fifth stays unlinked.
            for (int i = 0; i < warps.Count - 1; i += 2)
            {
                // Each gate needs a PlayMakerFSM with destination and arrivals variables.
                var poi1 = warps[i].GetComponent<PlayMakerFSM>();
                var poi2 = warps[i + 1].GetComponent<PlayMakerFSM>();

                poi1.FsmVariables.GetFsmGameObject("destination").Value = poi2.FsmVariables.GetFsmGameObject("arrivals").Value;
                poi2.FsmVariables.GetFsmGameObject("destination").Value = poi1.FsmVariables.GetFsmGameObject("arrivals").Value;

                var lineRendererEps1 = poi1.GetComponentInChildren<LineRendererEndpoints>();
                var lineRendererEps2 = poi2.GetComponentInChildren<LineRendererEndpoints>();
                if (lineRendererEps1 != null)
                {
                    lineRendererEps1.start = poi1.gameObject;
                    lineRendererEps1.end = poi2.gameObject;
                }
                if (lineRendererEps2 != null)
                {
                    lineRendererEps2.start = poi2.gameObject;
                    lineRendererEps2.end = poi1.gameObject;
                }
            }
        }
    }
}
