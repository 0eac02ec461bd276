/*
 * A PlayMaker action that adds up how far the owner moves each frame and charges the player one
 * fuel unit once the total passes the world's meters-per-fuel figure at the current position. It
 * never finishes, so it keeps consuming fuel until the state exits.
 */
using UnityEngine;

using SOLRETOR.Space;


namespace SOLRETOR.PlaymakerAction
{

[HutongGames.PlayMaker.ActionCategory("SOLRETOR")]
[HutongGames.PlayMaker.Tooltip("Tracks movement and consumes fuel in increments of 1. Runs every frame")]
public class ConsumeFuel : HutongGames.PlayMaker.FsmStateAction
{

    [HutongGames.PlayMaker.RequiredField]
    public HutongGames.PlayMaker.FsmOwnerDefault gameObject;


    /// <summary>
    /// Cached on entry, so the owner target is resolved only once per state visit.
    /// </summary>
    Transform transform;
    float distanceTravelled;
    Vector3 lastPos;


    public override void OnEnter()
    {
        transform = Fsm.GetOwnerDefaultTarget(gameObject).transform;
        lastPos = transform.position;
    }

    public override void OnUpdate()
    {
        PlayerData pd = PerFrameCache.FindPlayerData(Ownership.Owner.Me);
        WorldRules wr = WorldRules.Instance;

        // While player data or rules are missing, lastPos is not updated, so movement during that
        // gap is counted when they return.
        if (pd != null && wr != null)
        {
            distanceTravelled += Vector3.Distance(transform.position, lastPos);
            lastPos = transform.position;
            float mpfu = wr.FuelConsumptionMultiplier(transform.position, pd.MetersPerFuelUnit);

            // At most one unit is charged per frame, and the leftover is dropped. With mpfu 10 and
            // 25 accumulated, 1 unit is consumed, 25 is added to the total, and the counter
            // restarts at 0.
            if (distanceTravelled > mpfu)
            {
                pd.Fuel.Consume(1, "movement");
                pd.distanceTravelled += distanceTravelled;
                distanceTravelled = 0;
            }
        }
    }
}

} // END namespace SOLRETOR.PlaymakerAction
