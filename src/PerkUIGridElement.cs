/*
 * Holds one perk entry's toggle, cost label, image and hover handler, plus its runtime-assigned
 * perk prefab.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR
{
    public class PerkUIGridElement : MonoBehaviour
    {
        public Toggle toggle;
        public Text repCost;
        public Image image;
        public HoverableUI hoverableUI;

        [System.NonSerialized]
        public Perk perkPrefab;
    }
}
