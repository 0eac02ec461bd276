/*
 * Publishes the contents of one owner's deployed storage container to FSM variables: whether it
 * exists, its grid size and the GameObjects of the modules it holds. OnEnter creates the reusable
 * list and runs DoIt once. It finishes unless everyFrame is set, in which case OnUpdate refreshes
 * the outputs each frame.
 */
using System;
using HutongGames.PlayMaker;
using System.Collections.Generic;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class GetModulesInStorage : FsmStateAction
	{
		public Ownership.Owner owner;

	    [UIHint(UIHint.Variable)]
	    public FsmBool storeStoragePresent;

        [UIHint(UIHint.Variable)]
        public FsmInt storeGridWidth;

        [UIHint(UIHint.Variable)]
        public FsmInt storeGridHeight;

	    [UIHint(UIHint.Variable)]
	    [ArrayEditor(VariableType.GameObject, "", 0, 0, 65536)]
	    public FsmArray storeModuleGOs;

        public bool everyFrame;

	    /// <summary>
	    /// Allocated in OnEnter and only cleared afterwards, so per-frame refreshes reuse one
	    /// buffer. OnUpdate relies on OnEnter having run first.
	    /// </summary>
	    private List<GameObject> list = null;

	    public override void OnEnter()
	    {
	        list = new List<GameObject>();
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
            // Picks the first cached module that is a storage container, is not itself packed for
            // storing and belongs to the configured owner.
            var storageModuleData =
                PerFrameCache.FindModule(
                    m => m.type == ModuleData.Type.StorageContainer 
                    && !m.IsPackedForStoring
                    && m.Ownership.GetOwner() == owner);
	        if (storageModuleData == null)
	        {
	            // With no matching storage, every output is reset to an empty state, so contents
	            // from an earlier frame do not linger.
	            storeStoragePresent.Value = false;
                storeGridWidth.Value = 0;
                storeGridHeight.Value = 0;
                storeModuleGOs.Values = new GameObject[0];
	            return;
	        }
	        
            storeStoragePresent.Value = true;
	        var storageModule = storageModuleData.Storage;
            storeGridWidth.Value = storageModule.gridWidth;
            storeGridHeight.Value = storageModule.gridHeight;
            var modules = storageModule.GetModulesInStorage();
            list.Clear();
            foreach (var module in modules)
            {
                list.Add(module.gameObject);
            }
            // ToArray gives the FSM its own copy, so clearing the list on the next refresh does
            // not change the stored array.
            storeModuleGOs.Values = list.ToArray();
	    }
	}
}
