/*
 * Reads the UI element the event system has selected and copies the world item behind it into one
 * of four FSM variables, leaving the other three null. A module grid element fills the storage,
 * loot or shop output according to its container. A crew grid element fills the crew output. It
 * runs once on entering the state and finishes, or repeats each frame when everyFrame is set, so
 * the outputs follow the selection as it moves.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{   
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class GetWorldItemFromUISelection : FsmStateAction
    {
        [UIHint(UIHint.Variable)]
        public FsmGameObject storeStorageModuleGO;
        [UIHint(UIHint.Variable)]
        public FsmGameObject storeLootModuleGO;
        [UIHint(UIHint.Variable)]
        public FsmGameObject storeShopModuleGO;
        [UIHint(UIHint.Variable)]
        public FsmGameObject storeShopCrewPrefab;
        public bool everyFrame;
        
        public override void OnEnter()
        {
            DoIt();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoIt();
        }

        void DoIt()
        {
            // All four outputs are cleared first, so none keeps an item from an earlier
            // selection when nothing, or something else, is selected.
            storeStorageModuleGO.Value = null;
            storeLootModuleGO.Value = null;
            storeShopModuleGO.Value = null;
            storeShopCrewPrefab.Value = null;

            // With no selected object the cleared outputs are the result, so the FSM can test them
            // for null.
            var selected = EventSystem.current.currentSelectedGameObject;

            if (selected == null)
            {
                return;
            }
            
            // A module element whose itemGo is null falls through to the crew check below. One
            // whose container is none of the three listed returns with every output still null.
            var moduleComp = selected.GetComponent<ModuleUIGridElement>();
            if (moduleComp != null && moduleComp.itemGo != null)
            {
                if (moduleComp.container == ModuleUIGridElement.Container.Storage)
                {
                    storeStorageModuleGO.Value = moduleComp.itemGo;                    
                }
                if (moduleComp.container == ModuleUIGridElement.Container.Loot)
                {
                    storeLootModuleGO.Value = moduleComp.itemGo;                    
                }
                if (moduleComp.container == ModuleUIGridElement.Container.Shop)
                {
                    storeShopModuleGO.Value = moduleComp.itemGo;
                }             
                // Returning here gives module elements priority: an object carrying both element
                // types never fills the crew output.
                return;
            }
            
            // The crew element is read only when no module element with an item was found.
            var crewComp = selected.GetComponent<CrewUIGridElement>();
            if (crewComp != null && crewComp.itemGo != null)
            {
                storeShopCrewPrefab.Value = crewComp.itemGo;                               
            }
        }
    }
}
