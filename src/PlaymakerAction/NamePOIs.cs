/*
 * Gives planet POIs a name built from their parent star's "name" FSM variable plus a random Roman
 * numeral. Only GameObjects whose FSM has a "name" string and an "is planet" bool set to true are
 * renamed; other entries in the array are skipped.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
[ActionCategory("SOLRETOR")]
[Tooltip("Names POIs using their host star name and POI type")]
public class NamePOIs : FsmStateAction
{
    [Tooltip("Each GO must have FSM on it and it has to contains \"name\" and \"type\" variable. Otherwise it won't be named")]
    [ArrayEditor(VariableType.GameObject)]
    public FsmArray poiGOs;
    public bool alterGameObjectNameToo;

    /// <summary>
    /// Index 0 is never drawn, because the range used below starts at 1.
    /// </summary>
    static string[] romanNumbersUpToTen = { "0", "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X" };

    //---------------------------------------------------------------------------

    public override void OnEnter()
    {
        // Finishing first does not skip the work: DoIt still runs within this same call.
        Finish();
        DoIt();
    }
    
    //---------------------------------------------------------------------------

    void DoIt()
    {
        object[] values = poiGOs.Values;
        if (values == null)
        {
            return;
        }

        foreach (var val in values)
        {
            var go = val as GameObject;
            if (go != null)
            {
                var fsm = go.GetComponent<PlayMakerFSM>();
                if (fsm != null)
                {
                    var name = fsm.FsmVariables.FindFsmString("name");
                    var isPlanet = fsm.FsmVariables.FindFsmBool("is planet");
                    if (name != null && isPlanet != null && isPlanet.Value)
                    {
                        // If the parent has no FSM or no "name" variable this is null, and null is
                        // still written into the POI's name.
                        string planetName = GetPlanetName(go);
                        name.Value = planetName;
                        if (alterGameObjectNameToo)
                        {
                            go.name = go.name + " " + planetName;
                        }
                    }
                }
            }
        }
    }

    string GetPlanetName(GameObject poiGO)
    {
        var starParent = poiGO.transform.parent;
        if (starParent != null)
        {
            var fsm = starParent.GetComponent<PlayMakerFSM>();
            if (fsm != null)
            {
                var name = fsm.FsmVariables.FindFsmString("name");
                if (name != null)
                {
                    // Integer Random.Range excludes its upper bound, so i runs from 1 to 10; for a
                    // star named Vega and a draw of 4 the result is "Vega IV".
                    int i = UnityEngine.Random.Range(1, 11);
                    return name.Value + " " + romanNumbersUpToTen[i];
                }
            }
        }

        return null;
    }
}
}
