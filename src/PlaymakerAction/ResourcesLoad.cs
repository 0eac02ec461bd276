/*
 * Loads a GameObject asset from a Resources folder asynchronously and polls each update until the
 * load is done. It then stores the result and finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Loads a GameObject from Resources folder")]
    public class ResourcesLoad : FsmStateAction
    {
        [RequiredField]
        public FsmString resourceName;

        [RequiredField]
        public FsmGameObject storeInstance;

        ResourceRequest resourceRequest;

        public override void Reset()
        {
            resourceName = null;
            storeInstance = null;
        }

        public override void OnEnter()
        {
            resourceRequest = Resources.LoadAsync<GameObject>(this.resourceName.Value);
        }

        public override void OnUpdate()
        {
            if (this.resourceRequest != null && this.resourceRequest.isDone)
            {
                // This is the loaded asset, not a scene instance. It is null when nothing by that
                // name loads as a GameObject.
                this.storeInstance.Value = this.resourceRequest.asset as GameObject;
                // Clearing the request stops further stores if OnUpdate runs again before the
                // action stops.
                this.resourceRequest = null;
                Finish();
            }
        }
    }
}
