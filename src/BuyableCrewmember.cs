/*
 * Lets a crewmember be listed in a shop and hired onto a ship, taking grid values from the
 * Crewmember on the same object. The price is the base price plus the shop's commission. Sending
 * it to a store hides it, clears its owner, parents it to the shop's crew container and sends
 * "assign to store" to its FSM. Sending it to a ship shows it, gives it the ship's owner and
 * places it at a random spawn point tagged for the area. If a move-to point exists, that point is
 * passed to the FSM before "assign to ship". Only the base price is saved.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;
using Ownership = SOLRETOR.Ownership;

namespace SOLRETOR
{
    public class BuyableCrewmember : Buyable, ILoadSave
    {
        ////////////////////////////////////////////////////////////////////////
        // fields
        ////////////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////
        // serialized

        public int costCreditsInShop = 100;


        ////////////////////////////////////////////////////////////////////////
        // Properties
        ////////////////////////////////////////////////////////////////////////

        private Crewmember CachedCrewmember
        {
            get { return GetCachedComponent<Crewmember>(isStatic: true); }
        }


        ////////////////////////////////////////////////////////////////////////
        // p overrides
        ////////////////////////////////////////////////////////////////////////

        public override Sprite GridSprite
        {
            get
            {
                return CachedCrewmember.avatarBody;
            }
        }

        public override Color GridSpriteTint
        {
            get
            {
                return CachedCrewmember.bodySpriteRenderer.color;
            }
        }

        public override Sprite GridSprite2
        {
            get
            {
                return CachedCrewmember.avatarHead;
            }
        }

        public override string GridText
        {
            get
            {
                return CachedCrewmember.displayName;
            }
        }

        public override float GridNormalizedHealth
        {
            get
            {
                // The float cast avoids integer division: 30 of 40 gives 0.75 instead of 0.
                return CachedCrewmember.health / (float)CachedCrewmember.maxHealth;
            }
        }

        public override int CostCredits
        {
            get
            {
                // For example, 100 plus a commission of 20 gives 120.
                return costCreditsInShop + shopCommissionFee;
            }
        }


        ////////////////////////////////////////////////////////////////////////
        // p methods
        ////////////////////////////////////////////////////////////////////////
        
        public override void AssignToStore(SOLRETOR.Space.Shop shop)
        {
            // Stays inactive for as long as it sits in the store.
            gameObject.SetActive(false);
            CachedCrewmember.Ownership.SetOwner(Ownership.Owner.None);
            transform.parent = shop.buyableCrewContainer;
            transform.localPosition = Vector3.zero;
            
            // The shop is published through the global "cmd target GO" before the event is sent,
            // so the FSM can read it. This happens even when the object has no FSM.
            HutongGames.PlayMaker.FsmVariables.GlobalVariables.GetFsmGameObject("cmd target GO").Value = shop.gameObject;
            PlayMakerFSM fsm = GetCachedComponent<PlayMakerFSM>(isStatic: true);
            if (fsm != null)
            {
                fsm.SendEvent("assign to store");
            }
        }

        public override void AssignToShip(Ship ship)
        {
            // Uses the default spawn and move-to areas.
            AssignToShip(ship, SOLRETOR.Ship.TaskArea.DefaultCrewSpawn, SOLRETOR.Ship.TaskArea.DefaultInitialMoveTo);
        }

        public void AssignToShip(Ship ship, Ship.TaskArea spawnArea, Ship.TaskArea initialMoveToArea)
        {
            // Reactivates the object hidden by AssignToStore.
            gameObject.SetActive(true);
            CachedCrewmember.Ownership.SetOwner(ship.Ownership.GetOwner());

            List<Transform> spawns = TransformUtil.GetChildrenWithTag<Transform>(ship.transform, Ship.TaskAreaToTag(spawnArea));
            // Parents to a random child of the ship tagged for the spawn area, or to the ship root
            // if there is none, then snaps onto it.
            transform.parent = (spawns != null && spawns.Count > 0) ? spawns[Random.Range(0, spawns.Count)] : ship.transform;
            transform.localPosition = Vector3.zero;
                
            List<Transform> moveToTargets = TransformUtil.GetChildrenWithTag<Transform>(ship.transform, Ship.TaskAreaToTag(initialMoveToArea));
            // Random.Range with ints excludes the maximum, so the index always stays in the list.
            Transform moveToTarget = (moveToTargets != null && moveToTargets.Count > 0) ? moveToTargets[Random.Range(0, moveToTargets.Count)] : null;
            
            // With no move-to point, no FSM event is sent at all.
            if (moveToTarget != null)
            {
                PlayMakerFSM fsm = GetCachedComponent<PlayMakerFSM>(isStatic: true);
                if (fsm != null)
                {
                    // If the FSM lacks this variable, the event is still sent without it.
                    HutongGames.PlayMaker.FsmGameObject moveToTargetVar = fsm.FsmVariables.FindFsmGameObject("initial move to target");
                    if (moveToTargetVar != null)
                    {
                        moveToTargetVar.Value = moveToTarget.gameObject;
                    }
                    fsm.SendEvent("assign to ship");
                }
            }
        }


        ////////////////////////////////////////////////////////////////////////
        // Persistence
        ////////////////////////////////////////////////////////////////////////

        #region Persistence
        public bool Save(string filePrefix)
        {
            using (ES2Writer writer = ES2Writer.Create(filePrefix + ".BuyableCrewmember.txt"))
            {
                // Only the base price is written; Load reads back the same key.
                writer.Write(costCreditsInShop, "costCreditsInShop");
                writer.Save();
            }
            return true;
        }

        public void Load(string filePrefix, IPrefabFinder lf)
        {
            using (ES2Reader reader = ES2Reader.Create(filePrefix + ".BuyableCrewmember.txt"))
            {
                costCreditsInShop = reader.Read<int>("costCreditsInShop");
            }
        }

        public void Link(GoLinkerParams p)
        {
            // do nothing
        }
        #endregion
    }
}
