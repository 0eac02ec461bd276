using System;
using UnityEngine;

namespace SOLRETOR
{
    /// <summary>
    /// Where each ship is placed in a battle on the intview map and where it flies in from.
    /// </summary>
    public class IntviewBattleFormation : MonoBehaviour
    {
        /// <summary>
        /// Transform and start position of a spawned ship on intview map.
        /// </summary>
        [Serializable]
        public class Ship
        {
            public Transform pos;
            public Transform flyInFrom;
        }

        public Ship[] ships;
    }
}
