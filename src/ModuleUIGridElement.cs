/*
 * Holds the UI references for one grid element, and Container records which list the element
 * belongs to: storage, loot, shop or none.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SOLRETOR
{
    public class ModuleUIGridElement : MonoBehaviour
    {
        public Container container;
        public Image image;
        public Text text;
        public Image healthFilledImage;
        public HoverableUIModule hoverable;
        public GameObject itemGo;

        public enum Container
        {
            None,
            Storage,
            Loot,
            Shop,
        }
    }
}
