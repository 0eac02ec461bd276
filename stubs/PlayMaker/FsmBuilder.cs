// The stand-in's own API for building state machines in code (in place of the scenes' machines).
// Usage: var fsm = FsmBuilder.Add(gameObject, "Startup")
//     .State("Init", new GameStartupCode(), new ApplySettings())   // the first state is the start state
//     .State("Idle").Transition("Init", "FINISHED", "Idle").GlobalTransition("destroy game", "Idle")
//     .Variable(new FsmFloat("hp") { Value = 3 });                  // then Host.Step() runs it
//   FsmBuilder.Global(new FsmBool("is dragging"));                  // a global variable
//   An action field left null becomes a "None" variable; a field holding a variable with a Name
//   (or the very instance passed to .Variable) is bound to the machine's (or the global) variable.
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;

namespace StandIns {
	public static class FsmBuilder {
		public static PlayMakerFSM Add(GameObject gameObject, string fsmName = "FSM") {
			var f = gameObject.AddComponent<PlayMakerFSM>();
			f.FsmName = fsmName;
			return f;
		}

		public static PlayMakerFSM State(this PlayMakerFSM f, string name, params FsmStateAction[] actions) {
			var fsm = f.Fsm;
			if (fsm.StartState == null) fsm.StartState = name;
			fsm.States = fsm.States.Concat(new[] { new FsmState { Name = name, Actions = actions, Fsm = fsm } }).ToArray();
			return f;
		}

		public static PlayMakerFSM Transition(this PlayMakerFSM f, string from, string eventName, string to) {
			var s = f.Fsm.GetState(from);
			s.Transitions = s.Transitions.Concat(new[] { new FsmTransition { FsmEvent = FsmEvent.GetFsmEvent(eventName), ToState = to } }).ToArray();
			return f;
		}

		public static PlayMakerFSM GlobalTransition(this PlayMakerFSM f, string eventName, string to) {
			FsmEvent.GetFsmEvent(eventName).IsGlobal = true;
			f.Fsm.GlobalTransitions = f.Fsm.GlobalTransitions.Concat(new[] { new FsmTransition { FsmEvent = FsmEvent.GetFsmEvent(eventName), ToState = to } }).ToArray();
			return f;
		}

		public static PlayMakerFSM Variable(this PlayMakerFSM f, NamedVariable v) {
			f.FsmVariables.Add(v);
			return f;
		}

		public static T Global<T>(T v) where T : NamedVariable {
			FsmVariables.GlobalVariables.Add(v);
			return v;
		}
	}
}
