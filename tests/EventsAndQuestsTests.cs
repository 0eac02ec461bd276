// Job 14, events and quests: outcomes, the choice/text/comm/quest panels, quest points and goto markers, run from their machines.
using System.Linq;
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.Space;
using SOLRETOR.UI;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Item = SOLRETOR.PlaymakerAction.GetPlayerDataItem.Item;
using Op = SOLRETOR.PlaymakerAction.UpdatePlayerData.Operation;
using Owner = SOLRETOR.Ownership.Owner;

namespace SOLRETOR.Tests {
	/// <summary>
	/// Each test drives quest and event actions through small machines; the player and ship fields
	/// are filled by Player(), and the skin holds the panel prefabs that the actions are expected
	/// to show.
	/// </summary>
	public class EventsAndQuestsTests : GameTest {
		/// <summary>
		/// Set only when Player() also builds a ship, so asking for data without a ship leaves the
		/// earlier player data here.
		/// </summary>
		PlayerData player;
		Ship ship;
		/// <summary>
		/// Tests swap single prefabs on it (results, comchannel, goto markers) before running the
		/// action that shows them.
		/// </summary>
		readonly UISkin skin;

		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts with its own skin
		/// holding these three default panels.
		/// </summary>
		public EventsAndQuestsTests() {
			skin = new GameObject("UI skin").AddComponent<UISkin>();
			skin.resultsPrefab = Panel("Results panel");
			skin.choicePrefab = Panel("Choice panel");
			skin.questPrefab = Panel("Quest panel");
		}

		// A panel prefab of the UI skin: its machine, with the variables the game's panel actions fill in, stays open until the player's click sends "close".
		static PlayMakerFSM Panel(string tag, params FsmStateAction[] onOpen) {
			// The tag is used twice: it picks the variable set below, and Shown() later finds the
			// live copy by it.
			var go = new GameObject(tag) { tag = tag };
			// The Open state runs any given actions; only the "close" event moves the machine on,
			// to Closed.
			var fsm = FsmBuilder.Add(go, tag).State("Open", onOpen).State("Closed").Transition("Open", "close", "Closed");
			// Only the non-quest panels get "choiceResult", so Choose() works on choice and
			// results panels but not on the quest panel.
			var vars = tag == "Quest panel" ? new NamedVariable[] { new FsmString("text") } : new NamedVariable[] { new FsmString("title"), new FsmString("text"),
				new FsmObject("picture"), new FsmArray("choiceTexts"), new FsmBool("dontDoLargeBg"), new FsmInt("choiceResult") };
			// The first test's onOpen UpdatePlayerData reads these by name ("health", "fuel",
			// "credits", "repPoints", "reason to display"), so the names must stay as written.
			if (tag == "Results panel") vars = vars.Concat(new[] { "health", "fuel", "organics", "explosives", "exotics", "synthetics", "metals", "credits", "crew", "moduleCount", "repPoints" }
				.Select(n => (NamedVariable)new FsmInt(n))).Concat(new NamedVariable[] { new FsmArray("crewmemberPool"), new FsmArray("modulePool"),
				new FsmBool("module pool contains instances"), new FsmBool("module pool allow duplicates"), new FsmFloat("module dmg percent min"),
				new FsmFloat("module dmg percent max"), new FsmBool("tutorial mode"), new FsmString("reason to display") }).ToArray();
			foreach (var v in vars) fsm.Variable(v);
			// The returned machine belongs to the prefab; tests pass it to Shown() to reach the
			// copy on screen.
			Host.MakeAsset(go);
			return fsm;
		}

		/// <summary>
		/// Finds the first object carrying the prefab's tag; null means no panel is up, which tests
		/// use to check that a panel has closed.
		/// </summary>
		static PlayMakerFSM Shown(PlayMakerFSM prefab) {
			var go = GameObject.FindGameObjectWithTag(prefab.tag);
			return go == null ? null : go.GetComponent<PlayMakerFSM>();
		}

		// The player's click on a shown panel (its machine started a frame after it was made).
		static void Choose(PlayMakerFSM panel, int choice) {
			// Steps only when no state is active yet, so a panel that is already running is not
			// moved on an extra frame.
			if (panel.ActiveStateName == null) Host.Step();
			// Written before "close" so the value is in place when the machine leaves Open; any
			// number may be given, and out-of-range ones are used to test clamping.
			panel.FsmVariables.GetFsmInt("choiceResult").Value = choice;
			panel.SendEvent("close");
			// The tests expect the quest's event to be raised, and the panel removed, by the end
			// of this frame.
			Host.Step();
		}


		// A quest machine running the action in "Run"; each event leads to a state of its name.
		static PlayMakerFSM Run(FsmStateAction action, params string[] events) { return Run(events, action); }

		/// <summary>
		/// Builds "PlayerData" of that owner; with a ship, a matching "IntViewShip" ship is built
		/// and both fields are set.
		/// </summary>
		PlayerData Player(Owner owner = Owner.Me, bool withShip = true) {
			var pd = new GameObject("Player data") { tag = "PlayerData" }.AddComponent<PlayerData>();
			pd.Ownership.SetOwner(owner);
			if (!withShip) return pd;
			ship = new GameObject("Ship") { tag = "IntViewShip" }.AddComponent<Ship>();
			ship.Ownership.SetOwner(owner);
			// The maximum is raised before Health is set, so 90 stays under the maximum: the first
			// test expects +25 to stop at 100 and be shown as +10.
			ship.MaxHealthAdd = 100;
			ship.Health = 90;
			return player = pd;
		}

		/// <summary>
		/// A module of the given type, tagged "Module", with 10 of 10 HP, no crew spots and owner
		/// Inherit; a null parent leaves it loose, as loot is.
		/// </summary>
		ModuleData Module(ModuleData.Type type, Transform parent) {
			var go = new GameObject(type.ToString()) { tag = "Module" };
			go.transform.SetParent(parent, false);
			FsmBuilder.Add(go, "Module");
			var m = go.AddComponent<ModuleData>();
			m.type = type;
			m.maxHealth = m.health = 10;
			m.operatorSpots = m.repairSpots = new CrewAssignmentSpot[0];
			m.Ownership.SetOwner(Owner.Inherit);
			return m;
		}

		/// <summary>
		/// Counts crew by tag; the adding test expects its crewman prefab, once made an asset, not
		/// to be among them.
		/// </summary>
		static int Crewmen() { return GameObject.FindGameObjectsWithTag("Crewmember").Length; }

		[Fact]
		public void AnOutcomeIsAppliedWithinItsLimitsShownAndItsChoiceRaised() {
			Player();
			// Fuel 5 of 20: the outcome's -8 can only take 5, so the panel shows -5 and the total
			// ends at 0.
			var tank = Module(ModuleData.Type.Container, ship.transform).gameObject.AddComponent<ContainerModule>();
			tank.Fuel = 5; tank.MaxFuel = 20;
			// Credits 30 with -50 land at 0 (shown -30); reputation 3 + 2 ends at 5.
			player.Credits = 30; player.RepPoints = 3;
			// The results prefab's machine applies the changes that the action gives it to show.
			skin.resultsPrefab = Panel("Results panel", new UpdatePlayerData {
				onEnter = true, healthOp = Op.AddValue, healthValue = new FsmInt("health"), fuelOp = Op.AddValue, fuelValue = new FsmInt("fuel"),
				creditsOp = Op.AddValue, creditsValue = new FsmInt("credits"), repPointsOp = Op.AddValue, repPointsValue = new FsmInt("repPoints"),
				reasonToDisplay = new FsmString("reason to display")
			});
			// Two choice events, "take" and "leave"; choosing index 1 must raise "leave".
			var quest = Run(new ResultsPanel {
				title = "Derelict", text2 = "A wreck drifts by.", health = 25, fuel = -8, credits = -50, repPoints = 2, reasonToDisplay = "salvage",
				choiceTexts = new FsmArray { Values = new object[] { "Take", "Leave" } }, choiceEvents = new[] { Ev("take"), Ev("leave") }
			}, "take", "leave");
			// One frame lets the results panel's machine start and run its UpdatePlayerData on
			// entering Open.
			Host.Step();

			var panel = Shown(skin.resultsPrefab);
			var v = panel.FsmVariables;
			Assert.Equal("Derelict", v.GetFsmString("title").Value);
			Assert.Equal("A wreck drifts by.", v.GetFsmString("text").Value);
			Assert.Equal(new object[] { "Take", "Leave" }, v.GetFsmArray("choiceTexts").Values);
			// Shown as they land: health stops at its maximum, fuel and credits at 0.
			Assert.Equal(new[] { 10, -5, -30, 2 }, new[] { "health", "fuel", "credits", "repPoints" }.Select(n => v.GetFsmInt(n).Value));
			Assert.Equal(new[] { 100, 0, 0, 5 }, new[] { ship.Health, player.Fuel.Total, player.Credits, player.RepPoints });
			// Each resource that changed records the outcome's reason exactly once.
			Assert.Equal("salvage", player.Fuel.changeReasons.Single());
			Assert.Equal("salvage", player.creditsChangeReasons.Single());
			Assert.Equal("salvage", player.repPointsChangeReasons.Single());
			// The quest waits in Run while the panel is open.
			Assert.Equal("Run", quest.ActiveStateName);

			Choose(panel, 1);
			Assert.Equal("leave", quest.ActiveStateName);
			Assert.Null(Shown(skin.resultsPrefab));
		}

		[Fact]
		public void AChoicePausesTheGameAndRaisesTheChosenEvent() {
			// Starts at 0.5 so the test can tell a restore of the earlier scale from a reset to 1.
			Time.timeScale = 0.5f;
			var quest = Run(new ChoicePanel {
				title = "Distress call", text = "Answer it?", choiceText = new FsmString[] { "Yes", "No" }, choiceEvent = new[] { Ev("yes"), Ev("no") }
			}, "yes", "no");
			var panel = Shown(skin.choicePrefab);
			Assert.Equal("Answer it?", panel.FsmVariables.GetFsmString("text").Value);
			Assert.Equal(new object[] { "Yes", "No" }, panel.FsmVariables.GetFsmArray("choiceTexts").Values);
			// While the choice is open the game is paused, the time controls are locked and the
			// TTY effect is hidden.
			Assert.Equal(0f, Time.timeScale);
			Assert.True(TimePanelControls.ControlsDisabled);
			Assert.False(TtyEffectControls.effectVisible);

			Choose(panel, 0);
			Assert.Equal("yes", quest.ActiveStateName);
			// Closing hands back the 0.5 that was there before.
			Assert.Equal(0.5f, Time.timeScale);
			Assert.False(TimePanelControls.ControlsDisabled);
			Assert.True(TtyEffectControls.effectVisible);
			Assert.Null(Shown(skin.choicePrefab));
		}

		// Player data starts at health 10 of 40, 99 credits, 15 reputation; the same change goes to all three.
		[Theory]
		[InlineData(Op.IncrementByOne, 0, 11, 100, 16)]
		[InlineData(Op.SubValueButNo0, 25, 1, 74, 1)]
		[InlineData(Op.SetToPercentage, 50, 5, 49, 7)]
		[InlineData(Op.SetToPercentageFromMax, 150, 40, 99, 15)] // credits and reputation have no maximum: refused
		[InlineData(Op.SetToMax, 0, 40, 99, 15)]
		public void UpdatesKeepHealthCreditsAndReputationWithinTheirLimits(Op op, int value, int health, int credits, int rep) {
			// Health 10 of 40, credits 99 and reputation 15; e.g. SetToPercentage 50 gives 5, 49
			// (from 49.5) and 7 (from 7.5), and SubValueButNo0 25 stops health and reputation at
			// 1.
			Player();
			ship.MaxHealthAdd = 40; ship.Health = 10;
			player.Credits = 99; player.RepPoints = 15;
			// The same operation and value go to health, credits and reputation in one action.
			Run(new UpdatePlayerData { onEnter = true, healthOp = op, healthValue = value, creditsOp = op, creditsValue = value, repPointsOp = op, repPointsValue = value });
			Assert.Equal(new[] { health, credits, rep }, new[] { ship.Health, player.Credits, player.RepPoints });
		}

		[Fact]
		public void CrewChangesKeepTheirReasonsAndMissingDataSendsItsEvent() {
			Player();
			// A regular, buyable crewman prefab that the crew pool takes its copies from.
			var prefab = new GameObject("Crewman") { tag = "Crewmember" };
			prefab.AddComponent<Crewmember>().type = Crewmember.Type.Regular;
			prefab.AddComponent<BuyableCrewmember>();
			Host.MakeAsset(prefab);
			// Adding 3 from the pool puts three copies under the player's ship, each logged as
			// "rescued".
			Run(new UpdatePlayerData { onEnter = true, crewOp = Op.AddValue, crewValue = 3, crewmemberPool = new FsmArray { Values = new object[] { prefab } }, reasonToDisplay = "rescued" });
			Assert.Equal(3, Crewmen());
			Assert.All(GameObject.FindGameObjectsWithTag("Crewmember"), c => Assert.Same(ship.transform, c.transform.parent));

			// Down to one, never none; crew has no maximum to set.
			Run(new UpdatePlayerDataItem { item = Item.CrewCount, operation = Op.SubValueButNo0, intValue = 10, reasonToDisplay = "mutiny" });
			// 3 minus 10 would be -7; SubValueButNo0 keeps one crewman.
			Assert.Equal(1, Crewmen());
			// SetToMax has no crew maximum to go by, so nothing changes and "never" is not logged.
			Run(new UpdatePlayerDataItem { item = Item.CrewCount, operation = Op.SetToMax, intValue = 5, reasonToDisplay = "never" });
			Assert.Equal(1, Crewmen());
			Assert.Equal(new[] { "rescued", "mutiny" }, player.crewChangeReasons);
			// Crew changes log to the crew's reasons only.
			Assert.Empty(player.creditsChangeReasons);

			// Counters only count up.
			Run(new UpdatePlayerDataItem { item = Item.ShipsDestroyed, operation = Op.IncrementByOne });
			Run(new UpdatePlayerDataItem { item = Item.ShipsDestroyed, operation = Op.AddValue, intValue = 2 });
			Run(new UpdatePlayerDataItem { item = Item.ShipsDestroyed, operation = Op.SetToValue, intValue = 9 });
			// 1 from the increment plus 2 from the add; setting to 9 is ignored.
			Assert.Equal(3, player.shipsDestroyed);

			// No data for that owner: nothing changes; data without a ship: all but health changes.
			var update = new UpdatePlayerData { onEnter = true, ownership = Owner.Enemy, healthOp = Op.SetToZero, creditsOp = Op.SetToValue, creditsValue = 5,
				noPlayerDataEvent = Ev("no data"), noPlayerShipEvent = Ev("no ship") };
			// No Enemy data exists yet, so the action sends "no data".
			Assert.Equal("no data", Run(update, "no data", "no ship").ActiveStateName);
			// Enemy data without a ship: the player field still holds my data.
			var enemy = Player(Owner.Enemy, false);
			Assert.Equal("no ship", Run(update, "no data", "no ship").ActiveStateName);
			Assert.Equal(5, enemy.Credits);
			// The enemy-only update left my credits alone.
			Assert.Equal(0, player.Credits);
			// The enemy's crew change takes the enemy's crewman, not mine.
			var enemyCrewman = GameObject.Instantiate(prefab);
			enemyCrewman.GetComponent<Ownership>().SetOwner(Owner.Enemy);
			// Zeroing the enemy's crew removes only the enemy-owned copy; my one crewman stays.
			Run(new UpdatePlayerData { onEnter = true, ownership = Owner.Enemy, crewOp = Op.SetToZero });
			Assert.True(enemyCrewman == null && Crewmen() == 1);
		}

		[Fact]
		public void DialogsClampTheChoiceOrEndWithTheirOneEvent() {
			Player();
			// A choice past the last one takes the last event.
			var quest = Run(new ChoicePanel { choiceText = new FsmString[] { "A", "B" }, choiceEvent = new[] { Ev("a"), Ev("b") } }, "a", "b");
			// Index 7 is past both choices, so the last event, "b", is taken.
			Choose(Shown(skin.choicePrefab), 7);
			Assert.Equal("b", quest.ActiveStateName);
			// Without choice events, the choice and the results panels are OK dialogs.
			quest = Run(new ChoicePanel { exitEvent = Ev("exit") }, "exit");
			Choose(Shown(skin.choicePrefab), 0);
			Assert.Equal("exit", quest.ActiveStateName);
			// Locked here so the test can see the OK results panel unlock the controls when it
			// closes.
			TimePanelControls.ControlsDisabled = true;
			// An empty choice event list makes the results panel end with finishedEvent.
			quest = Run(new ResultsPanel { finishedEvent = Ev("ok"), choiceEvents = new FsmEvent[0] }, "ok");
			Choose(Shown(skin.resultsPrefab), 0);
			Assert.Equal("ok", quest.ActiveStateName);
			Assert.False(TimePanelControls.ControlsDisabled);

			// The large text panel is the choice panel with one OK button; it pauses, then gives back the time scale it found.
			Time.timeScale = 2f;
			// Only title, text, button label and one event are given; the choice panel prefab is
			// the one expected to show them.
			quest = Run(new LargeTextPanel { title = "Log", text = "Day one.", okButtonText = "Onward", okEvent = Ev("ok") }, "ok");
			var panel = Shown(skin.choicePrefab);
			Assert.Equal(new object[] { "Onward" }, panel.FsmVariables.GetFsmArray("choiceTexts").Values);
			Assert.Equal("Day one.", panel.FsmVariables.GetFsmString("text").Value);
			Assert.Equal(0f, Time.timeScale);
			Choose(panel, 0);
			Assert.Equal("ok", quest.ActiveStateName);
			// The 2 found on opening comes back, not 1.
			Assert.Equal(2f, Time.timeScale);
		}

		[Fact]
		public void ComchannelButtonsRaiseTheirChoiceAndTheQuestPanelShowsItsText() {
			// The comchannel prefab carries three buttons, each with a Text label, listed in its
			// "buttons" variable.
			var prefab = new GameObject("Comchannel panel") { tag = "Comchannel panel" };
			var buttons = Enumerable.Range(0, 3).Select(i => {
				var b = new GameObject("Button").AddComponent<Button>();
				b.transform.SetParent(prefab.transform, false);
				new GameObject("Label").AddComponent<Text>().transform.SetParent(b.transform, false);
				return (object)b;
			}).ToArray();
			skin.comchannelPrefab = FsmBuilder.Add(prefab, "Comchannel").State("Open").Variable(new FsmArray("buttons") { Values = buttons })
				.Variable(new FsmString("text")).Variable(new FsmObject("sprite"));
			Host.MakeAsset(prefab);
			// The text is empty, so the panel is expected to show altText instead.
			var quest = Run(new ComchannelPanel {
				text = "", altText = "Pirates hail you.", choiceTexts = new FsmString[] { "Pay", "Fight" }, choiceEvents = new[] { Ev("pay"), Ev("fight") }
			}, "pay", "fight");
			var panel = Shown(skin.comchannelPrefab);
			Assert.Equal("Pirates hail you.", panel.FsmVariables.GetFsmString("text").Value);
			var shown = panel.FsmVariables.GetFsmArray("buttons").Values.Cast<Button>().ToArray();
			// The shown panel's variable must list its own copies of the buttons, not the
			// prefab's.
			Assert.All(shown, b => Assert.Same(panel.transform, b.transform.parent));
			Assert.Equal(new[] { "Pay", "Fight" }, shown.Take(2).Select(b => b.GetComponentInChildren<Text>().text));
			// Only two choices, so the third button is hidden.
			Assert.Equal(new[] { true, true, false }, shown.Select(b => b.gameObject.activeSelf));
			// A click raises the quest event at once; the panel is gone only after the next frame.
			shown[1].onClick.Invoke();
			Assert.Equal("fight", quest.ActiveStateName);
			Host.Step();
			Assert.Null(Shown(skin.comchannelPrefab));

			// show with setOnEnter sets the quest panel's text; show false removes the panel.
			Run(new QuestPanel { show = true, setOnEnter = true, setText = "Find the beacon." });
			Assert.Equal("Find the beacon.", Shown(skin.questPrefab).FsmVariables.GetFsmString("text").Value);
			Run(new QuestPanel { show = false, setOnEnter = true });
			Assert.Null(Shown(skin.questPrefab));
		}

		/// <summary>
		/// A "POI"-tagged object whose QuestPoint holds a quest machine id, a point id and an
		/// active flag.
		/// </summary>
		static GameObject Poi(string fsmId, string pointId, bool active) {
			var go = new GameObject("POI") { tag = "POI" };
			var qp = go.AddComponent<QuestPoint>();
			qp.questFsmId = fsmId; qp.questPointId = pointId; qp.active = active;
			return go;
		}

		[Fact]
		public void QuestPointsAreMatchedByBothIds() {
			var wreck = Poi("main", "wreck", true);
			var beacon = Poi("side", "beacon", false);
			var planet = new GameObject("Planet") { tag = "POI" };
			// The beacon's point id matches but its machine id is "side", so nothing is reached
			// and the quest stays in Run.
			Assert.Equal("Run", Run(new QuestPointReached { POI = beacon, questFsmId = "main", questPointId = "beacon", reachedEvent = Ev("reached") }, "reached").ActiveStateName);
			Assert.Equal("reached", Run(new QuestPointReached { POI = wreck, questFsmId = "main", questPointId = "wreck", reachedEvent = Ev("reached") }, "reached").ActiveStateName);

			var store = new FsmGameObject();
			Run(new FindQuestPoint { questFsmId = "side", questPointId = "beacon", store = store });
			Assert.Same(beacon, store.Value);
			// A matching point id under the wrong machine id finds nothing and clears the stored
			// value.
			Run(new FindQuestPoint { questFsmId = "main", questPointId = "beacon", store = store });
			Assert.Null(store.Value);

			var found = new FsmObject();
			// Four cases: an active point, an inactive one, a POI with no QuestPoint, and no
			// object; the last two both give "no" and store null.
			foreach (var c in new[] { new { poi = wreck, e = "yes" }, new { poi = beacon, e = "not active" }, new { poi = planet, e = "no" }, new { poi = (GameObject)null, e = "no" } }) {
				var fsm = Run(new HasSideQuestPoint { poi = c.poi, yesEvent = Ev("yes"), yesButNotActiveEvent = Ev("not active"), noEvent = Ev("no"), storeSideQuestPoint = found }, "yes", "not active", "no");
				Assert.Equal(c.e, fsm.ActiveStateName);
				Assert.Same(c.e == "no" ? null : c.poi.GetComponent<QuestPoint>(), found.Value);
			}
		}

		[Fact]
		public void GotoMarkersAreAddedPointAtTheirTargetAndAreRemoved() {
			// An 800×600 screen; markers are placed in local units around its centre.
			Host.SetScreen(800, 600);
			var view = new GameObject("Starmap view") { tag = "Starmap view camera" };
			var cam = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			cam.transform.SetParent(view.transform, false);
			cam.transform.position = new Vector3(0, 0, -10);
			var ui = new GameObject("Goto markers") { tag = "Goto markers" }.AddComponent<GotoMarkersUI>();
			ui.container = new GameObject("Container");
			ui.container.transform.SetParent(ui.transform, false);
			ui.farMarker = Sprite.Create(new Texture2D(32, 16), new Rect(0, 0, 32, 16), Vector2.zero);
			ui.nearMarker = Sprite.Create(new Texture2D(32, 16), new Rect(0, 0, 32, 16), Vector2.zero);
			// A 20 inset on every edge; the right-edge marker sits at 800/2 − 20 = 380.
			ui.screenEdgeOffset = new RectOffset(20, 20, 20, 20);
			Host.MakeAsset(ui.gameObject);
			skin.gotoMarkersUIPrefab = ui;
			var from = new GameObject("Player ship");
			var to = new GameObject("Beacon");
			// 19.5 units from the ship, which stays at the origin; the label shows this as "20",
			// so the distance is rounded.
			to.transform.position = new Vector3(19.5f, 0, 0);
			var quest = FsmBuilder.Add(new GameObject("Quest"), "Quest")
				.State("Go", new GotoMarker { from = from, to = to, color = Color.yellow, text = "Beacon", value = GotoMarker.Value.Distance, id = "beacon" })
				.State("Arrived").Transition("Go", "arrived", "Arrived");
			Host.Step();

			// Off screen to the right: the far sprite on the inset right edge, the label on its left, the distance under the text.
			var shown = GameObject.FindGameObjectWithTag("Goto markers").GetComponent<GotoMarkersUI>();
			var marker = shown.container.transform.GetChild(0);
			Assert.Equal("beacon", marker.name);
			// Vertically level with the target, so y stays 0 while x is held on the inset edge.
			Assert.Equal(new Vector3(380, 0, 0), marker.localPosition);
			Assert.Same(ui.farMarker, marker.GetComponent<Image>().sprite);
			var label = marker.GetComponentInChildren<Text>();
			Assert.Equal("Beacon\n20", label.text);
			Assert.Equal(Color.yellow, label.color);
			Assert.Equal(-32f, label.transform.localPosition.x);

			// In view: the near sprite on the target.
			to.transform.position = new Vector3(2, 1, 0);
			Host.Step();
			// (2, 1) in the world gives (120, 60): 60 marker units per world unit in this view.
			Assert.Equal(new Vector3(120, 60, 0), marker.localPosition);
			Assert.Same(ui.nearMarker, marker.GetComponent<Image>().sprite);

			// Hiding the markers turns off their container, not each marker.
			Run(new GotoMarkersControls { effectVisibility = false });
			Assert.False(shown.container.activeSelf);
			// Leaving the Go state is expected to take its marker away and leave the container
			// empty.
			quest.SendEvent("arrived");
			Host.Step();
			Assert.False(marker);
			Assert.Equal(0, shown.container.transform.childCount);
		}

		[Fact]
		public void UndistributedModulesWaitForStorageOrTheCloseButton() {
			Player();
			var storage = Module(ModuleData.Type.StorageContainer, ship.transform).gameObject.AddComponent<StorageModule>();
			storage.storage = new GameObject("Slots").transform;
			storage.storage.SetParent(storage.transform, false);
			// A 1×1 grid holds one module; a single child under the slots fills it.
			storage.gridWidth = storage.gridHeight = 1;
			// Loot under no ship, offered through modulesToTake.
			var loot = Module(ModuleData.Type.Weapon, null);
			var close = new GameObject("Close").AddComponent<Button>();
			var store = new GameObject("Store").AddComponent<Button>();
			var selected = new FsmGameObject();
			GameObject data = new GameObject("Module data"), buttons = new GameObject("Module buttons"), none = new GameObject("No module");
			var quest = Run(new ResultsPanelUndistributed {
				tutorialMode = false, closeButton = close, modulesToTake = new FsmArray { Values = new object[] { loot.gameObject } }, selectedModuleGo = selected,
				moduleDataPanel = data, moduleButtonsPanel = buttons, noModulePanel = none, storeModuleButton = store, done = Ev("done")
			}, "done");
			// At first: close button shown, data and buttons panels hidden, "no module" panel
			// shown.
			Assert.Equal(new[] { true, false, false, true }, new[] { close.gameObject, data, buttons, none }.Select(g => g.activeSelf));
			// Store stays off until a module is selected.
			Assert.False(store.interactable);

			selected.Value = loot.gameObject;
			Host.Step();
			// With a selection the data panel replaces the "no module" panel; the buttons panel
			// stays hidden.
			Assert.Equal(new[] { true, true, false }, new[] { data, buttons, none }.Select(g => g.activeSelf));
			Assert.True(store.interactable);
			// Nothing can be stored into a full storage.
			new GameObject("Stored").transform.SetParent(storage.storage, false);
			Host.Step();
			Assert.False(store.interactable);

			// Closing ends the action straight away, with no frame stepped.
			close.onClick.Invoke();
			Assert.Equal("done", quest.ActiveStateName);

			// In the tutorial there is no close button; nothing left to take ends it at once.
			quest = Run(new ResultsPanelUndistributed {
				tutorialMode = true, closeButton = close, modulesToTake = new FsmArray(), selectedModuleGo = selected,
				moduleDataPanel = data, moduleButtonsPanel = buttons, noModulePanel = none, storeModuleButton = store, done = Ev("done")
			}, "done");
			// With nothing to take and tutorial mode on, "done" is sent at once and the close
			// button is hidden.
			Assert.Equal("done", quest.ActiveStateName);
			Assert.False(close.gameObject.activeSelf);
		}

		[Fact]
		public void MissionEndAndSideQuestReturnReachTheOtherMachinesAndResumeRestoresTime() {
			// A listening machine whose global transitions mark which event reached it.
			var other = FsmBuilder.Add(new GameObject("Sector"), "Sector").State("Idle").State("Ended").State("Back")
				.GlobalTransition("end mission", "Ended").GlobalTransition("return from side quest FSM", "Back");
			// Sending the return from the side quest moves the sector machine but leaves the side
			// quest in Run.
			var side = FsmBuilder.Add(new GameObject("Side quest"), "Side quest").State("Run", new ReturnFromSideQuest { onEnter = true }).State("Back");
			Host.Step();
			Assert.Equal("Back", other.ActiveStateName);
			Assert.Equal("Run", side.ActiveStateName);
			// EndMission likewise reaches the other machine and stays in Run itself.
			var mission = FsmBuilder.Add(new GameObject("Mission"), "Mission").State("Run", new EndMission { onEnter = true }).State("Ended");
			Host.Step();
			Assert.Equal("Ended", other.ActiveStateName);
			Assert.Equal("Run", mission.ActiveStateName);

			// Without what StopGame kept, a paused game runs again at 1 with its controls; with it, as it was.
			Time.timeScale = 0;
			TimePanelControls.ControlsDisabled = true;
			// With no kept values, resuming sets the scale to 1 and unlocks the controls.
			Run(new ResumeGame());
			Assert.Equal(1f, Time.timeScale);
			Assert.False(TimePanelControls.ControlsDisabled);
			// With kept values, both the 0.5 scale and the locked controls come back.
			Run(new ResumeGame { lastTimeScale = 0.5f, lastTimeControlsDisabled = true });
			Assert.Equal(0.5f, Time.timeScale);
			Assert.True(TimePanelControls.ControlsDisabled);
			Assert.False(TtyEffectControls.effectVisible);
		}

		[Fact]
		public void TheMainQuestKeepsItsStateAndVariablesOverASave() {
			var quest = MainQuest();
			Host.Step();
			// Moves to "Sector 2" and sets "sector" to 2 before saving, so both can be checked
			// after loading.
			quest.GetComponent<PlayMakerFSM>().SendEvent("next");
			quest.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmInt("sector").Value = 2;
			Assert.True(quest.Save("main quest"));

			// A new run clears what the first quest built, so the load starts from a fresh machine
			// in "Sector 1".
			NewRun();
			var loaded = MainQuest();
			loaded.Load("main quest", null);
			// Two frames let the loaded state and variables take effect before checking.
			Host.Step(2);
			var fsm = loaded.GetComponent<PlayMakerFSM>();
			Assert.Equal("Sector 2", fsm.ActiveStateName);
			Assert.Equal(2, fsm.FsmVariables.GetFsmInt("sector").Value);
		}

		/// <summary>
		/// A main quest machine with two sector states linked by "next" and an int "sector"
		/// variable, carrying the MainQuest component that saves and loads it.
		/// </summary>
		static MainQuest MainQuest() {
			var go = new GameObject("Main quest");
			FsmBuilder.Add(go, "Main quest").State("Sector 1").State("Sector 2").Transition("Sector 1", "next", "Sector 2").Variable(new FsmInt("sector"));
			return go.AddComponent<MainQuest>();
		}
	}
}
