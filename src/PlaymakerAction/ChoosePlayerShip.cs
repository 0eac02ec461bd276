/*
 * A PlayMaker action that picks what an attacking module shoots at. With the attacker's crit
 * chance it picks a random object tagged Module; otherwise it picks the object tagged IntViewShip.
 * It stores the target, the crit flag, and the turret's aim angle toward the target, either once
 * or every frame.
 */
using JetBrains.Annotations;
using UnityEngine;


namespace SOLRETOR.PlaymakerAction
{

[HutongGames.PlayMaker.ActionCategory("SOLRETOR")]
[HutongGames.PlayMaker.Tooltip("Chooses mothership OR mothership module (if critical hit) as a target. Calculates shooting angle for turret too")]
public class ChoosePlayerShip : HutongGames.PlayMaker.FsmStateAction
{

    [HutongGames.PlayMaker.CheckForComponent(typeof(ModuleData))]
    [HutongGames.PlayMaker.RequiredField]
    public HutongGames.PlayMaker.FsmOwnerDefault gameObject;

    public bool everyFrame;

    public HutongGames.PlayMaker.FsmGameObject shootingTurret;

    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
    public HutongGames.PlayMaker.FsmGameObject storeTarget;

    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
    public HutongGames.PlayMaker.FsmFloat storeShootingAngle;

    [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
    public HutongGames.PlayMaker.FsmBool storeCritical;


    public override void OnEnter()
    {
        Choose();

        if (!everyFrame)
        {
            Finish();
        }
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
        // Precondition: the owner must have a ModuleData, a target must be found, and
        // shootingTurret must be set, because all three are dereferenced directly.
        ModuleData attacker = Fsm.GetOwnerDefaultTarget(gameObject).GetComponent<ModuleData>();
        // Only weapon modules can score a crit. A CritChance of 0.1 gives roughly one crit in ten
        // calls, and every other module type gets 0.
        float critChance = (attacker.type == ModuleData.Type.Weapon) ? attacker.Weapon.CritChance : 0;

        GameObject targetCandidate = null;

        bool crit = Random.value < critChance;
        if (crit)
        {
            // Any object tagged Module is a candidate, with no filter on which side owns it.
            GameObject[] potentialTargets = GameObject.FindGameObjectsWithTag("Module");
            // The remainder keeps the index inside the array; for example, a roll of 7 with 3
            // candidates gives index 1. This needs at least one tagged object.
            int targetIndex = Random.Range(0, 1000000) % potentialTargets.Length;
            targetCandidate = potentialTargets[targetIndex];
        }
        // Exactly one of the two branches runs, because both test the same flag.
        if (!crit)
        {
            targetCandidate = GameObject.FindGameObjectWithTag("IntViewShip");
        }

        Vector3 targetPos = targetCandidate.transform.position;
        Vector3 targetDir = targetPos - shootingTurret.Value.transform.position;

        storeTarget.Value = targetCandidate;
        storeCritical.Value = crit;

        // The angle is in degrees from +x toward +y, the same convention the enemy-side chooser
        // uses.
        storeShootingAngle.Value = Mathf.Atan2(targetDir.y, targetDir.x) * Mathf.Rad2Deg;
    }
}

} // END namespace SOLRETOR.PlaymakerAction
