using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {


/// <summary>
/// This is basically CreateObject with few minor changes to make it work under
/// editor (adding DestroyImmediate() while PlaymakerStateAction itself is not playing)
/// Modifications are marked with comments starting with MODIFICATION
/// </summary>
	[ActionCategory(ActionCategory.Effects)]
[Tooltip("Creates UI Game Object, usually from a Prefab.")]
public class CreateUIObject : FsmStateAction {
	[RequiredField]
	[Tooltip("GameObject to create. Usually a Prefab.")]
	public FsmGameObject gameObject;
	
	[RequiredField]
	[Tooltip("Optional parent.")]
	public FsmGameObject parent;

	[UIHint(UIHint.Variable)]
	[Tooltip("Optionally store the created object.")]
	public FsmGameObject storeObject;

	public bool destroyOnExit;

	GameObject newObject;
	
	public override void Reset() {
		gameObject = null;
		parent = null;
		storeObject = null;
		newObject = null;
	}
	
	public override void OnEnter() {
		GameObject go = gameObject.Value;
		GameObject p = parent.Value;
		if(go != null && p != null) {
			// Passing false keeps the prefab's local layout relative to the new parent.
			newObject = Object.Instantiate(go, p.transform, false) as GameObject;
			storeObject.Value = newObject;
		}
		// MODIFICATION: don't terminate state if object is meant to be destroyed upon exit
		if(!destroyOnExit) {
			Finish();
		}
	}

	// MODIFICATION: Added this method
	public override void OnExit() {
		if(destroyOnExit && newObject != null) {
			// Destroy is deferred and meant for play mode. Outside play mode DestroyImmediate is
			// used instead.
			if(Application.isPlaying) {
				Object.Destroy(newObject);
			}
			else {
				Object.DestroyImmediate(newObject);
			}
		}
	}
}
}
