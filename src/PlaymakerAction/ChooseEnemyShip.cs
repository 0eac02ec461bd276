/*
 * A PlayMaker action that lets the mouse pick an enemy fighter. The chosen fighter is the first
 * one in the fleet whose camera viewport contains the cursor. The action stores that fighter's
 * GameObject and position and, when a turret is given, the aim angle from the turret, then sends
 * gotTarget. Otherwise it sends didntGetTarget.
 */
using JetBrains.Annotations;
using UnityEngine;

using SOLRETOR.Space;


namespace SOLRETOR.PlaymakerAction
{

[HutongGames.PlayMaker.ActionCategory("SOLRETOR")]
[HutongGames.PlayMaker.Tooltip("...")]
public class ChooseEnemyShip : HutongGames.PlayMaker.FsmStateAction
{

    [HutongGames.PlayMaker.ObjectType(typeof(UnfriendlyFleet))]
    public HutongGames.PlayMaker.FsmObject enemy;

    public bool everyFrame;

    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
    public HutongGames.PlayMaker.FsmGameObject storeEnemyShip;

    public HutongGames.PlayMaker.FsmGameObject shootingTurret;

    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
    public HutongGames.PlayMaker.FsmFloat storeShootingAngle;

    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
    public HutongGames.PlayMaker.FsmVector3 storeEnemyShipPos;

    public HutongGames.PlayMaker.FsmEvent gotTarget;
    public HutongGames.PlayMaker.FsmEvent didntGetTarget;


    public override void OnEnter()
    {
        // Finish is called before Choose, so even without everyFrame the choice still runs once
        // and one of the events is sent.
        if (!everyFrame)
        {
            Finish();
        }

        Choose();
    }

    public override void OnUpdate()
    {
        if (everyFrame)
        {
            Choose();
        }
    }

    void Choose()
    {
        UnfriendlyFleet f = enemy.Value as UnfriendlyFleet;

        if (f != null && f.fighterInstances != null)
        {
            // Clearing first means a miss leaves null and zero rather than a stale fighter.
            // storeShootingAngle is not cleared and keeps its last value.
            storeEnemyShip.Value = null;
            storeEnemyShipPos.Value = Vector3.zero;

            for (int i = 0 ; i < f.fighterInstances.Length ; i++)
            {
                Fighter fighter = f.fighterInstances[i];

                if (fighter != null)
                {
                    // pixelRect and Input.mousePosition are both in screen pixels. When viewports
                    // overlap, the fighter earlier in the array wins.
                    if (fighter.fighterCamera.pixelRect.Contains(Input.mousePosition))
                    {
                        storeEnemyShip.Value = fighter.gameObject;
                        storeEnemyShipPos.Value = fighter.transform.position;

                        if (shootingTurret.Value != null)
                        {
                            Vector3 targetDir = storeEnemyShipPos.Value - shootingTurret.Value.transform.position;
                            // The angle is in degrees, measured from +x toward +y. A target
                            // straight above the turret gives 90, and one to its left gives 180.
                            storeShootingAngle.Value = Mathf.Atan2(targetDir.y, targetDir.x) * Mathf.Rad2Deg;
                        }

                        Fsm.Event(gotTarget);
                        return;
                    }
                }
            }
        }

        // Reached when there is no fleet, the fleet has no fighter array, or no fighter's viewport
        // is under the cursor.
        Fsm.Event(didntGetTarget);
    }
}

} // END namespace SOLRETOR.PlaymakerAction
