/*
 * Shows whether the currently selected module could go into this slot. It does this by switching
 * one of two visualizer objects on or off every frame. The selection comes from the global
 * PlayMaker array "g selection". Only a single selected GameObject with a ModuleData counts. The
 * slot must not be enemy-owned and must accept that module type. A move-module wait state must be
 * active in either selection manager FSM, or a UI-layer object must be selected. The "later"
 * variant is used when a module is already installed nearby.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;
using Object = UnityEngine.Object;
using Type = System.Type;

namespace SOLRETOR
{
    public class HoverableModuleSlot : Hoverable
    {
        ModuleSlot ModuleSlot
        {
            get
            {
                return GetCachedComponent<ModuleSlot>(true);
            }
        }

        /// <summary>
        /// None hides both visualizers. CanPlaceHere and CanPlaceHereLater each activate their own
        /// visualizer.
        /// </summary>
        enum Visu
        {
            None,
            CanPlaceHere,
            CanPlaceHereLater,
        }

        public GameObject canPlaceHereVisualizer;
        public GameObject canPlaceHereLaterVisualizer;

        PlayMakerFSM selectionManager;

        // There is multiple selection managers, one for main game and one for UI
        PlayMakerFSM uiSelectionManager;

        // Use this for initialization
        void Awake()
        {
            // Either selection manager may be missing. Then it stays null, and ShouldShowVisu
            // skips that manager's state check.
            var smgo = GameObject.FindGameObjectWithTag("Selection manager");
            if (smgo != null)
            {
                selectionManager = smgo.GetComponent<PlayMakerFSM>();
            }

            var uismgo = GameObject.FindGameObjectWithTag("UI selection manager");
            if (uismgo != null)
            {
                uiSelectionManager = uismgo.GetComponent<PlayMakerFSM>();
            }
        }

        void Start()
        {
            DoIt();
        }

        void Update()
        {
            DoIt();
        }
        
        void DoIt()
        {
            // Runs in both Start and Update, so the visualizers follow selection changes every
            // frame.
            object[] selection = FsmVariables.GlobalVariables.GetFsmArray("g selection").Values;

            // Empty or multi-object selections give null, so no visualizer is shown.
            GameObject selectedGameObject = selection.Length == 1 && selection[0] is GameObject? selection[0] as GameObject : null;
                
            var visu = ShouldShowVisu(selectedGameObject);

            bool activeA = visu == Visu.CanPlaceHere, activeB = visu == Visu.CanPlaceHereLater;
            // The visualizer is touched only when its state actually changes. Its rotation is
            // reset to identity right before toggling, so it is shown unrotated.
            if (canPlaceHereVisualizer.activeSelf != activeA)
            {
                canPlaceHereVisualizer.transform.rotation = Quaternion.identity;
                canPlaceHereVisualizer.SetActive(activeA);
            }
            if (canPlaceHereLaterVisualizer.activeSelf != activeB)
            {
                canPlaceHereLaterVisualizer.transform.rotation = Quaternion.identity;
                canPlaceHereLaterVisualizer.SetActive(activeB);
            }
        }

        /// <summary>
        /// The checks run in order and the first failing one returns None. The three accepting
        /// branches differ only in which condition enables them. Each returns CanPlaceHereLater if
        /// a module is already installed, otherwise CanPlaceHere.
        /// </summary>
        Visu ShouldShowVisu(object selectedObject)
        {
            if (selectedObject == null 
            || (selectedObject as GameObject) == null)
                return Visu.None;

            ModuleData module = ((GameObject)selectedObject).GetComponent<ModuleData>();

            if (module == null)
                return Visu.None;

            // Slots owned by the enemy never show a placement hint.
            if (ModuleSlot.Ownership.GetOwner() == Ownership.Owner.Enemy)
                return Visu.None;

            // The module's type must appear in the slot's acceptedModuleTypes array.
            bool rightModule = Array.IndexOf(ModuleSlot.acceptedModuleTypes, module.type) >= 0;
            if (!rightModule)
                return Visu.None;

            bool alreadyHasModuleInstalled = AlreadyHasModuleInstalled();

            // Contains matches any FSM state whose name includes this text, not only an exact
            // name.
            if (selectionManager != null && selectionManager.ActiveStateName.Contains("Wait movemodule target"))
            {
                return alreadyHasModuleInstalled ? Visu.CanPlaceHereLater : Visu.CanPlaceHere;
            }

            if (uiSelectionManager != null &&  uiSelectionManager.ActiveStateName.Contains("Wait movemodule target"))
            {
                return alreadyHasModuleInstalled ? Visu.CanPlaceHereLater : Visu.CanPlaceHere;
            }

            var g = FsmVariables.GlobalVariables.GetFsmGameObject("g selected ui go").Value;
            // A selected UI object only counts if it is on the layer named "UI".
            if (g != null && g.layer == LayerMask.NameToLayer("UI"))
            {
                return alreadyHasModuleInstalled ? Visu.CanPlaceHereLater : Visu.CanPlaceHere;
            }

            return Visu.None;
        }

        /// <summary>
        /// Shows if this module slot already has module installed.
        /// </summary>
        bool AlreadyHasModuleInstalled()
        {
            // Scans two levels down from the grandparent: each child section and each cell in it.
            // This covers the cells beside this slot, as well as the cells in sibling sections,
            // looking for anything tagged "Module".
            if(transform.parent != null && transform.parent.parent != null)
            {
                foreach (Transform section in transform.parent.parent)
                {
                    foreach (Transform cell in section)
                    {
                        if (cell.tag == "Module")
                        {
                            return true;
                        }
                    }
                }
            }
            
            // Also checks the slot's own children, which covers slots with no grandparent.
            foreach (Transform cell in transform)
            {
                if (cell.tag == "Module")
                {
                    return true;
                }
            }

            return false;
        }
        
    }
}
