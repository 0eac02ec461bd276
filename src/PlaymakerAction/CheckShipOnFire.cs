/*
 * A PlayMaker action that writes to storeOnFire whether the given owner's ship is burning. It
 * checks once on entry and, when everyFrame is set, again every frame.
 */
using UnityEngine;

using SOLRETOR.Space;


namespace SOLRETOR.PlaymakerAction
{
[HutongGames.PlayMaker.ActionCategory("SOLRETOR")]
[HutongGames.PlayMaker.Tooltip("...")]
public class CheckShipOnFire : HutongGames.PlayMaker.FsmStateAction
{

    [HutongGames.PlayMaker.RequiredField]
    [HutongGames.PlayMaker.ObjectType(typeof(Ownership.Owner))]
    public HutongGames.PlayMaker.FsmEnum owner;

    public HutongGames.PlayMaker.FsmBool storeOnFire;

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
        // Each link from player data to ship to fire may be null, and any missing link yields
        // false instead of an exception.
        PlayerData pd = PerFrameCache.FindPlayerData((Ownership.Owner) owner.Value);
        Ship ship = (pd != null) ? pd.Ship : null;
        Fire fire = (ship != null) ? ship.Fire : null;
        bool onFire = (fire != null) ? fire.IsOnFire() : false;

        storeOnFire.Value = onFire;
    }
}

} // END namespace SOLRETOR.PlaymakerAction
