using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using HutongGames.PlayMaker;

using SOLRETOR.PlaymakerAction;
using SOLRETOR.UI;

namespace SOLRETOR
{
/// <summary>
/// Saves and loads global settings, PlayMaker FSM variables and states, and spawned children;
/// children are rebuilt on load from prefab names found through an IPrefabFinder.
/// </summary>
public class SavegameManager : MonoBehaviour 
{

	#region constants
	const int MAX_FILENAME_LENGTH = 32;
	#endregion

	#region factory methods to create stuff
	public PrefabFinderFromPool prefabFinder;
	#endregion

	#region public API

	#region save & load globalVars
	static GoLinkerParams globalVarsLinkerParams = null;
	public static void SaveGlobalVars() {
		using (ES2Writer w = ES2Writer.Create("global.txt")) {
			w.Write(TtyEffectControls.effectVisible, "ttyEffectsVisible");
			w.Write(GotoMarkersControls.effectVisible, "gotoMarkersVisible");

			GameObject g = GameObject.FindGameObjectWithTag("Menu panel");
			// When a menu panel exists, the values saved are the ones stored in the menu FSM's
			// "last time ..." variables, not the live time scale and controls state.
			if (g==null) { //if no menu, load current value
				w.Write(TimePanelControls.ControlsDisabled, "timeControlsDisabled");
				w.Write(Time.timeScale, "timeScale");
			} else { //if menu, get it from last time
				FsmVariables fvs = g.GetComponent<PlayMakerFSM>().FsmVariables;
				w.Write(fvs.GetFsmBool("last time controls disabled").Value,
						"timeControlsDisabled");
				w.Write(fvs.GetFsmFloat("last time scale").Value,
						"timeScale");
			}

			StarmapLogPanelUI.WriteTo(w, "logLines");
			FsmMutexes.WriteTo(w, "mutexes");
			UnlockPicture.WriteTo(w, "unlockedPictures");

			SaveFsmVars(w, FsmVariables.GlobalVariables);

			w.Save();
		}
	}
	public static void LoadGlobalVars() {
		using (ES2Reader r = ES2Reader.Create("global.txt")) {
			TtyEffectControls.effectVisible = r.Read<bool>("ttyEffectsVisible");
			GotoMarkersControls.effectVisible = r.Read<bool>("gotoMarkersVisible");
			TimePanelControls.ControlsDisabled = r.Read<bool>("timeControlsDisabled");
			Time.timeScale = r.Read<float>("timeScale");

			StarmapLogPanelUI.ReadFrom(r, "logLines");
			FsmMutexes.ReadFrom(r, "mutexes");
			UnlockPicture.ReadFrom(r, "unlockedPictures");

			// GameObject paths are kept here until LinkGlobalVars resolves them.
			globalVarsLinkerParams = LoadFsmVars(r, FsmVariables.GlobalVariables, null);
		}
	}
	public static void LinkGlobalVars() { //global FSM variables are saved as "gameObject paths", but can be loaded only after game root scene has been loaded
		LinkFsmVars(globalVarsLinkerParams, FsmVariables.GlobalVariables);
	}
	#endregion

	#region components & children statics
	public static void SaveSecondaryComponents(string filePrefix, GameObject go) { //other classes enclosing it
		Component[] css = go.GetComponents(typeof(ILoadSave));
		foreach (Component cs in css) {
			// Primary components are skipped here; the owning parent saves them through
			// SaveChildren.
			if (cs is IPrimaryLoadSave) continue; //store only those on its own
			(cs as ILoadSave).Save(filePrefix); //All these SHOULD have parent object's GO as root.
		}
	}
	public static void SaveChildren(string filePrefix, GameObject root, ES2Writer w) {
		Dictionary<string, string> instances = new Dictionary<string, string>();
		Component[] css = root.GetComponentsInChildren(typeof(IPrimaryLoadSave), /*true=get in-autoinctivated*/true);
		foreach (Component cs in css) {
			if (cs.gameObject == root) continue;
			//it should be direct child. Avoid nested ones!
			if (cs.transform.parent.GetComponentInParent(typeof(IPrimaryLoadSave)).gameObject != root) continue;

			//get path down to root
			string path = TransformUtil.GetPath(cs.transform, root.transform);
			// Sibling paths can repeat, so each repeat gets another "$" to keep the key unique: a
			// second "Ships/Ship" is stored as "Ships/Ship$". LoadChildren strips the "$" from the
			// final name.
			while (instances.ContainsKey(path)) {
				path += "$";
			}
			
			//manual cast requires the component to extend MonoBehaviour
			if ( (cs as IPrimaryLoadSave).Save(filePrefix+"/"+ShortenPath(path)) ) {
				//derive prefab by name. Strip possible "(Clone)"-ending
				string name = DerivePrefabName(cs.gameObject);
				// On FailedToSave early return may cause missing prefab file for successfully stored child,
				//  but that does not matter as that child will not be instantiated in loadChildren, due to being marked not to be saved.
				instances.Add(path, name);
			}
		}
		// Written even when empty, because LoadChildren always reads "instances".
		w.Write(instances, "instances");
	}

	public static void LoadSecondaryComponents(string filePrefix, GameObject root, IPrefabFinder pf) {
		Component[] css = root.GetComponents(typeof(ILoadSave));
		foreach (Component cs in css) {
			if (cs is IPrimaryLoadSave) continue; //load only those on its own
			(cs as ILoadSave).Load(filePrefix, pf); //All these SHOULD have parent object's GO as root.
		}
	}
	public static void LoadChildren(string filePrefix, GameObject root, ES2Reader r, IPrefabFinder pf) {
		//read instances
		Dictionary<string, string> instances = r.ReadDictionary<string, string>("instances");
		// A finder is needed only when there is something to instantiate.
		if (instances.Count > 0 && pf == null)
			throw new ArgumentNullException("loadFactory");

		//clear all existing ones
		Instantiate[] destroyers = root.GetComponentsInChildren<Instantiate>(/*true=get in-autoinctivated*/true);
		// Saveable spawned children are destroyed and disabled so that the loaded ones replace
		// them and are not spawned again.
		foreach (Instantiate instance in destroyers) {
			if (!instance.isSaveable) continue;
			instance.DoDestroy();
			instance.enabled = false; //disable saved so that they are not re-created on scene re-inits
		}

		//instantiate and store to children. FIFO order by dict.
		foreach (string path in instances.Keys) {
			//follow path to parent
			string[] pathParts = path.Split(new char[]{'/'});
			string parentPath = string.Join("/", pathParts, 0, pathParts.Length-1); //exclude last
			string prefabName = instances[path];
			// Removes the duplicate markers added in SaveChildren, so restored siblings share
			// their original name.
			string name = pathParts[pathParts.Length-1].Replace("$", string.Empty);
			Transform parent = root.transform.Find(parentPath);
			if (parent == null) {
				Debug.LogWarning("Savegame has key \""+path+"\", but root \""+root.name+"\" does not have parent path in hierarcy. Outdated savegame? Igoring");
				continue;
			}

			//instantiate
			GameObject prefab = pf.FindByName(prefabName);
			if (prefab == null) {
				Debug.LogWarning("Savegame has key \""+path+"\" where prefab \""+prefabName+"\" should be instantiated, but no such prefab can be found from "+pf);
				continue;
			}
			GameObject instantiatedGo = SOLRETOR.Instantiate.DoInstantiate(prefab, parent);
			instantiatedGo.name = name; //remove "(Clone)"
			//Outcome: GO is before scene's init-functions are called
			
			//save this now, as it messes up names ("(auto)")
			Instantiate parentI = parent.GetComponent<Instantiate>();
			if (parentI != null) {
				// Must happen after instantiation and before Load.
				parentI.enabled = false; //disable, so that it does not create another instance of THIS childe while this parent is still alive
			}

			//load into it
			IPrimaryLoadSave ls = instantiatedGo.GetComponent(typeof(IPrimaryLoadSave)) as IPrimaryLoadSave;
			if (ls == null) {
				Debug.LogWarning("Savegame key \""+path+"\" instantiated (prefab \""+prefabName+"\"), but it should not have been saved. Can not call Load on that instance. Outdated savegame?");
				continue;
			}
			// Uses the same shortening as SaveChildren, so the file prefix matches what was
			// written.
			ls.Load(filePrefix+"/"+ShortenPath(path), pf);
		}
	}
	#endregion

	#region FSM save
	public static void SaveFsm(ES2Writer w, PlayMakerFSM fsm) {
		if (w == null || fsm==null) return;

		//variables.
		SaveFsmVars(w, fsm.FsmVariables);

		//state by special key
		w.Write(fsm.ActiveStateName, "_a");
	}

	public static void SaveFsmVars(ES2Writer w, FsmVariables vars) {
		NamedVariable[] vs = vars.GetAllNamedVariables();
		
		//float
		w.Write(CreateDictForFsmVarType<float>(VariableType.Float, vs), "_f");
		
		//int
		w.Write(CreateDictForFsmVarType<int>(VariableType.Int, vs), "_i");
		
		//bool
		w.Write(CreateDictForFsmVarType<bool>(VariableType.Bool, vs), "_b");
		
		//string
		w.Write(CreateDictForFsmVarType<string>(VariableType.String, vs), "_s");
		
		//vector2
		w.Write(CreateDictForFsmVarType<Vector2>(VariableType.Vector2, vs), "_2");
		
		//vector3
		w.Write(CreateDictForFsmVarType<Vector3>(VariableType.Vector3, vs), "_3");
		
		//color
		w.Write(CreateDictForFsmVarType<Color>(VariableType.Color, vs), "_c");
		
		//quaternion
		w.Write(CreateDictForFsmVarType<Quaternion>(VariableType.Quaternion, vs), "_q");

		//sprite as object
		Dictionary<string, string> dictForSprites = new Dictionary<string, string>();
		foreach (FsmObject oe in vars.ObjectVariables) {
			if (oe.ObjectType == typeof(Sprite)) {
				// A null value is stored as an empty string.
				dictForSprites.Add(oe.Name, oe.Value == null ? string.Empty : (oe.Value as Sprite).name);
			}
		}
		w.Write(dictForSprites, "_o");

		//gameObject
		Dictionary<string, string> dictForGos = new Dictionary<string, string>();
		foreach (FsmGameObject go in vars.GameObjectVariables) {
			if (go.Name.Contains("prefab")) continue; //prefab variables need not to be saved, and save has been known to destroy some of them
			dictForGos.Add(go.Name, go.Value == null ? string.Empty : TransformUtil.GetPath(go.Value.transform, null));
		}
		w.Write(dictForGos, "_r");
	}

	public static void SaveSceneGoReference(ES2Writer w, GameObject go, string saveKey) {
		w.Write(go==null ? string.Empty : TransformUtil.GetPath(go.transform, null), saveKey);
	}
	#endregion

	#region FSM load
	public static GoLinkerParams LoadFsm(ES2Reader r, PlayMakerFSM fsm, IPrefabFinder pf) {
		// Stays disabled until LinkFsm sets the state and re-enables it, so every LoadFsm needs a
		// matching LinkFsm.
		fsm.enabled = false; //do not run while loading this!
		
		//variables
		GoLinkerParams p = LoadFsmVars(r, fsm.FsmVariables, pf);

		//GetState("_1") will return currently active state after Start is called.
		// SetState(s:string) then works correctly, too. No need for state IDs
		p.fsmState = r.Read<string>("_a");

		return p;
	}
	
	// Load FSM variables
	private static GoLinkerParams LoadFsmVars(ES2Reader r, FsmVariables vars, IPrefabFinder pf) {
		//float
		LoadFsmVarsFromDict<float>(r.ReadDictionary<string, float>("_f"), VariableType.Float, vars);
		
		//int
		LoadFsmVarsFromDict<int>(r.ReadDictionary<string, int>("_i"), VariableType.Int, vars);
		
		//bool
		LoadFsmVarsFromDict<bool>(r.ReadDictionary<string, bool>("_b"), VariableType.Bool, vars);
		
		//string
		LoadFsmVarsFromDict<string>(r.ReadDictionary<string, string>("_s"), VariableType.String, vars);
		
		//vector2
		LoadFsmVarsFromDict<Vector2>(r.ReadDictionary<string, Vector2>("_2"), VariableType.Vector2, vars);
		
		//vector3
		LoadFsmVarsFromDict<Vector3>(r.ReadDictionary<string, Vector3>("_3"), VariableType.Vector3, vars);
		
		//color
		LoadFsmVarsFromDict<Color>(r.ReadDictionary<string, Color>("_c"), VariableType.Color, vars);
		
		//quaternion
		LoadFsmVarsFromDict<Quaternion>(r.ReadDictionary<string, Quaternion>("_q"), VariableType.Quaternion, vars);

		//sprite as object
		if (pf!=null) { //sprites can't be found without pf .
			LoadFsmSpriteObjectVarsFromDict(r.ReadDictionary<string, string>("_o"), vars, pf);
		} //else forget it. They don't need to be loaded on global load.

		// Paths are resolved later in LinkFsmVars, once the scene objects exist.
		return new GoLinkerParams() {
			fsmGoVarPaths = r.ReadDictionary<string, string>("_r"),
		};
	}

	public static void LinkFsm(GoLinkerParams p, PlayMakerFSM fsm) {
		if (p==null || fsm == null) return;
		LinkFsmVars(p, fsm.FsmVariables);
		fsm.SetState(p.fsmState);
		fsm.enabled = true;
	}

	public static void LinkFsmVars(GoLinkerParams p, FsmVariables vars) {
		//gameObject
		if (p == null || p.fsmGoVarPaths == null || vars == null) return;
		foreach (KeyValuePair<string, string> e in p.fsmGoVarPaths) {
			string key = e.Key;
			string refPath = e.Value;
			FsmGameObject fsmGo = vars.FindFsmGameObject(key);
			if (fsmGo != null) {
				// An empty path restores null; otherwise GameObject.Find resolves the absolute
				// path, and an unmatched path gives null.
				fsmGo.Value = string.IsNullOrEmpty(refPath) ? null : GameObject.Find(refPath);
			} else {
				Debug.LogWarning("Fsm var \""+key+" path\" not found during load. Skipping");
			}
		}
	}
	#endregion

	#region helpers

	// Shortens path component names if needed
	static string ShortenPath(string path) {
		if (path == null) return null;
		string[] comps = path.Split(new char[]{'/'});
		for (int i = 0; i < comps.Length; i++) {
			string comp = comps[i];
			if (comp.Length <= MAX_FILENAME_LENGTH) {
				comps[i] = comp;
			} else { //this is BY NO MEANS ACCEPTABLE, as there could be very similar choices left around too.
				//add first 24 chars and 8 digit hash at end
				comps[i] = comp.Substring(0, MAX_FILENAME_LENGTH-8) + comp.GetHashCode().ToString("x8");
			}
		}
		return string.Join("/", comps);
	}

	// Derives Prefab name from some instantiated GameObject. Strip any " (auto)" and "(CLone)"
	//  and should become an equal prefab name. WARNING: Prefab names are absolutely needed
	//  when they child's path is not enough to derive prefab.
	//  (take these for example: "Currencies/Currency (auto)", "Currencies/Currency#1 (auto)", "Currencies/Currency#2 (auto)"
	// Obviously this will become unreliable soon
	public static string DerivePrefabName(GameObject go) {
		if (go == null) return null;
		string name = go.name.Replace(" (auto)", string.Empty);
		int pos = name.IndexOf("(Clone)");
		// "Currency#1 (auto)" becomes "Currency#1" and "Rock(Clone)" becomes "Rock". Text after
		// "(Clone)" is dropped as well.
		return pos < 0 ? name : name.Substring(0, pos);
	}

	static Dictionary<string, T> CreateDictForFsmVarType<T>(VariableType vt, NamedVariable[] nvs) {
		Dictionary<string, T> dict = new Dictionary<string, T>();
		foreach (NamedVariable nv in nvs) {
			if (nv.VariableType != vt) continue;
			if (!dict.ContainsKey(nv.Name)) {
				// The cast unboxes, so T must match the variable's RawValue type exactly.
				dict.Add(nv.Name, (T) nv.RawValue);
			} else {
				// The first variable with a given name wins and later ones are not saved.
				Debug.LogError("Some Playmaker FSM has a variable with same name twice! Fix that prefab! Ignoring this for now, but savegame may contain invalid data for this var. Var name "+nv.Name+"" );
			}
		}
		return dict;
	}
	
	static void LoadFsmVarsFromDict<T>(Dictionary<string, T> dict, VariableType vt, FsmVariables vars) {
		NamedVariable[] nvs = vars.GetNamedVariables(vt);
		foreach (NamedVariable nv in nvs) {
			// Variables missing from the save keep their current values, and saved names with no
			// matching variable are ignored.
			if (dict.ContainsKey(nv.Name)) {
				nv.RawValue = dict[nv.Name];
			}
		}
	}
	static void LoadFsmSpriteObjectVarsFromDict(Dictionary<string, string> dict, FsmVariables vars, IPrefabFinder pf) {
		FsmObject[] objs = vars.ObjectVariables;
		foreach (FsmObject obj in objs) {
			if (!dict.ContainsKey(obj.Name)) continue;
			//only sprites here (currently). Sprites just need name to be found from some spritecache
			obj.RawValue = pf.FindSpriteByName(dict[obj.Name]);
		}
	}
	#endregion

	#endregion
}

}
