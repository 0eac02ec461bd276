/*
 * Gives each star GameObject in the array a name from GenerateRandomName.Gen and writes it into
 * the "name" string variable of the star's FSM. When alterGameObjectNameToo is set, the name is
 * also appended to the GameObject's own name.
 */
using HutongGames.PlayMaker;

namespace SOLRETOR.PlaymakerAction
{
[ActionCategory("SOLRETOR")]
[Tooltip("Names stars randomly")]
public class NameStars : FsmStateAction
{
    [Tooltip("Each GO must have FSM on it and it has to contain \"name\" variable. Otherwise it won't be named")]
    [ArrayEditor(VariableType.GameObject)]
    public FsmArray starGOs;
    public bool alterGameObjectNameToo;

    //---------------------------------------------------------------------------

    public override void OnEnter()
    {
        // Finish is called first, but DoIt still runs in this same OnEnter call.
        Finish();
        DoIt();
    }
    
    //---------------------------------------------------------------------------

    void DoIt()
    {
        object[] values = starGOs.Values;
        if (values == null)
        {
            return;
        }

        foreach (var val in values)
        {
            var go = val as UnityEngine.GameObject;
            if (go != null)
            {
                // Entries that are not GameObjects, have no PlayMakerFSM or have no "name"
                // variable are skipped without error.
                var fsm = go.GetComponent<PlayMakerFSM>();
                if (fsm != null)
                {
                    var name = fsm.FsmVariables.FindFsmString("name");
                    if (name != null)
                    {
                        string genName = GenerateRandomName.Gen();
                        name.Value = genName;
                        if (alterGameObjectNameToo)
                        {
                            go.name = go.name + " " + genName;
                        }
                    }
                }
            }
        }
    }
}
}
