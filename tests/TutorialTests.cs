// Job 19, tutorial and help: help pages shown once, the tutorial arrow, the tutorial waits and the low-resource warnings.
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.UI;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Owner = SOLRETOR.Ownership.Owner;
using Type = SOLRETOR.ModuleData.Type;
using Item = SOLRETOR.PlaymakerAction.PlayerDataMonitor.Item;
using Check = SOLRETOR.PlaymakerAction.PlayerDataMonitor.CheckType;
using Context = SOLRETOR.PlaymakerAction.PlayerDataMonitor.Context;

namespace SOLRETOR.Tests {
	/// <summary>
	/// Tests the tutorial and help actions by running each in the Step state of a small machine and
	/// reading which state it reaches. Done follows FINISHED or done, and Other follows any event
	/// passed in. The helpers build what those actions look at: a tagged player panel machine whose
	/// Help state shows a page, owned ships with modules and operator spots, player data whose fuel
	/// sits in a container module, and a log panel. Help pages and warnings are remembered under
	/// ES2 keys in help.txt, so a later Step sees what an earlier one saved.
	/// </summary>
	public class TutorialTests : GameTest {

		// A tutorial step: the action's state, then "Done" (and "Other") on its events.
		static PlayMakerFSM Step(FsmStateAction action, params string[] events) {
			// Step has no exit of its own. An action that finishes without an event lands in Done
			// through FINISHED. Each listed event name is wired to Other, so a test can tell which
			// outcome was sent.
			var fsm = FsmBuilder.Add(new GameObject("Tutorial")).State("Step", action).State("Done").State("Other")
				.Transition("Step", "FINISHED", "Done").Transition("Step", "done", "Done");
			foreach (var e in events) fsm.Transition("Step", e, "Other");
			return fsm;
		}

		// The player panel's machine: "show help page" opens the page, "close" goes back to "State 1".
		static PlayMakerFSM PlayerPanel() {
			// ShowHelp's page name turns up in the help page variable, and the first test reads it
			// back from there.
			return FsmBuilder.Add(new GameObject("Player panel") { tag = "Player panel" })
				.Variable(new FsmString("help page")).State("State 1").State("Help")
				.Transition("State 1", "show help page", "Help").Transition("Help", "close", "State 1");
		}

		static ShowHelp Help(string page, bool once, bool wait = false) {
			// done is the event that ends the step; the help tests vary onlyIfNeverShown and
			// waitUntilClosed.
			return new ShowHelp { page = page, onlyIfNeverShown = once, waitUntilClosed = wait, done = Ev("done") };
		}

		static Ship NewShip(Owner owner) {
			var go = new GameObject(owner + " ship") { tag = "IntViewShip" };
			go.AddComponent<Ownership>().SetOwner(owner);
			var ship = go.AddComponent<Ship>();
			// 10 maximum health, so setting Health to 4 later is 40 %.
			ship.MaxHealthAdd = 10;
			return ship;
		}

		static ModuleData NewModule(Ship ship, Type type, int opSpots = 0) {
			var go = new GameObject(type.ToString()) { tag = "Module" };
			go.transform.SetParent(ship.transform, false);
			// Each module carries a machine with a shoot at target variable, which the weapon test
			// fills to give a weapon its target.
			FsmBuilder.Add(go).Variable(new FsmGameObject("shoot at target"));
			go.AddComponent<Ownership>().SetOwner(Owner.Inherit);
			if (type == Type.Weapon) go.AddComponent<WeaponModule>();
			var m = go.AddComponent<ModuleData>();
			m.type = type;
			m.health = m.maxHealth = 10;
			m.repairSpots = new CrewAssignmentSpot[0];
			m.operatorSpots = new CrewAssignmentSpot[opSpots];
			// Each operator spot is its own object, and Man fills spot 0, so the crew test gives
			// its modules one spot each.
			for (int i = 0; i < opSpots; i++) m.operatorSpots[i] = new GameObject("spot").AddComponent<CrewAssignmentSpot>();
			return m;
		}

		static void Man(ModuleData m) {
			var crew = new GameObject("Crew");
			// The crewmember is created inactive and is only placed in operator spot 0, which is
			// what the crew wait checks.
			crew.SetActive(false);
			m.operatorSpots[0].assignedCrewmember = crew.AddComponent<Crewmember>();
		}

		static PlayerData NewPlayerData(Owner owner, int fuel, int maxFuel) {
			var go = new GameObject("Player data") { tag = "PlayerData" };
			go.AddComponent<Ownership>().SetOwner(owner);
			// The fuel lives in a container module on a new ship of the same owner. Percentage
			// checks measure it against MaxFuel, so 5 of 20 is 25 %.
			var c = NewModule(NewShip(owner), Type.Container).gameObject.AddComponent<ContainerModule>();
			c.Fuel = fuel;
			c.MaxFuel = maxFuel;
			return go.AddComponent<PlayerData>();
		}

		static PlayerDataMonitor Monitor(Item item, Check check, float threshold, string key = "", Context ctx = Context.None) {
			// A save key makes the warning remembered under help.txt?tag=itemLowCheckDone_
			// followed by the key. Without one, it fires every time.
			return new PlayerDataMonitor {
				contextCheck = ctx, owner = Owner.Me, item = item, itemLowCheck = check, itemLowThreshold = threshold,
				itemLowLogMessage = "low " + item, itemLowDoOnceSaveKey = key, itemLowEvent = Ev("low"), noPlayerDataEvent = Ev("no data")
			};
		}

		static Text Log() {
			var go = new GameObject("Log") { tag = "Starmap log panel" };
			// The panel stays inactive while its text is assigned, then is switched on, so the
			// component already has its text when it becomes active.
			go.SetActive(false);
			var text = go.AddComponent<StarmapLogPanelUI>().text = new GameObject("log text").AddComponent<Text>();
			go.SetActive(true);
			return text;
		}

		[Fact]
		public void HelpPageShowsOnceAndIsRemembered() {
			var panel = PlayerPanel();
			var first = Step(Help("crew", true));
			// One step opens the panel's Help state with the page name and finishes the step. The
			// shown flag is saved under help.txt?tag=crew.
			Host.Step();
			Assert.Equal("Help", panel.ActiveStateName);
			Assert.Equal("crew", panel.FsmVariables.GetFsmString("help page").Value);
			Assert.Equal("Done", first.ActiveStateName);
			Assert.True(ES2.Load<bool>("help.txt?tag=crew"));

			// Next time (another run: the flag is in help.txt) the page is skipped.
			panel.SendEvent("close");
			var again = Step(Help("crew", true));
			Host.Step();
			Assert.Equal("State 1", panel.ActiveStateName);
			Assert.Equal("Done", again.ActiveStateName);
		}

		[Fact]
		public void HelpAutohelpSwitchWaitAndMissingPanel() {
			// No panel: done at once, nothing remembered.
			var lone = Step(Help("map", false));
			// With no tagged player panel, the help is done at once and no flag is saved.
			Host.Step();
			Assert.Equal("Done", lone.ActiveStateName);
			Assert.False(ES2.Exists("help.txt?tag=map"));

			// Autohelp off skips the once-only pages but not the others.
			FsmBuilder.Global(new FsmBool("g autohelp disabled") { Value = true });
			var panel = PlayerPanel();
			Step(Help("shop", true));
			Host.Step();
			Assert.Equal("State 1", panel.ActiveStateName);
			Assert.False(ES2.Exists("help.txt?tag=shop"));

			// Waiting until closed: done only when the panel is back in "State 1".
			var wait = Step(Help("shop", false, true));
			// After three steps the wait still holds Step while the panel shows Help. Closing the
			// panel lets one more step finish it.
			Host.Step(3);
			Assert.Equal("Help", panel.ActiveStateName);
			Assert.Equal("Step", wait.ActiveStateName);
			panel.SendEvent("close");
			Host.Step();
			Assert.Equal("Done", wait.ActiveStateName);
		}

		[Fact]
		public void ArrowPointsAtItsTagFollowsItAndGoesOnExit() {
			var prefab = new GameObject("Tutorial arrow") { tag = "Tutorial arrow" };
			var ui = prefab.AddComponent<TutorialArrowUI>();
			ui.textContainer = new GameObject("text box");
			ui.textContainer.transform.SetParent(prefab.transform, false);
			ui.text = ui.textContainer.AddComponent<Text>();
			Host.MakeAsset(prefab);
			new GameObject("UI skin").AddComponent<UISkin>().tutorialArrowPrefab = ui;
			foreach (var name in new[] { "shop", "reactor" }) {
				var t = new GameObject(name) { tag = "Tutorial arrow tag" }.AddComponent<TutorialArrowTag>();
				t.arrowTag = name;
				t.orientation = 90;
				// Each tag sits at an x equal to its name's length, so the reactor tag is at (7,
				// 2, 0), where the arrow is expected.
				t.transform.position = new Vector3(name.Length, 2, 0);
			}
			var tag = GameObject.Find("reactor").transform;

			var fsm = Step(new TutorialArrow { text = "Click", arrowTag = "reactor", arrowTagNotFound = Ev("not found") }, "not found");
			// next is wired to Done so the test can leave the step and see the arrow go on exit.
			fsm.Transition("Step", "next", "Done");
			Host.Step();
			var arrow = GameObject.FindGameObjectWithTag("Tutorial arrow").GetComponent<TutorialArrowUI>();
			Assert.Equal(new Vector3(7, 2, 0), arrow.transform.position);
			// The arrow turns by the tag's 90-degree orientation while its text box stays
			// unrotated.
			Assert.Equal(90f, arrow.transform.rotation.eulerAngles.z, 3);
			Assert.True(arrow.textContainer.transform.rotation == Quaternion.identity);
			Assert.True(arrow.textContainer.activeSelf);
			Assert.Equal("Click", arrow.text.text);
			tag.position = new Vector3(-3, 1, 0);
			Host.Step();
			Assert.Equal(new Vector3(-3, 1, 0), arrow.transform.position);

			fsm.SendEvent("next");
			Host.Step();
			// Unity's bool check on an object is false once the object is destroyed.
			Assert.False(arrow);

			// An unknown tag sends its event and makes no arrow.
			var missing = Step(new TutorialArrow { text = "", arrowTag = "warp", arrowTagNotFound = Ev("not found") }, "not found");
			Host.Step();
			Assert.Equal("Other", missing.ActiveStateName);
			Assert.Null(GameObject.FindGameObjectWithTag("Tutorial arrow"));
		}

		[Fact]
		public void CrewWaitEndsWhenOwnModulesAreManned() {
			var ship = NewShip(Owner.Me);
			var engine = NewModule(ship, Type.Engine, 1);
			var weapon = NewModule(ship, Type.Weapon, 1);
			// The enemy ship's engine is never manned, yet it doesn't hold back the own-ship
			// waits.
			NewModule(NewShip(Owner.Enemy), Type.Engine, 1);
			var all = Step(new TutWaitForCrew { owner = Owner.Me, allModulesManned = Ev("done") });
			var engines = Step(new TutWaitForCrew { owner = Owner.Me, specificModuleType = Type.Engine, allSpecificModulesManned = Ev("done"), noSpecificModules = Ev("none") }, "none");
			var shields = Step(new TutWaitForCrew { owner = Owner.Me, specificModuleType = Type.ShieldGen, allSpecificModulesManned = Ev("done"), noSpecificModules = Ev("none") }, "none");
			// The own ship has no shield generator, so that wait sends none. The other two keep
			// waiting for crew.
			Host.Step(2);
			Assert.Equal("Step", all.ActiveStateName);
			Assert.Equal("Step", engines.ActiveStateName);
			Assert.Equal("Other", shields.ActiveStateName);

			// The engine manned ends the engine wait; the weapon too ends the whole wait (the enemy's don't count).
			Man(engine);
			// With the engine manned, the engine-only wait ends, but the all-modules wait still
			// needs the weapon.
			Host.Step();
			Assert.Equal("Done", engines.ActiveStateName);
			Assert.Equal("Step", all.ActiveStateName);
			Man(weapon);
			Host.Step();
			Assert.Equal("Done", all.ActiveStateName);
		}

		[Fact]
		public void WeaponWaitEndsWhenEveryOwnWeaponHasATarget() {
			var ship = NewShip(Owner.Me);
			var a = NewModule(ship, Type.Weapon);
			var b = NewModule(ship, Type.Weapon);
			NewModule(NewShip(Owner.Enemy), Type.Weapon);
			var wait = Step(new TutWaitForWeapon { owner = Owner.Me, allHaveTarget = Ev("done") });
			var target = new GameObject("target");
			// After two steps only a has a target, so the wait holds. b's target ends it, and the
			// enemy weapon never gets one.
			a.Fsm.FsmVariables.GetFsmGameObject("shoot at target").Value = target;
			Host.Step(2);
			Assert.Equal("Step", wait.ActiveStateName);
			b.Fsm.FsmVariables.GetFsmGameObject("shoot at target").Value = target;
			Host.Step();
			Assert.Equal("Done", wait.ActiveStateName);
		}

		[Fact]
		public void LowFuelWarnsOnceAndIsRemembered() {
			var log = Log();
			NewPlayerData(Owner.Me, 3, 20);
			var warn = Step(Monitor(Item.Fuel, Check.AbsoluteValue, 5, "fuel"), "low");
			// 3 fuel is below the absolute threshold of 5, so the monitor logs its message and
			// sends low. Because of the fuel key the warning is remembered, and a second monitor
			// with that key just finishes.
			Host.Step();
			Assert.Equal("Other", warn.ActiveStateName);
			Assert.Contains("low Fuel", log.text);
			Assert.True(ES2.Load<bool>("help.txt?tag=itemLowCheckDone_fuel"));

			var again = Step(Monitor(Item.Fuel, Check.AbsoluteValue, 5, "fuel"), "low");
			Host.Step();
			Assert.Equal("Done", again.ActiveStateName);
		}

		[Fact]
		public void MonitorThresholdsContextsAndMissingData() {
			// With only enemy player data, a fuel monitor sends no data, while Item.None finishes.
			Assert.Equal("Other", RunMonitor(Monitor(Item.Fuel, Check.AbsoluteValue, 5), Owner.Enemy));   // no data of mine
			Assert.Equal("Done", RunMonitor(Monitor(Item.None, Check.AbsoluteValue, 5), Owner.Enemy));
			Host.Reset();
			NewPlayerData(Owner.Me, 5, 20);
			// Percent of the containers' room: 5 of 20 is low under 30 %, not under 25 % (strict).
			Assert.Equal("Other", RunMonitor(Monitor(Item.Fuel, Check.Percentage, 30)));
			Assert.Equal("Done", RunMonitor(Monitor(Item.Fuel, Check.Percentage, 25)));
			// Without a key the warning is not remembered and fires again.
			Assert.Equal("Other", RunMonitor(Monitor(Item.Fuel, Check.AbsoluteValue, 6)));
			Assert.Equal("Other", RunMonitor(Monitor(Item.Fuel, Check.AbsoluteValue, 6)));
			// The hull: 4 of 10 is under 50 %.
			Object.FindObjectOfType<Ship>().Health = 4;
			Assert.Equal("Other", RunMonitor(Monitor(Item.ShipHealth, Check.Percentage, 50)));

			// In a context, every frame: waits until an enemy ship is there.
			var m = Monitor(Item.Fuel, Check.AbsoluteValue, 6, "", Context.EnemyShipsInScene);
			// Every frame, in the enemy-ships context, the monitor waits even though fuel 5 is
			// already under 6. One step after an enemy ship appears, it sends low.
			m.everyFrame = true;
			var fsm = Step(m, "low");
			Host.Step(3);
			Assert.Equal("Step", fsm.ActiveStateName);
			NewShip(Owner.Enemy);
			Host.Step();
			Assert.Equal("Other", fsm.ActiveStateName);
		}

		/// <summary>
		/// For any owner other than Me, this first makes that owner's player data with 0 of 10
		/// fuel. It then runs the monitor one step and returns the state reached: Other after low
		/// or no data, Done otherwise.
		/// </summary>
		string RunMonitor(PlayerDataMonitor m, Owner dataOwner = Owner.Me) {
			if (dataOwner != Owner.Me) NewPlayerData(dataOwner, 0, 10);
			var fsm = Step(m, "low", "no data");
			Host.Step();
			return fsm.ActiveStateName;
		}
	}
}
