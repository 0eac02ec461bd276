/*
 * Lets a module be listed in a shop and installed on a ship, taking grid image, name and health
 * from its ModuleData. The price is the base price plus the commission. Sending it to a store
 * clears its owner, parents it to the shop's container, packs the module, passes the shop to the
 * FSM through a global variable and parks the object far away. Sending it to a ship gives it the
 * ship's owner, parents it to the ship and passes the ship the same way. The commission and the
 * base price are both saved.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Ownership = SOLRETOR.Ownership;

namespace SOLRETOR
{
    // The instantiated game object rots inside the shop in its 'packed' state until it is finally bought and unpacked for a ship.

    [RequireComponent(typeof(ModuleData))]
    public class BuyableModule : Buyable, ILoadSave
    {
        ////////////////////////////////////////////////////////////////////////
        // fields
        ////////////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////
        // serialized

        public int costCreditsInShop = 100;


        ////////////////////////////////////////////////////////////////////////
        // properties
        ////////////////////////////////////////////////////////////////////////

        private ModuleData Module
        {
            get { return GetCachedComponent<ModuleData>(isStatic: true); }
        }

        public override Sprite GridSprite
        {
            get
            {
                return Module.image;
            }
        }

        public override string GridText
        {
            get
            {
                return Module.displayName;
            }
        }

        public override float GridNormalizedHealth
        {
            get
            {
                // The float cast keeps the ratio fractional, so 30 of 40 gives 0.75.
                return Module.Health / (float)Module.MaxHealth;
            }
        }

        public override int CostCredits
        {
            get
            {
                return costCreditsInShop + shopCommissionFee;
            }
        }


        ////////////////////////////////////////////////////////////////////////
        // public methods
        ////////////////////////////////////////////////////////////////////////

        public void SetHealthToPercent(float percent)
        {
            // Percent is on a 0..100 scale, so 50 of a maximum of 40 gives 20. The clamp keeps the
            // result between 1 and the maximum: 0 gives 1 and 150 gives 40.
            Module.Health = Mathf.Clamp(Mathf.RoundToInt(Module.MaxHealth * percent * 0.01f), 1, Module.MaxHealth);
        }

        public override void AssignToStore(SOLRETOR.Space.Shop shop)
        {
            // No owner while it sits in the shop.
            GetCachedComponent<Ownership>(isStatic: true).SetOwner(Ownership.Owner.None);
            transform.SetParent(shop.buyableModulesContainer.transform);

            Module.PackForStoring();

            PlayMakerFSM fsm = GetCachedComponent<PlayMakerFSM>(isStatic: true);
            if (fsm != null)
            {
                // Here the global is set only when an FSM is present.
                HutongGames.PlayMaker.FsmVariables.GlobalVariables.GetFsmGameObject("cmd target GO").Value = shop.gameObject;
                fsm.SendEvent("assign to store");
            }

            // Parked at x = 10000 while stored, after packing and the FSM event.
            transform.position = new Vector3(10000, 0, 0); // HACK
        }

        public override void AssignToShip(Ship ship)
        {
            GetCachedComponent<Ownership>(isStatic: true).SetOwner(ship.Ownership.GetOwner());
            transform.parent = ship.transform;

            PlayMakerFSM fsm = GetCachedComponent<PlayMakerFSM>(isStatic: true);
            if (fsm != null)
            {
                HutongGames.PlayMaker.FsmVariables.GlobalVariables.GetFsmGameObject("cmd target GO").Value = ship.gameObject;
                fsm.SendEvent("assign to ship");
            }
        }


        ////////////////////////////////////////////////////////////////////////
        // Persistence
        ////////////////////////////////////////////////////////////////////////

        #region Persistence
        public bool Save(string filePrefix)
        {
            using (ES2Writer writer = ES2Writer.Create(filePrefix + ".BuyableModule.txt"))
            {
                // Key names must match those read in Load.
                writer.Write(shopCommissionFee, "shopCommissionFee");
                writer.Write(costCreditsInShop, "costCreditsInShop");
                writer.Save();
            }
            return true;
        }

        public void Load(string filePrefix, IPrefabFinder lf)
        {
            using (ES2Reader reader = ES2Reader.Create(filePrefix + ".BuyableModule.txt"))
            {
                shopCommissionFee = reader.Read<int>("shopCommissionFee");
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
