/*
 * Base for items shown in a shop grid. It supplies default display values: no sprites, white
 * tints, no text, zero health and zero cost. Subclasses override these from their own components.
 * Each subclass must also implement moving its object into a shop or onto a ship.
 */
using UnityEngine;

namespace SOLRETOR
{
    public abstract class Buyable : MonoBehaviourExtended
    {
        ////////////////////////////////////////////////////////////////////////
        // fields
        ////////////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////
        // shop state

        [System.NonSerialized]
        public int shopCommissionFee;


        ////////////////////////////////////////////////////////////////////////
        // properties
        ////////////////////////////////////////////////////////////////////////

        public virtual Sprite GridSprite
        {
            get
            {
                return null;
            }
        }

        public virtual Color GridSpriteTint
        {
            get
            {
                return Color.white;
            }
        }

        public virtual Sprite GridSprite2
        {
            get
            {
                return null;
            }
        }

        public virtual Color GridSprite2Tint
        {
            get
            {
                return Color.white;
            }
        }

        public virtual string GridText
        {
            get
            {
                return null;
            }
        }

        public virtual float GridNormalizedHealth
        {
            get
            {
                // The subclasses return current over maximum health, so 30 of 40 gives 0.75.
                return 0;
            }
        }

        public virtual int CostCredits
        {
            get
            {
                return 0;
            }
        }


        ////////////////////////////////////////////////////////////////////////
        // methods
        ////////////////////////////////////////////////////////////////////////

        public abstract void AssignToStore(Space.Shop shop);
        public abstract void AssignToShip(Ship ship);
    }
}
