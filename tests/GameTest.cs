// Base of the job tests: each test starts as a new run would, with an empty scene, fresh statics and a fresh persistent folder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using HutongGames.PlayMaker;
using StandIns;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLRETOR.Tests {
	public abstract class GameTest : IDisposable {
		protected GameTest() {
			Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Host.PersistentDataPath);
			NewRun();
			UnityEngine.Random.InitState(1);
		}

		// What a new process starts with: no objects, and the game's statics back to their initial values
		// (the engine reloads the scripts' domain). The persistent folder is kept.
		protected static void NewRun() {
			Host.Reset();
			var types = typeof(SavegameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
				.OrderBy(t => !t.Name.StartsWith("<")); // the lambdas' holders first: other initializers use them
			foreach (var t in types) {
				foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && (f.Attributes & FieldAttributes.HasFieldRVA) == 0)
						f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				if (t.TypeInitializer != null) t.TypeInitializer.Invoke(null, null);
			}
		}

		// A machine whose "Run" state runs the actions, with a state and a transition from "Run" for each event, after its first frame.
		protected static PlayMakerFSM Run(string[] events, params FsmStateAction[] actions) {
			var f = FsmBuilder.Add(new UnityEngine.GameObject("Machine"), "Test").State("Run", actions);
			foreach (var e in events) f.State(e).Transition("Run", e, e);
			Host.Step();
			return f;
		}

		protected static FsmEvent Ev(string name) { return FsmEvent.GetFsmEvent(name); }

		// What the game printed (Debug.Log and the like) while running.
		protected static string Logged(Action run) {
			var was = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try { run(); } finally { Console.SetOut(was); }
			return log.ToString();
		}

		public void Dispose() {
			Host.Reset();
			Directory.Delete(Host.PersistentDataPath, true);
		}
	}
}
