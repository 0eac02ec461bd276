/*
 * Puts a GameObject into a storage container module that PerFrameCache.FindModule returns for the
 * given owner, skipping modules that are packed or full. It then fires one of three events: null
 * object, success, or no container.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using HutongGames.PlayMaker.Actions;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class AddToStorage : FsmStateAction
    {
        public Ownership.Owner owner;
        public FsmGameObject goToAdd;

        public FsmEvent goIsNullEvent;
        public FsmEvent successEvent;
        public FsmEvent storageFullEvent;

        public override void OnEnter()
        {
            DoIt();
            Finish();
        }

        void DoIt()
        {
            // A null object sends goIsNullEvent and returns before any module search.
            if (goToAdd.Value == null)
            {
                Fsm.Event(goIsNullEvent);
                return;
            }

            var storage = PerFrameCache.FindModule(m =>
                m.type == ModuleData.Type.StorageContainer
                    && !m.IsPackedForStoring
                    && !m.Storage.IsFull
                    && m.Ownership.GetOwner() == owner);

            // A missing match, for whatever reason, is reported as storageFullEvent.
            if (storage != null)
            {
                storage.Storage.AddToStorage(goToAdd.Value);

                Fsm.Event(successEvent);
            }
            else
                Fsm.Event(storageFullEvent);
        }
    }
}
