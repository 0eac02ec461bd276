// Job 22, state-machine helpers: the mutexes and the game's small actions, run in machines built in code.
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using SOLRETOR.PlaymakerAction;
using StandIns;
using UnityEngine;
using Xunit;
using Owner = SOLRETOR.Ownership.Owner;

namespace SOLRETOR.Tests {
	public class FsmHelpersTests : GameTest {
		static FsmOwnerDefault On(GameObject go) { return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = go }; }
		static FsmEventTarget To(GameObject go) { return new FsmEventTarget { target = FsmEventTarget.EventTarget.GameObject, gameObject = On(go) }; }

		// A machine that goes from "Idle" to "Pinged" on "ping".
		static PlayMakerFSM Receiver(string name) {
			return FsmBuilder.Add(new GameObject(name)).State("Idle").State("Pinged").Transition("Idle", "ping", "Pinged");
		}

		// One state running the actions, then "Done" on FINISHED, "A"/"B" on "a"/"b".
		static PlayMakerFSM Run(string name, params FsmStateAction[] actions) {
			return FsmBuilder.Add(new GameObject(name)).State("Run", actions).State("Done").State("A").State("B")
				.Transition("Run", "FINISHED", "Done").Transition("Run", "a", "A").Transition("Run", "b", "B");
		}

		// A crewmember's critical section: lock "shop", work until "done", unlock.
		static PlayMakerFSM Worker(string name) {
			return FsmBuilder.Add(new GameObject(name), "Worker")
				.State("Lock", new MutexLock { mutexName = "shop" }).State("Work").State("Unlock", new MutexUnlock { mutexName = "shop" }).State("Idle")
				.Transition("Lock", "FINISHED", "Work").Transition("Work", "done", "Unlock").Transition("Unlock", "FINISHED", "Idle");
		}

		[Fact]
		public void SecondMachineWaitsAtMutexUntilFirstUnlocks() {
			var a = Worker("Crew A");
			var b = Worker("Crew B");
			Host.Step();
			Assert.Equal("Work", a.ActiveStateName);
			Assert.Equal("Lock", b.ActiveStateName);
			Assert.Equal("Crew A", FsmMutexes.GetOwnerName("shop"));
			Host.Step(3);
			Assert.Equal("Lock", b.ActiveStateName);

			a.SendEvent("done");
			Assert.Equal("Idle", a.ActiveStateName);
			Assert.Null(FsmMutexes.GetOwnerName("shop"));
			Host.Step();
			Assert.Equal("Work", b.ActiveStateName);
			Assert.Equal("Crew B", FsmMutexes.GetOwnerName("shop"));
		}

		[Fact]
		public void MutexWaitsCutShortUnlockOnExitCheckAndSave() {
			// A wait cut short by another event releases the lock only when its own object holds it.
			var a = Run("Crew A", new MutexLock { mutexName = "dock" }, new WaitFrames { count = 1000 });
			var b = Run("Crew B", new MutexLock { mutexName = "dock" }, new WaitFrames { count = 1000 });
			Host.Step();
			b.SendEvent("a");
			Assert.Equal("Crew A", FsmMutexes.GetOwnerName("dock"));
			a.SendEvent("a");
			Assert.Null(FsmMutexes.GetOwnerName("dock"));

			// MutexUnlock on exit only: the state stays until left, then the lock is gone whoever held it.
			FsmMutexes.SetOwner("bay", "Crew B");
			var guard = Run("Guard", new MutexUnlock { mutexName = "bay", onEnter = false, onExit = true });
			Host.Step();
			Assert.Equal("Run", guard.ActiveStateName);
			Assert.Equal("Crew B", FsmMutexes.GetOwnerName("bay"));
			guard.SendEvent("a");
			Assert.Null(FsmMutexes.GetOwnerName("bay"));

			// MutexCheck sends "a" when locked, "b" when free, and stores which.
			var locked = new FsmBool();
			var check = Run("Check", new MutexCheck { mutexName = "bay", lockedEvent = Ev("a"), notLockedEvent = Ev("b"), storeIsLocked = locked });
			FsmMutexes.SetOwner("bay", "Crew A");
			Host.Step();
			Assert.Equal("A", check.ActiveStateName);
			Assert.True(locked.Value);
			FsmMutexes.SetOwner("bay", null);
			check.SetState("Run");
			Assert.Equal("B", check.ActiveStateName);
			Assert.False(locked.Value);

			// Saved with the game's globals; loading replaces the table, dropping locks taken since.
			FsmMutexes.SetOwner("shop", "Crew A");
			SavegameManager.SaveGlobalVars();
			FsmMutexes.SetOwner("shop", null);
			FsmMutexes.SetOwner("dock", "Crew B");
			SavegameManager.LoadGlobalVars();
			Assert.Equal("Crew A", FsmMutexes.GetOwnerName("shop"));
			Assert.Null(FsmMutexes.GetOwnerName("dock"));
		}

		[Fact]
		public void ActionsSendTheirEvents() {
			// SendEvent2: a target without a machine passes the event to its parent's; onExit sends on leaving.
			var panel = Receiver("Panel");
			var button = new GameObject("Button");
			button.transform.SetParent(panel.transform);
			var other = Receiver("Other");
			var many = new[] { Receiver("M1"), Receiver("M2") };
			var plain = new GameObject("No machine");
			var sender = Run("Sender",
				new SendEvent2 { eventTarget = To(button), sendEvent = Ev("ping") },
				new SendEvent2 { eventTarget = To(other.gameObject), sendEvent = Ev("ping"), onEnter = false, onExit = true },
				new SendEventMultiple { targetGOs = new FsmArray { Values = new object[] { many[0].gameObject, null, plain, many[1].gameObject } }, sendEventName = "ping" });
			Host.Step();
			Assert.Equal("Pinged", panel.ActiveStateName);
			Assert.Equal("Idle", other.ActiveStateName);
			Assert.All(many, m => Assert.Equal("Pinged", m.ActiveStateName));
			Assert.Equal("Run", sender.ActiveStateName);
			sender.SendEvent("a");
			Assert.Equal("Pinged", other.ActiveStateName);

			// SetFsmState jumps to the named state; an empty name just finishes.
			var jump = Run("Jump", new SetFsmState { stateName = "B" });
			var stay = Run("Stay", new SetFsmState { stateName = "" });
			Host.Step();
			Assert.Equal("B", jump.ActiveStateName);
			Assert.Equal("Done", stay.ActiveStateName);

			// WaitFrames: done on the count-th frame; zero at once.
			var wait = Run("Wait", new WaitFrames { count = 3, doneEvent = Ev("a") });
			var now = Run("Now", new WaitFrames { count = 0, doneEvent = Ev("a") });
			Host.Step(2);
			Assert.Equal("Run", wait.ActiveStateName);
			Assert.Equal("A", now.ActiveStateName);
			Host.Step();
			Assert.Equal("A", wait.ActiveStateName);

			// ObjectIsNull: "a" for null, "b" for an object, and the result stored.
			var obj = new FsmObject();
			var isNull = new FsmBool();
			var test = Run("Null test", new ObjectIsNull { object_ = obj, isNull = Ev("a"), isNotNull = Ev("b"), storeResult = isNull });
			Host.Step();
			Assert.Equal("A", test.ActiveStateName);
			Assert.True(isNull.Value);
			obj.Value = plain;
			test.SetState("Run");
			Assert.Equal("B", test.ActiveStateName);
			Assert.False(isNull.Value);

			// GameObjectArrayChanged: quiet while the array is as on entry, "a" once an entry changes.
			var crew = new FsmArray { Values = new object[] { panel.gameObject, plain } };
			var changed = new FsmBool();
			var watch = Run("Watch", new GameObjectArrayChanged { arrayVariable = crew, changedEvent = Ev("a"), storeResult = changed });
			Host.Step(2);
			Assert.Equal("Run", watch.ActiveStateName);
			Assert.False(changed.Value);
			crew.Set(1, button);
			Host.Step();
			Assert.Equal("A", watch.ActiveStateName);
			Assert.True(changed.Value);

			// RandomFloatFromList: an empty list sends its event and leaves the value.
			var value = new FsmFloat { Value = 7 };
			var pick = Run("Pick", new RandomFloatFromList { list = new FsmArray(), storeValue = value, listIsEmptyEvent = Ev("a") });
			Host.Step();
			Assert.Equal("A", pick.ActiveStateName);
			Assert.Equal(7, value.Value);
		}

		static string Bits(params FsmBool[] bs) { return string.Concat(bs.Select(x => x.Value ? "T" : "F")); }

		[Fact]
		public void ActionsSetTheirVariables() {
			// FloatTest/IntTest: the five comparisons; equality of floats is approximate while the strict tests are exact.
			var b = Enumerable.Range(0, 15).Select(i => new FsmBool()).ToArray();
			Run("Compare",
				new FloatTest { float1 = 2, float2 = 1, storeGreaterThan = b[0], storeGreaterThanOrEqual = b[1], storeLessThan = b[2], storeLessThanOrEqual = b[3], storeEqual = b[4] },
				new FloatTest { float1 = 1, float2 = 1.0000001f, storeGreaterThan = b[5], storeGreaterThanOrEqual = b[6], storeLessThan = b[7], storeLessThanOrEqual = b[8], storeEqual = b[9] },
				new IntTest { int1 = 4, int2 = 4, storeGreaterThan = b[10], storeGreaterThanOrEqual = b[11], storeLessThan = b[12], storeLessThanOrEqual = b[13], storeEqual = b[14] });

			// SetFsmGameObjectArray copies into the named array of the target's machine; a missing name is warned of.
			var shipA = new GameObject("Ship A", typeof(Ownership)) { tag = "IntViewShip" };
			var shipB = new GameObject("Ship B") { tag = "IntViewShip" };
			shipB.AddComponent<Ownership>().SetOwner(Owner.Enemy);
			var target = FsmBuilder.Add(new GameObject("Fleet"), "Fleet").State("Idle").Variable(new FsmArray("ships"));
			var ships = new FsmArray { Values = new object[] { shipA, shipB } };
			var found = new FsmArray();
			var stored = new FsmFloat();
			var loaded = new FsmGameObject();
			var owner = new FsmEnum();
			var drone = new GameObject("Drone");
			Host.AddResource("Prefabs/Drone", drone);
			Run("Setter",
				new SetFsmGameObjectArray { gameObject = On(target.gameObject), fsmName = "Fleet", variableName = "ships", setValue = ships },
				new SetFsmGameObjectArray { gameObject = On(target.gameObject), variableName = "missing", setValue = ships },
				new FindGameObjects { withTag = "IntViewShip", store = found },
				new RandomFloatFromList { list = new FsmArray { Values = new object[] { 1.5f, 2.5f } }, storeValue = stored },
				new ResourcesLoad { resourceName = "Prefabs/Drone", storeInstance = loaded },
				new SetOwnership { gameObject = On(shipA), owner = Owner.Me },
				new GetOwnership { gameObject = On(shipB), storeOwner = owner });
			var log = Logged(() => Host.Step());

			Assert.Equal("TTFFF", Bits(b.Take(5).ToArray()));
			Assert.Equal("FTTTT", Bits(b.Skip(5).Take(5).ToArray()));
			Assert.Equal("FTFTT", Bits(b.Skip(10).ToArray()));
			Assert.Equal(new object[] { shipA, shipB }, target.FsmVariables.FindFsmArray("ships").Values);
			Assert.Contains("Could not find variable: missing", log);
			Assert.Equal(new[] { shipA, shipB }, found.Values);
			Assert.Contains(stored.Value, new[] { 1.5f, 2.5f });
			Assert.Same(drone, loaded.Value);
			Assert.Equal(Owner.Me, shipA.GetComponent<Ownership>().GetOwner());
			Assert.Equal(Owner.Enemy, owner.Value);
		}
	
		static GameObject Prefab(string name, string tag, bool ui = false) {
			var go = new GameObject(name) { tag = tag };
			if (ui) go.AddComponent<RectTransform>();
			Host.MakeAsset(go);
			return go;
		}

		[Fact]
		public void ActionsCreateAndDestroyObjects() {
			// CreateIfNeeded makes a UI prefab under the canvas root (the canvas itself from Resources when absent), then reuses it.
			Host.AddResource("UI canvas", Prefab("UI canvas", "Canvas root", true));
			var shop = Prefab("Shop panel", "Shop panel", true);
			var made = new FsmGameObject();
			var again = new FsmGameObject();
			var log = new FsmGameObject();
			var maker = Run("Maker", new CreateIfNeeded { prefab = shop, storeInstance = made }, new CreateIfNeeded { prefab = shop, storeInstance = again },
				new CreateIfNeeded { prefab = Prefab("Log", "Starmap log panel", true), storeInstance = log });
			Host.Step();
			Assert.Equal("Shop panel (auto)", made.Value.name);
			Assert.Same(made.Value, again.Value);
			var canvas = made.Value.transform.parent.gameObject;
			Assert.Equal("Canvas root", canvas.tag);
			Assert.Same(canvas, log.Value.transform.parent.gameObject);
			Assert.Single(GameObject.FindGameObjectsWithTag("Canvas root"));

			// DestroyIfPresent marks every object of the tag and destroys it; one being deleted is not reused.
			var old = made.Value;
			Run("Destroyer", new DestroyIfPresent { prefab = shop }, new CreateIfNeeded { prefab = shop, storeInstance = made });
			Host.Step();
			Assert.NotNull(old.GetComponent<ETagBeingDeleted>());
			Assert.True(old == null);
			Assert.NotSame(old, made.Value);
			Assert.NotNull(made.Value);

			// CreateUIObject puts a copy under the parent and, with destroyOnExit, keeps the state until it takes the copy away.
			var item = new FsmGameObject();
			var list = Run("List", new CreateUIObject { gameObject = Prefab("Item", "Untagged", true), parent = log.Value, storeObject = item, destroyOnExit = true });
			Host.Step();
			Assert.Same(log.Value.transform, item.Value.transform.parent);
			Assert.Equal("Run", list.ActiveStateName);
			list.SendEvent("a");
			Host.Step();
			Assert.True(item.Value == null);

			// DestroyGame clears the locks and the pause, tells every machine, and destroys the game's tagged objects.
			FsmMutexes.SetOwner("shop", "Crew A");
			Time.timeScale = 0;
			FsmBuilder.Global(new FsmFloat("g starmap time scale") { Value = 0 });
			var ship = new GameObject("Player ship") { tag = "Player ship" };
			var keep = new GameObject("Keep");
			var listener = FsmBuilder.Add(new GameObject("Listener")).State("Play").State("Gone").GlobalTransition("destroy game", "Gone");
			Host.Step();
			Run("End", new DestroyGame());
			Host.Step();
			Assert.Empty(FsmMutexes._mutexes);
			Assert.Equal(1, Time.timeScale);
			Assert.Equal(1, FsmVariables.GlobalVariables.GetFsmFloat("g starmap time scale").Value);
			Assert.Equal("Gone", listener.ActiveStateName);
			Host.Step();
			Assert.True(ship == null && made.Value == null);
			Assert.True(canvas != null && keep != null);
		}
	}
}
