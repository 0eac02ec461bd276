/*
 * Fires projectiles or beams from a module's barrel tips at a target, first charging the owning
 * ship's explosives for weapon modules. OnEnter pays that cost and splits the decided damage at
 * random over the planned shots with CalcDamageDistr. It then either spawns one shot per barrel at
 * once, or leaves OnUpdate to spawn projectileCount shots from random barrels, one per delay
 * interval. Each spawned ShootAtDamageDealer is kept in damageDealers. When waiting is on, the
 * action finishes only after AllDamageDealersDestroyed reports all of them gone.
 */
using HutongGames.PlayMaker;
using System;
using System.Collections.Generic;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
  [ActionCategory("SOLRETOR")]
  [Tooltip(
    "Instantiates projectile or beam prefabs at barrel tips. Sets Projectile or Beam component target value")]
  public class ShootAt : FsmStateAction
  {
    [RequiredField] [CheckForComponent(typeof(ModuleData))]
    public FsmOwnerDefault gameObject;

    public FsmGameObject projectilePrefab;

    [ArrayEditor(VariableType.GameObject)] public FsmArray barrelTips;

    public FsmGameObject target;

    public FsmInt decidedResult;

    public FsmInt decidedDamage;

    [Tooltip(
      "Delay between projectile instantiations. If zero then there will be one projectile per barrel (projectileCount is ignored)")]
    public FsmFloat projectileDelay;

    [Tooltip(
      "If delay between projectile instantiations is not 0 then this is how many projectiles will be shot from randomly chosen barrels for each")]
    public FsmInt projectileCount;

    [Tooltip(
      "If the module is on a ship then it may happen there are not enough explosives. If it's not on a ship, then explosives are not used")]
    public FsmEvent notEnoughExplosives;

    [Tooltip("If set then this action won't finish until all spawned projectiles/beams are destroyed")]
    public FsmBool waitForProjectiles = new FsmBool {Value = true};

    public FsmEvent finished;
    
    private GameObject[] barrelTipGOs;
    private ModuleData sourceModule;
    
    /// <summary>
    /// Entries can be null when the prefab lacks the dealer component or once a dealer is flagged
    /// for destruction, and both count as finished.
    /// </summary>
    private List<ShootAtDamageDealer> damageDealers = new List<ShootAtDamageDealer>();
    /// <summary>
    /// Damage per shot, indexed by barrel in the immediate mode and by shot number in the delayed
    /// mode.
    /// </summary>
    private List<int> damageDistribution = new List<int>();
    private int shotCount;
    /// <summary>
    /// Countdown to the next delayed shot; starting at zero makes the first shot fire on the first
    /// OnUpdate.
    /// </summary>
    private float timer;

    public override void OnEnter()
    {
      sourceModule = Fsm.GetOwnerDefaultTarget(gameObject).GetComponent<ModuleData>();
      barrelTipGOs = Array.ConvertAll(barrelTips.Values, x => (GameObject) x);

      var ship = sourceModule.GetCachedComponentInParent<Ship>();
      if (ship != null)
      {
        // Only weapon modules cost explosives; any other module type on a ship needs zero and
        // always passes the check.
        int required = sourceModule.type == ModuleData.Type.Weapon ? sourceModule.Weapon.explosivesPerShot : 0;
        int explosives = ship.Explosives;
        if (explosives < required)
        {
          Fsm.Event(notEnoughExplosives);
          Finish();
          return;
        }

        // Stock is deducted up front, before the prefab, barrels or target are checked.
        ship.Explosives = explosives - required;
      }
      
      // Dealers from a previous entry are dropped, so the wait only tracks this entry's shots.
      damageDealers.Clear();
      
      // spawn everything on one frame
      if (projectileDelay.Value <= 0)
      {
        CalcDamageDistr(barrelTips.Length);
        
        // If the prefab, barrels or target are missing, nothing spawns and the list stays empty,
        // which AllDamageDealersDestroyed treats as all destroyed.
        if (projectilePrefab.Value != null && barrelTipGOs.Length > 0 && target.Value != null)
        {
          for (int i = 0; i < barrelTipGOs.Length; ++i)
          {
            var damageDealer = CreateProjectile(barrelTipGOs[i].transform, (DecidedResult) decidedResult.Value, damageDistribution[i]);
            damageDealers.Add(damageDealer);
          }
        }
        
        // if we don't need to wait then finish ASAP on this frame
        // making the action synch
        if (!waitForProjectiles.Value)
        {
          Finish();
          Fsm.Event(finished);              
        }
      }
      // spawn projectiles manually in Update()
      else
      {
        // At least one slot is made so damageDistribution is never empty; with projectileCount at
        // zero, OnUpdate fires nothing and goes straight to the finish check.
        CalcDamageDistr(Mathf.Max(1, projectileCount.Value));
        shotCount = 0;
        timer = 0;
      }
    }

    // Randomly distribute total damage among projectiles
    private void CalcDamageDistr(int projCount)
    {
      damageDistribution.Clear();
      for (int i = 0; i < projCount; ++i)
        damageDistribution.Add(0);

      // maybe there are less projectiles than total damage needed, so distribute more
      for (int i = 0; i < decidedDamage.Value; ++i)
      {
        // Each point of damage goes to a random slot: with 3 slots and 5 damage, one roll could
        // give [2, 0, 3], and the slot left at 0 later spawns as a Miss. Zero or negative damage
        // leaves every slot at 0.
        damageDistribution[UnityEngine.Random.Range(0, projCount)] += 1;
      }
    }
    
    private ShootAtDamageDealer CreateProjectile(Transform startPosRot, DecidedResult result, int damage)
    {
      var proj = UnityEngine.Object.Instantiate(projectilePrefab.Value);
      proj.transform.position = startPosRot.position;
      proj.transform.rotation = startPosRot.rotation;

      var pp = proj.GetComponent<ShootAtDamageDealer>();
      if (pp != null)
      {
        pp.target = target.Value != null ? target.Value.transform : null;
        pp.sourceModule = sourceModule;
        // A shot given no damage is forced to Miss, whatever result was decided.
        pp.decidedResult = damage == 0 ? DecidedResult.Miss : (DecidedResult) decidedResult.Value;
        pp.decidedDamage = damage;

        return pp;
      }

      // A prefab without ShootAtDamageDealer still spawns, but the null stored for it counts as
      // already destroyed.
      return null;
    }

    private bool AllDamageDealersDestroyed()
    {
      int count = 0;
      for (int i = 0; i < damageDealers.Count; ++i)
      {
        // sometimes components are destroyed by Magnet without the underlying
        // object being destroyed, causing this null reference exception here on Destroy
        if (damageDealers[i] != null && damageDealers[i].toBeDestroyed)
          damageDealers[i] = null;
        
        // Unity's overloaded equality also reports a destroyed component as null here, so dealers
        // removed by Destroy are counted too.
        if (damageDealers[i] == null)
          ++count;
      }

      // An empty list gives 0 >= 0, so it reports true at once.
      return count >= damageDealers.Count;
    }    
    
    public override void OnUpdate()
    {
      if (projectileDelay.Value > 0)
      {
        // Compared with the raw projectileCount, so a zero or negative count fires nothing even
        // though one damage slot exists.
        if (shotCount < projectileCount.Value)
        {
          if (timer <= 0)
          {
            // choose randomly where to start it from
            var startPosRot = barrelTipGOs[UnityEngine.Random.Range(0, barrelTipGOs.Length)];
            var damageDealer = CreateProjectile(startPosRot.transform, (DecidedResult) decidedResult.Value, damageDistribution[shotCount]);
            damageDealers.Add(damageDealer);            
            ++shotCount;
            // The timer is reset to the full delay and reduced on this same frame below; at most
            // one shot fires per frame, so a delay shorter than a frame still gives one shot per
            // frame.
            timer = projectileDelay.Value;
          }

          timer -= Time.deltaTime;
        }
        else if (!waitForProjectiles.Value || AllDamageDealersDestroyed())
        {
          Finish();
          Fsm.Event(finished);
        }
      }
      else
      {
        // The immediate mode only gets here while waiting is on, since otherwise OnEnter already
        // finished.
        if (AllDamageDealersDestroyed())
        {
          Finish();
          Fsm.Event(finished);
        }
      }
    }
  }
}
