// Stand-in for the state-machine plug-in's machine: states, transitions, events and their routing, and the actions' base class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace HutongGames.PlayMaker {
	// A state machine: entering a state runs its actions' OnEnter in order; once all have finished,
	// FINISHED is raised. An event takes the active state's transition, else a global one.
	[Serializable]
	public class Fsm {
		public string Name = "FSM";
		public string StartState;
		public FsmVariables Variables = new FsmVariables();
		public FsmState[] States = new FsmState[0];
		public FsmTransition[] GlobalTransitions = new FsmTransition[0];

		public MonoBehaviour Owner { get; private set; }
		public GameObject GameObject { get { return Owner == null ? null : Owner.gameObject; } }
		public string GameObjectName { get { return GameObject.name; } }
		public FsmState ActiveState { get; private set; }
		public string ActiveStateName { get { return ActiveState == null ? null : ActiveState.Name; } }
		// The transition taken last; set before the old state's OnExit runs.
		public FsmTransition LastTransition { get; private set; }
		// True when every action of the active state has finished and the state has no transitions.
		public bool Finished { get; private set; }

		bool initialized, running;
		FsmTransition pending;

		public FsmState GetState(string name) { return States.FirstOrDefault(s => s.Name == name); }

		// Called by the owner's Awake (a clone re-binds to its own component and starts afresh).
		internal void Reset(MonoBehaviour owner) {
			Owner = owner; ActiveState = null; LastTransition = null; Finished = false;
			initialized = running = false; pending = null;
		}

		internal void Start() {
			Init();
			if (ActiveState == null && States.Length > 0) Run(new FsmTransition { ToState = StartState ?? States[0].Name });
		}

		internal void Update() { Tick(a => a.OnUpdate()); }
		internal void FixedUpdate() { Tick(a => a.OnFixedUpdate()); }
		internal void LateUpdate() { Tick(a => a.OnLateUpdate()); }

		public void SetState(string stateName) { Take(new FsmTransition { ToState = stateName }); }
		public void Event(FsmEvent fsmEvent) { if (fsmEvent != null) Event(fsmEvent.Name); }
		public void Event(string eventName) {
			Init();
			var t = ActiveState == null ? null : ActiveState.Transitions.FirstOrDefault(x => x.EventName == eventName);
			Take(t ?? GlobalTransitions.FirstOrDefault(x => x.EventName == eventName));
		}
		public void Event(FsmEventTarget target, FsmEvent fsmEvent) { if (fsmEvent != null) Event(target, fsmEvent.Name); }
		public void Event(FsmEventTarget target, string eventName) {
			IEnumerable<PlayMakerFSM> to;
			switch (target.target) {
				case FsmEventTarget.EventTarget.Self: Event(eventName); return;
				case FsmEventTarget.EventTarget.GameObject:
				case FsmEventTarget.EventTarget.GameObjectFSM:
					var go = GetOwnerDefaultTarget(target.gameObject);
					if (go == null) return;
					to = target.sendToChildren.Value ? go.GetComponentsInChildren<PlayMakerFSM>() : go.GetComponents<PlayMakerFSM>();
					if (target.target == FsmEventTarget.EventTarget.GameObjectFSM) to = to.Where(f => f.FsmName == target.fsmName.Value);
					break;
				case FsmEventTarget.EventTarget.FSMComponent: to = new[] { target.fsmComponent }; break;
				case FsmEventTarget.EventTarget.BroadcastAll: to = PlayMakerFSM.FsmList; break;
				default: return; // no host or sub machines here
			}
			foreach (var f in to.ToArray())
				if (f != null && !(target.excludeSelf.Value && f.Fsm == this)) f.Fsm.Event(eventName);
		}

		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault) {
			return ownerDefault == null || ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? GameObject : ownerDefault.GameObject.Value;
		}

		// During an action's call the transition waits until that action returns. A machine never woken or of an asset takes none.
		void Take(FsmTransition t) {
			Init();
			if (t == null || Owner == null || StandIns.Host.IsAsset(Owner.gameObject)) return;
			if (running) { if (pending == null) pending = t; } else Run(t);
		}

		void Run(FsmTransition t) {
			running = true;
			for (int loops = 0; t != null; loops++) {
				var to = GetState(t.ToState);
				if (to == null) { Debug.LogWarning("FSM " + Name + ": no state " + t.ToState); break; }
				if (loops >= 1000) { Debug.LogError("FSM " + Name + ": over 1000 transitions at once, stopped in " + ActiveStateName); break; }
				LastTransition = t;
				if (ActiveState != null) foreach (var a in ActiveState.Actions) if (a.Entered) { a.Entered = false; a.OnExit(); }
				ActiveState = to; Finished = false; pending = null;
				foreach (var a in to.Actions) { a.Finished = !a.Enabled; a.Entered = false; }
				foreach (var a in to.Actions) {
					if (!a.Enabled) continue;
					a.Entered = true;
					a.OnEnter();
					if (pending != null) break;
				}
				if (pending == null) CheckFinished();
				t = pending;
			}
			running = false; pending = null;
		}

		void Tick(Action<FsmStateAction> call) {
			if (ActiveState == null || running) return;
			running = true;
			foreach (var a in ActiveState.Actions) {
				if (!a.Entered || a.Finished) continue;
				call(a);
				if (pending != null) break;
			}
			if (pending == null) CheckFinished();
			var t = pending;
			running = false; pending = null;
			if (t != null) Run(t);
		}

		void CheckFinished() {
			if (!ActiveState.Actions.All(a => a.Finished)) return;
			pending = ActiveState.Transitions.FirstOrDefault(x => x.EventName == FsmEvent.Finished.Name)
				?? GlobalTransitions.FirstOrDefault(x => x.EventName == FsmEvent.Finished.Name);
			Finished = ActiveState.Transitions.Length == 0;
		}

		// Once per run: ties each action to this machine, fills unset variable slots with "None",
		// binds named slots to the machine's (or the global) variable and types them from the attributes.
		void Init() {
			if (initialized) return;
			initialized = true;
			foreach (var s in States) {
				s.Fsm = this;
				foreach (var a in s.Actions) {
					a.Fsm = this; a.State = s;
					foreach (var f in a.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
						var ft = f.FieldType;
						if (ft.IsArray && IsPlugInType(ft.GetElementType())) {
							var arr = (Array)f.GetValue(a) ?? Array.CreateInstance(ft.GetElementType(), 0);
							for (int i = 0; i < arr.Length; i++) arr.SetValue(Bind(arr.GetValue(i), f), i);
							f.SetValue(a, arr);
						} else if (IsPlugInType(ft) && ft != typeof(FsmEvent)) {
							var v = f.GetValue(a);
							if (v == null) {
								v = Activator.CreateInstance(ft);
								var nv = v as NamedVariable;
								if (nv != null) nv.UseVariable = true;
							}
							f.SetValue(a, Bind(v, f));
						}
					}
				}
			}
		}

		static bool IsPlugInType(Type t) {
			return typeof(NamedVariable).IsAssignableFrom(t) || t == typeof(FsmOwnerDefault) || t == typeof(FsmEventTarget) || t == typeof(FsmEvent);
		}

		object Bind(object v, FieldInfo f) {
			var nv = v as NamedVariable;
			if (nv == null) return v;
			if (!string.IsNullOrEmpty(nv.Name)) {
				var found = Variables.FindVariable(nv.Name) ?? FsmVariables.GlobalVariables.FindVariable(nv.Name);
				if (found != null && found.GetType() == nv.GetType()) nv = found;
			}
			var ot = f.GetCustomAttribute<ObjectTypeAttribute>();
			var ae = f.GetCustomAttribute<ArrayEditorAttribute>();
			if (ot != null) {
				if (nv is FsmEnum && ((FsmEnum)nv).EnumType == null) ((FsmEnum)nv).EnumType = ot.ObjectType;
				if (nv is FsmObject && ((FsmObject)nv).ObjectType == typeof(Object)) ((FsmObject)nv).ObjectType = ot.ObjectType;
				if (nv is FsmArray) ((FsmArray)nv).ObjectType = ot.ObjectType;
			}
			if (ae != null && nv is FsmArray && ((FsmArray)nv).ElementType == VariableType.Unknown) ((FsmArray)nv).ElementType = ae.VariableType;
			return nv;
		}
	}

	[Serializable]
	public class FsmState {
		public string Name;
		public FsmStateAction[] Actions = new FsmStateAction[0];
		public FsmTransition[] Transitions = new FsmTransition[0];
		public Fsm Fsm { get; set; }
		public bool Active { get { return Fsm != null && Fsm.ActiveState == this; } }
	}

	[Serializable]
	public class FsmTransition {
		public FsmEvent FsmEvent;
		public string ToState;
		public string EventName { get { return FsmEvent == null ? null : FsmEvent.Name; } }
	}

	// Events are matched by name; GetFsmEvent gives the one shared instance for a name.
	[Serializable]
	public class FsmEvent {
		static readonly Dictionary<string, FsmEvent> known = new Dictionary<string, FsmEvent>();
		public string Name;
		public bool IsGlobal;
		public FsmEvent(string name) { Name = name; }
		public static FsmEvent Finished { get { return GetFsmEvent("FINISHED"); } }
		public static FsmEvent FindEvent(string name) { FsmEvent e; return known.TryGetValue(name, out e) ? e : null; }
		public static FsmEvent GetFsmEvent(string name) { return FindEvent(name) ?? (known[name] = new FsmEvent(name)); }
		public override string ToString() { return Name; }
	}

	// Where Fsm.Event(target, ...) sends an event.
	[Serializable]
	public class FsmEventTarget {
		public enum EventTarget { Self, GameObject, GameObjectFSM, FSMComponent, BroadcastAll, HostFSM, SubFSMs }
		public EventTarget target;
		public FsmBool excludeSelf = false;
		public FsmOwnerDefault gameObject = new FsmOwnerDefault();
		public FsmString fsmName = "";
		public FsmBool sendToChildren = false;
		public PlayMakerFSM fsmComponent;
	}

	// An action's target object: the machine's owner, or the given one.
	[Serializable]
	public class FsmOwnerDefault {
		public OwnerDefaultOption OwnerOption;
		public FsmGameObject GameObject = new FsmGameObject();
	}

	// Base of every action. The machine calls OnEnter on entering the state, then OnUpdate (and
	// OnFixedUpdate/OnLateUpdate) each frame until Finish(), and OnExit on leaving.
	[Serializable]
	public class FsmStateAction {
		public Fsm Fsm { get; set; }
		public FsmState State { get; set; }
		public GameObject Owner { get { return Fsm == null ? null : Fsm.GameObject; } }
		public bool Finished { get; set; }
		[SerializeField] bool enabled = true;
		public bool Enabled { get { return enabled; } set { enabled = value; } }
		internal bool Entered;

		public void Finish() { Finished = true; }
		public void Event(FsmEvent fsmEvent) { Fsm.Event(fsmEvent); }
		public virtual void Reset() { }
		public virtual void OnEnter() { }
		public virtual void OnUpdate() { }
		public virtual void OnFixedUpdate() { }
		public virtual void OnLateUpdate() { }
		public virtual void OnExit() { }
		public void Log(string text) { Debug.Log(Prefix + text); }
		public void LogWarning(string text) { Debug.LogWarning(Prefix + text); }
		public void LogError(string text) { Debug.LogError(Prefix + text); }
		string Prefix { get { return (Fsm == null ? "" : Fsm.Name + " : " + (State == null ? "" : State.Name) + " : ") + GetType().Name + " : "; } }
	}

	// An action that works on one component of its target, cached while the target stays the same.
	public abstract class ComponentAction<T> : FsmStateAction where T : Component {
		protected GameObject cachedGameObject;
		protected T cachedComponent;
		protected bool UpdateCache(GameObject go) {
			if (go == null) return false;
			if (cachedComponent == null || cachedGameObject != go) { cachedComponent = go.GetComponent<T>(); cachedGameObject = go; }
			return cachedComponent != null;
		}
	}

	public static class ActionHelpers {
		// The machine on go with that name, or its first machine when the name is empty.
		public static PlayMakerFSM GetGameObjectFsm(GameObject go, string fsmName) {
			return go.GetComponents<PlayMakerFSM>().FirstOrDefault(f => string.IsNullOrEmpty(fsmName) || f.FsmName == fsmName);
		}
	}
}
