/*
 * Records which side owns an object. Inherit means the answer comes from the nearest parent
 * Ownership, repeated up the chain until a concrete owner is found or the chain runs out and gives
 * None. The stored value is saved and loaded as an integer.
 */
using UnityEngine;

namespace SOLRETOR
{
    public class Ownership : MonoBehaviourExtended, ILoadSave
    {
        public enum Owner
        {
            None,
            Inherit,
            Me,
            Enemy,
            Any, // a wildcard for PerFrameCache lookups; nothing is owned by it
        }

        [SerializeField]
        protected Owner owner;

        public bool GetIsOrphan()
        {
            return owner == Owner.Inherit && GetOwner() == Owner.None;
        }

        public Owner GetOwner()
        {
            if (owner != Owner.Inherit)
            {
                return owner;
            }

            // A missing parent Ownership ends the chain as None.
            var parentOwnership = this.GetCachedComponentInParent<Ownership>(false);
            if (parentOwnership == null)
            {
                return Owner.None;
            }

            return parentOwnership.GetOwner();
        }

        public void SetOwner(Owner owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Swaps Me and Enemy, and returns None, Inherit and Any unchanged.
        /// </summary>
        public static Owner GetOpposite(Owner o)
        {
            switch (o)
            {
                case Owner.Me: return Owner.Enemy;
                case Owner.Enemy: return Owner.Me;
            }
            return o;
        }

        public bool Save(string filePrefix)
        {
            using (var writer = ES2Writer.Create(filePrefix + ".Ownership.txt"))
            {
                // The owner is stored as the enum's integer, so inserting or reordering Owner
                // members changes how existing saves load.
                writer.Write((int)owner, "owner");
                writer.Save();
            }
            return true;
        }

        public void Load(string filePrefix, IPrefabFinder lf)
        {
            using (var reader = ES2Reader.Create(filePrefix + ".Ownership.txt"))
            {
                owner = (Owner)reader.Read<int>("owner");
            }
        }

        public void Link(GoLinkerParams p)
        {

        }
    }
}
