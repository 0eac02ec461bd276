/*
 * A PlayMaker action that picks an attacker and a target for the owner GameObject, then finishes
 * at once. The source is a random unpacked module inside the owner's hierarchy that has the
 * owner's side. The target is an unpacked module of the opposing side, chosen either uniformly or
 * biased toward nearer modules. With probability chooseShipLikelyness the target is replaced by
 * that module's parent Ship when one exists. If the owner, its Ownership component, or either
 * module list is missing or empty, the outputs are left unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace SOLRETOR.PlaymakerAction
{

[HutongGames.PlayMaker.ActionCategory("SOLRETOR")]
[HutongGames.PlayMaker.Tooltip("...")]
public class ChooseAttackTarget : HutongGames.PlayMaker.FsmStateAction
{
    public HutongGames.PlayMaker.FsmOwnerDefault gameObject;

    public HutongGames.PlayMaker.FsmFloat chooseShipLikelyness;

    public HutongGames.PlayMaker.FsmBool chooseClosestMoreOften;

    public HutongGames.PlayMaker.FsmGameObject storeSource;

    public HutongGames.PlayMaker.FsmGameObject storeTarget;


    public override void OnEnter()
    {
        DoIt();

        Finish();
    }

    void DoIt()
    {
        GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
        if (go == null)
        {
            return;
        }

        // The Ownership on the owner object decides which side counts as ours for both module
        // searches.
        Ownership myOwnership = go.GetComponent<Ownership>();
        if (myOwnership == null)
        {
            return;
        }

        Ownership.Owner myOwnerType = myOwnership.GetOwner();
        // Every owner other than Me is treated as Enemy's enemy being Me, and Me's enemy is Enemy.
        Ownership.Owner enemyOwnerType = (myOwnerType == Ownership.Owner.Me ? Ownership.Owner.Enemy : Ownership.Owner.Me);

        Transform goTransform = go.transform;

        // IsChildOf also matches the transform itself. Only our modules are limited to this
        // hierarchy, while enemy modules may be anywhere.
        List<ModuleData> myModules = PerFrameCache.FindModules(m =>
                                              m != null &&
                                              m.transform.IsChildOf(goTransform) &&
                                              m.Ownership.GetOwner() == myOwnerType &&
                                              !m.IsPackedForStoring);

        List<ModuleData> enemyModules = PerFrameCache.FindModules(m =>
                                              m != null &&
                                              m.Ownership.GetOwner() == enemyOwnerType &&
                                              !m.IsPackedForStoring);

        // An early return here leaves storeSource and storeTarget holding whatever they held
        // before.
        if (myModules.Count <= 0 || enemyModules.Count <= 0)
        {
            return;
        }

        ModuleData myRnd = myModules[UnityEngine.Random.Range(0, myModules.Count)];
        ModuleData enemyRnd;

        if (chooseClosestMoreOften.Value)
        {
            // find closest ship
            Vector2 myPos = go.transform.position;
            // Sorted ascending by distance, so index 0 is the nearest enemy module.
            enemyModules.Sort((ModuleData a, ModuleData b) =>
                              {
                                  var da = Vector2.Distance(a.transform.position, myPos);
                                  var db = Vector2.Distance(b.transform.position, myPos);
                                  return da.CompareTo(db);
                              });

            // prefer items that are closer
            float val = UnityEngine.Random.value;
            // Squaring the random value concentrates results near zero; scaling it by the enemy
            // count then favours the closer enemies at the start of the list.
            int range = (int) (val * val * enemyModules.Count);
            // With 4 enemies, val 0.5 gives 0.25 × 4 = 1, so index 1, and val 0.9 gives 3.24, so
            // index 3. Random.value can be exactly 1, which would give 4, so Min caps the index at
            // 3.
            int idx = Mathf.Min(range, enemyModules.Count - 1);
            enemyRnd = enemyModules[idx];
        }
        else
        {
            // ensure random ship
            enemyRnd = enemyModules[UnityEngine.Random.Range(0, enemyModules.Count)];
        }

        storeSource.Value = myRnd.gameObject;

        // A likeliness of 0.3 targets the ship in roughly 30% of calls. A value of 0 or below
        // never does.
        if (UnityEngine.Random.value < chooseShipLikelyness.Value)
        {
            // Falls back to the module itself when it has no Ship above it.
            Ship ship = enemyRnd.GetCachedComponentInParent<Ship>(false);
            if (ship != null)
            {
                storeTarget.Value = ship.gameObject;
            }
            else
            {
                storeTarget.Value = enemyRnd.gameObject;
            }
        }
        else
        {
            storeTarget.Value = enemyRnd.gameObject;
        }
    }
}

} // END namespace SOLRETOR.PlaymakerAction
