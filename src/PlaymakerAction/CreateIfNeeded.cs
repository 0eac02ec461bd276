/*
 * Returns the one scene object that shares a prefab's tag, or instantiates the prefab when no such
 * object exists or the only match carries ETagBeingDeleted. Instances with a RectTransform are
 * placed under the object tagged "Canvas root", which is loaded from Resources when the scene
 * lacks one, and are then ordered through UIElementOrder. The FSM action runs this lookup, can
 * call Load on an IPrimaryLoadSave component with the savegame key and an optional prefab finder,
 * and stores the result. The static overloads let other code do the same from a component
 * reference.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;


namespace SOLRETOR.PlaymakerAction {

[ActionCategory("SOLRETOR")]
[Tooltip("Tries to find a game object in scene by tag and if not found then it's created from prefab. If it has RectTransform, it's parent is set to a game object with tag \"Canvas root\"")]
public class CreateIfNeeded : FsmStateAction {
	const string RESOURCE_NAME = "UI canvas";
	const string CANVAS_ROOT_TAG = "Canvas root";

	[RequiredField]
	public FsmGameObject prefab;

	public FsmGameObject storeInstance;

	public FsmBool loadFromSavegame;
	[Tooltip("If set then after creating GO or finding GO from scene, that GO is populated with data from savegame")]
	public FsmString savegameKey;
	[Tooltip("Set this if loading nested prefabs")]
	[CheckForComponent(typeof(PrefabFinderFromPool))]
	public FsmGameObject prefabFinder;


	public override void Reset() {
		prefab = null;
		storeInstance = null;
	}
	
	public override void OnEnter() {
		Finish();
		GameObject instance = Do(prefab.Value);
		if(loadFromSavegame.Value && !string.IsNullOrEmpty(savegameKey.Value)) {
			try {
				IPrimaryLoadSave c = instance.GetComponent(typeof(IPrimaryLoadSave)) as IPrimaryLoadSave;
				if(c != null) {
					// The finder is optional: with no prefabFinder object set, Load is given null.
					IPrefabFinder p = prefabFinder.Value == null ? null : prefabFinder.Value.GetComponent(typeof(IPrefabFinder)) as IPrefabFinder;
					c.Load(savegameKey.Value, p);
				}
			}
			catch(System.Exception e) {
				Debug.LogError(prefab.Value + " load failed, but treating it as non-fatal. " + e);
			}
		}
		storeInstance.Value = instance;
	}


	/// <summary>
	/// Matching is by tag only, so any object that shares the prefab's tag counts as present.
	/// </summary>
	public static bool IsPresent(GameObject prefab) {
		GameObject[] instances = GameObject.FindGameObjectsWithTag(prefab.tag);
		return instances.Length > 0;
	}

	public static bool IsPresent<T>(T prefabComponent) where T:Component {
		return IsPresent(prefabComponent.gameObject);
	}


	public static T Do<T>(T prefabComponent) where T:Component {
		return Do(prefabComponent.gameObject).GetComponent<T>();
	}

	public static GameObject Do(GameObject prefab) {
		if(prefab == null) {
			Debug.Log("Given prefab is null");
			return null;
		}
		GameObject[] instances = GameObject.FindGameObjectsWithTag(prefab.tag);
		// With several matches, the first is returned and ETagBeingDeleted is not checked.
		if(instances.Length > 1) {
			Debug.LogWarning("Multiple GOs found with tag " + prefab.tag + ". This will likely cause problems later");
			return instances[0];
		}
		else if(instances.Length <= 0 || instances[0].GetComponent<ETagBeingDeleted>() != null) {
			// A single match marked ETagBeingDeleted counts as absent, so a fresh copy is made
			// beside it.
			GameObject instance = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			instance.name = prefab.name + " (auto)";
			// Objects whose tag begins with the canvas-root tag are roots themselves and are not
			// reparented.
			if(instance.GetComponent<RectTransform>() != null && !instance.tag.StartsWith(CANVAS_ROOT_TAG)) {
				GameObject rootCanvas = GameObject.FindGameObjectWithTag(CANVAS_ROOT_TAG);
				if(rootCanvas == null) {
					rootCanvas = Object.Instantiate(Resources.Load(RESOURCE_NAME, typeof(GameObject))) as GameObject;
				}
				// Passing false keeps the prefab's local layout instead of preserving its world
				// position.
				instance.transform.SetParent(rootCanvas.transform, false);
				UIElementOrder.SetRightSiblingIndex(rootCanvas, instance);
			}
			return instance;
		}
		return instances[0];
	}
}
}
