/*
 * Holds the UI elements of one quick-select entry for a module slot: toggle, icons, camera image,
 * loading bar and weapon stats. On Start it links its hover component to the assigned module.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI
{
    public class QuickSelectItem : MonoBehaviour
    {
        public Toggle toggle;
        public GameObject icons;
        public RawImage slotCameraImage;
        public Image filledLoadinBarImage;
        public Text slotNumberText;

        public GameObject weaponStatsGroup;
        public GameObject offlineIndicator;
        public Text timeValue;
        public Text dmgValue;
        public Text accValue;
        public Text critValue;
        public GameObject otherModuleStatsGroup;

        /// <summary>
        /// Set from code at run time and not saved by Unity; module must be assigned before Start
        /// runs for the hover link to be made.
        /// </summary>
        [System.NonSerialized]
        public ModuleData module;
        [System.NonSerialized]
        public ModuleSlot moduleSlot;

        void Start()
        {
            HoverableUIModule hUIModule = GetComponent<HoverableUIModule>();
            if(hUIModule != null && module != null)
            {
                hUIModule.SetDataSource(module.GetCachedComponent<HoverableModule>(true));
            }
        }
    }
}
