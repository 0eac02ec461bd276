// Stand-in for the state-machine plug-in's component: holds one Fsm and drives it from the engine's frame loop.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

// Global namespace, as the files use it.
public class PlayMakerFSM : MonoBehaviour {
	static readonly List<PlayMakerFSM> live = new List<PlayMakerFSM>();
	// Every enabled machine in the scene.
	public static List<PlayMakerFSM> FsmList { get { return live; } }

	[SerializeField] Fsm fsm = new Fsm();
	public Fsm Fsm { get { return fsm; } }
	public string FsmName { get { return fsm.Name; } set { fsm.Name = value; } }
	public FsmVariables FsmVariables { get { return fsm.Variables; } }
	public string ActiveStateName { get { return fsm.ActiveStateName; } }

	public void SendEvent(string eventName) { fsm.Event(eventName); }
	public void SetState(string stateName) { fsm.SetState(stateName); }
	public static void BroadcastEvent(string eventName) { foreach (var f in live.ToArray()) f.fsm.Event(eventName); }

	void Awake() { fsm.Reset(this); }
	void OnEnable() { if (!live.Contains(this)) live.Add(this); }
	void OnDisable() { live.Remove(this); }
	void OnDestroy() { live.Remove(this); }
	void Start() { fsm.Start(); }
	void Update() { fsm.Update(); }
	void FixedUpdate() { fsm.FixedUpdate(); }
	void LateUpdate() { fsm.LateUpdate(); }
}
