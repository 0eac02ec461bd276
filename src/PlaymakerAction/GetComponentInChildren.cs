/*
 * Finds a component of the type set as storeComponent's Object Type on the owner or its children.
 * It stores the first match, or null when there is none, once or every frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("Gets a Component attached to a GameObject or its children and stores it in an Object variable. NOTE: Set the Object variable's Object Type to get a component of that type. E.g., set Object Type to UnityEngine.AudioListener to get the AudioListener component on the camera.")]
	public class GetComponentInChildren : FsmStateAction
	{
		[Tooltip("The GameObject that owns the component.")]
		public FsmOwnerDefault gameObject;

		[UIHint(UIHint.Variable)]
		[Tooltip("Store the component in an Object variable.\nNOTE: Set theObject variable's Object Type to get a component of that type. E.g., set Object Type to UnityEngine.AudioListener to get the AudioListener component on the camera.")]
		public FsmObject storeComponent;

		public bool includeInactive;

		[Tooltip("Repeat every frame.")]
		public bool everyFrame;
		//--------------------------------------------------------------
		public override void Reset()
		{
			gameObject = null;
			storeComponent = null;
			// Inactive objects are searched by default.
			includeInactive = true; 
			everyFrame = false;
		}
		//--------------------------------------------------------------
		public override void OnEnter()
		{
			DoGetComponent();
			
			if (!everyFrame)
				Finish();
		}
		//--------------------------------------------------------------
		public override void OnUpdate()
		{
			DoGetComponent();
		}
		//--------------------------------------------------------------
		void DoGetComponent()
		{
			// The store variable's ObjectType decides which component type is searched for, so
			// without that variable there is nothing to look up.
			if (storeComponent == null)
				return;

			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
				return;
			// GetComponentsInChildren also checks the object itself before its children, so a
			// match on the owner comes first.
			Component[] foundComps = go.GetComponentsInChildren(storeComponent.ObjectType, includeInactive);
			// A miss clears the variable rather than leaving an older result in it.
			if (foundComps.Length > 0)
				storeComponent.Value = foundComps[0];
			else
				storeComponent.Value = null;
		}
		//--------------------------------------------------------------
	}
}
