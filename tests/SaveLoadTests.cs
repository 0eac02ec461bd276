// Job 7, save and load a game: a game root saved by the state machines' actions, loaded again in a new run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HutongGames.PlayMaker;
using QuikGraph;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.Space;
using SOLRETOR.UI;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SOLRETOR.Tests {
	public class SaveLoadTests : GameTest {
		/// <summary>
		/// Reflection flags reaching private members, used to read saved values and to clear the
		/// ship's private isSaveable.
		/// </summary>
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		/// <summary>
		/// 33 characters, 40 once spawned as "(Clone)". The first test finds its file under the
		/// cargo hold's storage by its opening words only, with every file name kept to 32
		/// characters.
		/// </summary>
		const string LongName = "Experimental antimatter fuel tank";

		/// <summary>
		/// Prefabs rebuilt by Scene in each run, so the loading run never uses objects left over
		/// from the saving run.
		/// </summary>
		GameObject gameRoot, ship, tank, longTank, hold, crew, star, planet, fleet, player, rules;
		PrefabFinderFromPool finder;
		Sprite[] sprites;

		// Shared with SaveLoadMoreTests: Go, Fsm, Spawn, Set, Snapshot.
		internal static GameObject Go(string name, GameObject parent, params Type[] types) {
			var go = new GameObject(name);
			if (parent == null) Host.MakeAsset(go); else go.transform.SetParent(parent.transform, false);
			foreach (var t in types) go.AddComponent(t);
			return go;
		}

		/// <summary>
		/// Reuses the object's machine or adds one named after the object, then adds each state.
		/// </summary>
		internal static PlayMakerFSM Fsm(GameObject go, params string[] states) {
			var f = go.GetComponent<PlayMakerFSM>() ?? FsmBuilder.Add(go, go.name);
			foreach (var s in states) f.State(s);
			return f;
		}

		// The prefabs and the finder holding them, as the scene and the project hold them in both runs.
		void Scene() {
			sprites = new[] { "tank icon", "planet icon", "pirate icon", "pirate captain" }.Select(n => new Sprite { name = n }).ToArray();
			// The tagged root with its four groups; its StarmapObjs does the Save and Load called
			// directly in the second test.
			gameRoot = Go("Game", null, typeof(StarmapObjs));
			gameRoot.tag = "Game root";
			Fsm(gameRoot, "Idle", "Zoomed").Variable(new FsmFloat("zoom") { Value = 1 }).Variable(new FsmGameObject("selected star"));
			Go("Stars", gameRoot);
			// The Ships group's Instantiate puts one ship in every new root, which is why
			// "Ships/Ship(Clone)" exists and a load is expected to leave one ship.
			Go("Ships", gameRoot, typeof(Instantiate));
			Go("Fleets", gameRoot);
			Go("Players", gameRoot);

			ship = Go("Ship", null, typeof(Ship), typeof(Fire), typeof(BoxCollider2D));
			Fsm(ship, "Idle", "Battle").Variable(new FsmGameObject("target GO")).Variable(new FsmInt("volleys"));
			ship.GetComponent<Ownership>().SetOwner(Ownership.Owner.Me);
			ship.tag = "IntViewShip";
			ship.GetComponent<BoxCollider2D>().size = new Vector2(4, 2);
			var fire = ship.GetComponent<Fire>();
			// A 4 by 2 fire grid of 1-unit cells covers the 4 by 2 collider; a spread speed of 0
			// keeps the fire where it was set, and a layer mask of -1 sets every layer bit.
			fire.gridSize = 1; fire.gridWidth = 4; fire.gridHeight = 2; fire.spreadSpeed = 0; fire.layersThatBurn = -1;
			fire.visualizer = Go("Fire fx", ship, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			Go("Modules", ship);
			Go("Crew", ship);
			gameRoot.transform.Find("Ships").GetComponent<Instantiate>().prefab = ship;
			gameRoot.transform.Find("Ships").GetComponent<Instantiate>().isSaveable = true;

			tank = Module("Fuel tank", typeof(ContainerModule));
			longTank = Module(LongName, typeof(ContainerModule));
			hold = Module("Cargo hold", typeof(StorageModule));
			// Modules stored in the hold go under this Storage child.
			hold.GetComponent<StorageModule>().storage = Go("Storage", hold).transform;

			crew = Go("Crewmember", null, typeof(Crewmember));
			crew.tag = "Crewmember";
			Fsm(crew, "Idle", "Operate").Variable(new FsmGameObject("target GO"));
			crew.GetComponent<Crewmember>().bodySpriteRenderer = Go("Body", crew, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();

			star = Go("Star", null, typeof(Star));
			Fsm(star, "Unexplored", "Explored");
			star.GetComponent<Star>().starmapIcon = Go("Starmap icon", star, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			star.GetComponent<Star>().sectorIcon = Go("Sector icon", star, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();

			planet = Go("Planet", null, typeof(POI), typeof(CircleCollider2D));
			Fsm(planet, "Unvisited", "Visited");
			var poi = planet.GetComponent<POI>();
			poi.approachCircle = planet.GetComponent<CircleCollider2D>();
			poi.starmapIcon = Go("Icon", planet, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			poi.visitedIcon = Go("Visited", planet, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			poi.visitedIcon.gameObject.SetActive(false);

			fleet = Go("Fleet", null, typeof(Fleet), typeof(Ownership));
			Fsm(fleet, "Patrol", "Chase").Variable(new FsmObject("captain") { ObjectType = typeof(Sprite) });
			fleet.GetComponent<Fleet>().starmapIcon = Go("Icon", fleet, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();

			player = Go("Player", null, typeof(PlayerData));
			player.GetComponent<Ownership>().SetOwner(Ownership.Owner.Me);
			player.tag = "PlayerData";
			rules = Go("World rules", null, typeof(WorldRules));
			rules.tag = "World rules";

			// All eleven prefabs and four sprites go into the finder's pools, which the load uses
			// to re-create children and sprites by name.
			var prefabs = new[] { gameRoot, ship, tank, longTank, hold, crew, star, planet, fleet, player, rules };
			foreach (var p in prefabs) Host.MakeAsset(p);
			var manager = new GameObject("Savegame manager", typeof(SavegameManager), typeof(PrefabFinderFromPool), typeof(GameObjectCollection), typeof(SpriteCollection));
			manager.GetComponent<GameObjectCollection>().gameObjects = prefabs;
			manager.GetComponent<SpriteCollection>().sprites = sprites;
			finder = manager.GetComponent<PrefabFinderFromPool>();
			finder.prefabPools = new[] { manager.GetComponent<GameObjectCollection>() };
			finder.spritePools = new[] { manager.GetComponent<SpriteCollection>() };
			manager.GetComponent<SavegameManager>().prefabFinder = finder;

			// The project's global variables, at their defaults.
			FsmBuilder.Global(new FsmFloat("g difficulty") { Value = 1 });
			FsmBuilder.Global(new FsmInt("g sector"));
			FsmBuilder.Global(new FsmBool("g autosave disabled"));
			FsmBuilder.Global(new FsmString("g captain"));
			FsmBuilder.Global(new FsmVector2("g map offset"));
			FsmBuilder.Global(new FsmVector3("g camera pos"));
			FsmBuilder.Global(new FsmColor("g ui color"));
			FsmBuilder.Global(new FsmQuaternion("g camera rot"));
			FsmBuilder.Global(new FsmGameObject("g player ship"));
			FsmBuilder.Global(new FsmGameObject("g ship prefab") { Value = ship }); // not saved: the project holds it
		}

		static GameObject Module(string name, Type kind) {
			// Every module is typed Container with 10 max health and no spots, whatever its kind.
			var go = Go(name, null, typeof(ModuleData), kind);
			go.tag = "Module";
			go.GetComponent<Ownership>().SetOwner(Ownership.Owner.Inherit);
			Fsm(go, "Off", "On").Variable(new FsmFloat("ready points"));
			var m = go.GetComponent<ModuleData>();
			m.type = ModuleData.Type.Container; m.maxHealth = 10;
			m.operatorSpots = m.repairSpots = new CrewAssignmentSpot[0];
			var c = go.GetComponent<ContainerModule>();
			// Capacities of 50 for each resource hold the values set in PlayNewGame; 45 fuel on
			// top of 11 fills one tank to 50.
			if (c != null) c.MaxFuel = c.MaxOrganics = c.MaxExplosives = c.MaxExotics = c.MaxSynthetics = c.MaxMetals = 50;
			return go;
		}

		// The game scene's machine: makes the game root (or loads it), and saves the globals and the root on "save".
		PlayMakerFSM Main(bool load, FsmGameObject game, bool withFinder = true) {
			// CreateIfNeeded makes or loads the root under key "game" and stores it in game;
			// withFinder false leaves it without a prefab finder, as in the second test.
			var create = new CreateIfNeeded { prefab = gameRoot, storeInstance = game, loadFromSavegame = load, savegameKey = "game", prefabFinder = withFinder ? finder.gameObject : null };
			var target = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = game };
			// Start creates the root and, when loading, loads and links the globals before going
			// to Play. A global "save" event saves the globals, then the root, and returns to
			// Play, or goes to "Not saved" when the root is not savable.
			return FsmBuilder.Add(new GameObject("Game scene"), "Main").Variable(game)
				.State("Start", create, new SavegameActions { action = load ? SavegameActions.Action.LoadAndLinkGlobalVars : SavegameActions.Action.None, done = FsmEvent.GetFsmEvent("done") })
				.State("Play")
				.State("Save globals", new SavegameActions { action = SavegameActions.Action.SaveGlobalVars, done = FsmEvent.GetFsmEvent("done") })
				.State("Save game", new SaveGameObject { gameObject = target, savegameKey = "game", done = FsmEvent.GetFsmEvent("saved"), notSavable = FsmEvent.GetFsmEvent("not savable") })
				.State("Not saved")
				.Transition("Start", "done", "Play").GlobalTransition("save", "Save globals").Transition("Save globals", "done", "Save game")
				.Transition("Save game", "saved", "Play").Transition("Save game", "not savable", "Not saved");
		}

		internal static GameObject Spawn(GameObject prefab, Transform parent, string name = null) {
			var go = Instantiate.DoInstantiate(prefab, parent);
			// Gives names like "Star(Clone) Sol", the child key the second test's warning quotes.
			if (name != null) go.name += " " + name; // as NameStars names them
			return go;
		}

		internal static void Set(GameObject go, string state, string var = null, object value = null) {
			var f = go.GetComponent<PlayMakerFSM>();
			// The variable is written through RawValue before the state change, so objects,
			// sprites and floats all go through one path.
			if (var != null) f.FsmVariables.FindVariable(var).RawValue = value;
			f.SetState(state);
		}

		// A new game played a little: every saved kind of thing set away from its prefab's values.
		GameObject PlayNewGame() {
			// Two frames let the Main machine create the root and the ship inside it.
			Host.Step(2);
			var root = GameObject.FindGameObjectWithTag("Game root");
			var s = root.transform.Find("Ships/Ship(Clone)");
			var sh = s.GetComponent<Ship>();
			// Every ship value differs from the prefab's, so a load that fell back to prefab
			// values would change the snapshot.
			sh.Health = 7; sh.lootCredits = 42; sh.lootFuel = 3; sh.dodgePercentAdd = 5; sh.displayName = "Argo"; s.localPosition = new Vector3(1, 2, 0);
			var t1 = Spawn(tank, s.Find("Modules"));
			var t2 = Spawn(longTank, s.Find("Modules"));
			t1.GetComponent<ModuleData>().Health = 4;
			t1.GetComponent<ModuleData>().turnedOn = false;
			var cargo = Spawn(hold, s.Find("Modules")).GetComponent<StorageModule>();
			var c = t1.GetComponent<ContainerModule>();
			c.Fuel = 11; c.Organics = 12; c.Explosives = 13; c.Exotics = 14; c.Synthetics = 15; c.Metals = -16;
			var cm = Spawn(crew, s.Find("Crew")).GetComponent<Crewmember>();
			cm.displayName = "Ripley"; cm.skillRepair = 2.5f; cm.skillOperate = 0.75f; cm.health = 6; cm.bodySpriteRenderer.color = new Color(0.2f, 0.4f, 0.6f, 1);
			cm.transform.localPosition = new Vector3(0.5f, -0.5f, 0);
			// Two named stars; both planets go under Sol, and Vega's position differs.
			var sol = Spawn(star, root.transform.Find("Stars"), "Sol");
			var vega = Spawn(star, root.transform.Find("Stars"), "Vega");
			vega.transform.localPosition = new Vector3(10, 4, 0);
			var p1 = Spawn(planet, sol.transform).GetComponent<POI>();
			var p2 = Spawn(planet, sol.transform).GetComponent<POI>();
			p2.transform.localPosition = new Vector3(0, 3, 0);
			p2.visitedIcon.gameObject.SetActive(true);
			p2.approachCircle.radius = 1.5f;
			// The icons use pooled sprites, and Show compares sprites by name.
			p1.starmapIcon.sprite = p2.starmapIcon.sprite = sprites[1];
			var fl = Spawn(fleet, root.transform.Find("Fleets"));
			fl.GetComponent<Ownership>().SetOwner(Ownership.Owner.Enemy);
			fl.GetComponent<Fleet>().starmapIcon.sprite = sprites[2];
			fl.transform.localPosition = new Vector3(-3, 5, 0);
			var pd = Spawn(player, root.transform.Find("Players")).GetComponent<PlayerData>();
			pd.Credits = 250; pd.RepPoints = 3; pd.battlesSurvived = 2; pd.distanceTravelled = 88.5f; pd.realTimePassed = 3600;
			// World rules are made outside the root and then moved under it, so the warp map edge
			// Sol–Vega is saved with the root.
			var wr = CreateIfNeeded.Do(rules).GetComponent<WorldRules>(); // "World rules (auto)"
			wr.transform.SetParent(root.transform, false);
			wr.warpMap = new UndirectedGraph<GameObject, Edge<GameObject>>();
			wr.warpMap.AddVerticesAndEdge(new Edge<GameObject>(sol, vega));
			Host.Step();

			// The long-named tank is moved into the hold's storage, where the first test finds its
			// file.
			cargo.AddToStorage(t2);
			pd.Fuel.Add(45, "salvage"); // 39 fill the tank, 6 are kept as surplus
			s.GetComponent<Fire>().SetFireAt(s.position + new Vector3(-1.5f, -0.5f, 0));
			// Each kind of machine gets a non-start state; several variables hold links to other
			// saved objects, or a sprite for the fleet.
			Set(root, "Zoomed", "selected star", vega);
			Set(s.gameObject, "Battle", "target GO", t2);
			Set(cm.gameObject, "Operate", "target GO", t1);
			Set(t1, "On", "ready points", 2.5f);
			Set(vega, "Explored");
			Set(p2.gameObject, "Visited");
			Set(fl, "Chase", "captain", sprites[3]);
			// Every global type is set away from its default, including a link to the ship.
			var g = FsmVariables.GlobalVariables;
			g.GetFsmFloat("g difficulty").Value = 1.5f; g.GetFsmInt("g sector").Value = 3; g.GetFsmBool("g autosave disabled").Value = true;
			g.GetFsmString("g captain").Value = "Dallas"; g.GetFsmVector2("g map offset").Value = new Vector2(1, -2);
			g.GetFsmVector3("g camera pos").Value = new Vector3(4, 5, -10); g.GetFsmColor("g ui color").Value = Color.cyan;
			g.GetFsmQuaternion("g camera rot").Value = Quaternion.Euler(0, 0, 30);
			g.GetFsmGameObject("g player ship").Value = s.gameObject;
			// Statics, time scale, log, mutex and unlocked picture, which the save is expected to
			// keep and Snapshot reads.
			TtyEffectControls.effectVisible = false; GotoMarkersControls.effectVisible = false; TimePanelControls.ControlsDisabled = true;
			Time.timeScale = 0.5f;
			StarmapLogPanelUI.AddLine(StarmapLogPanelUI.MsgType.Good, "Arrived at Sol");
			FsmMutexes.SetOwner("shop", "Main");
			var picture = new GameObject("Nebula", typeof(UnlockablePicture)).GetComponent<UnlockablePicture>();
			UnlockPicture.Unlock(picture);
			Host.Step();
			return root;
		}

		/// <summary>
		/// For each component type, the space-separated members compared across runs; dotted paths
		/// are followed by Get.
		/// </summary>
		static readonly Dictionary<Type, string> Saved = new Dictionary<Type, string> {
			{ typeof(Transform), "localPosition localRotation localScale gameObject.activeSelf" },
			{ typeof(Ship), "displayName Health MaxHealthAdd dodgePercentAdd lootCredits lootFuel lootOrganics lootExplosives" },
			{ typeof(ModuleData), "Health IsPackedForStoring turnedOn autoOn Selectable.enabled" },
			{ typeof(ContainerModule), "Fuel Organics Explosives Exotics Synthetics Metals" },
			{ typeof(Crewmember), "displayName description skillRepair skillOperate skillFightFire moveSpeed health maxHealth" },
			{ typeof(Fire), "fireMapPixels" },
			{ typeof(SpriteRenderer), "sprite color enabled" },
			{ typeof(CircleCollider2D), "radius" },
			{ typeof(Ownership), "owner" },
			{ typeof(PlayerData), "distanceTravelled battlesSurvived RepPoints Credits Fuel.Surplus" },
			{ typeof(WorldRules), "warpMap" },
		};

		static object Get(object o, string path) {
			// Each dotted segment is read as a field of any visibility, else as a property, so
			// "gameObject.activeSelf" goes from a Transform to its object's active flag.
			foreach (var m in path.Split('.')) {
				var f = o.GetType().GetField(m, All);
				o = f != null ? f.GetValue(o) : o.GetType().GetProperty(m, All).GetValue(o);
			}
			return o;
		}

		static string Show(object v) {
			if (v == null) return "null";
			var go = v as GameObject;
			// The cast to object skips Unity's == overload, so a destroyed object still comes here
			// and reads "destroyed". A live object reads as its path, so links match across runs
			// though the instances differ.
			if ((object)go != null) return go ? TransformUtil.GetPath(go.transform) : "destroyed";
			var o = v as UnityEngine.Object;
			if ((object)o != null) return o.name;
			var g = v as UndirectedGraph<GameObject, Edge<GameObject>>;
			// A graph reads as its edges, for example "[Game (auto)/Stars/Star(Clone) Sol-…]",
			// through the enumerable branch.
			if (g != null) return Show(g.Edges.Select(e => Show(e.Source) + "-" + Show(e.Target)));
			var e2 = v as IEnumerable;
			// Strings are excluded here, since a string is itself enumerable.
			if (e2 != null && !(v is string)) return "[" + string.Join(",", e2.Cast<object>().Select(Show)) + "]";
			return v.ToString();
		}

		// What the files save: the tree under the root, the values saved of the given kinds, and the machines.
		internal static List<string> Snapshot(GameObject root, Dictionary<Type, string> saved) {
			var lines = new List<string>();
			// Inactive children are included. Components are visited in hierarchy order, so a
			// reordered tree also breaks equality.
			foreach (var c in root.GetComponentsInChildren<Component>(true)) {
				string members, p = TransformUtil.GetPath(c.transform) + " " + c.GetType().Name + ":";
				var f = c as PlayMakerFSM;
				if (f != null)
					lines.Add(p + f.enabled + " " + f.ActiveStateName + " " + string.Join(" ", f.FsmVariables.GetAllNamedVariables().Select(v => v.Name + "=" + Show(v.RawValue))));
				else if (saved.TryGetValue(c.GetType(), out members))
					lines.Add(p + string.Join(" ", members.Split(' ').Select(m => m + "=" + Show(Get(c, m)))));
			}
			return lines;
		}

		// ... with the statics and the globals a game save keeps.
		static List<string> Snapshot(GameObject root) {
			var lines = Snapshot(root, Saved);
			// The log object is built inactive and given its Text before activation, and the line
			// it shows goes into the snapshot with the other statics.
			var log = new GameObject("Log");
			log.SetActive(false);
			var panel = log.AddComponent<StarmapLogPanelUI>();
			panel.text = log.AddComponent<Text>();
			log.SetActive(true);
			lines.Add(string.Join(" ", TtyEffectControls.effectVisible, GotoMarkersControls.effectVisible, TimePanelControls.ControlsDisabled, Time.timeScale,
				panel.text.text, Show(FsmMutexes._mutexes), UnlockPicture.IsUnlocked("Nebula")));
			UnityEngine.Object.DestroyImmediate(log);
			lines.AddRange(FsmVariables.GlobalVariables.GetAllNamedVariables().Select(v => v.Name + "=" + Show(v.RawValue)));
			return lines;
		}

		[Fact]
		public void SavedGameLoadsInANewRunWithTheSameObjectsValuesMachinesAndLinks() {
			Scene();
			var main = Main(false, new FsmGameObject("game"));
			var root = PlayNewGame();
			var saved = Snapshot(root);
			var played = root.GetComponentInChildren<PlayerData>().realTimePassed;
			// A stale file under the "game" key; after the save it must be gone.
			ES2.Save(1, "game/Old ship.txt?tag=health");
			main.SendEvent("save");
			// Returning to Play means both the globals and the root were saved.
			Assert.Equal("Play", main.ActiveStateName);
			Assert.False(ES2.Exists("game/Old ship.txt"));
			var files = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "game"), "*", SearchOption.AllDirectories);
			Assert.Contains(files, f => f.Contains("/Cargo hold(Clone)/Storage/Experimental antimatter "));
			// Each file name, up to its first dot, is at most 32 characters.
			Assert.All(files, f => Assert.True(Path.GetFileName(f).Split('.')[0].Length <= 32, f));

			// A new run with freshly built prefabs and the same save files.
			NewRun();
			Scene();
			main = Main(true, new FsmGameObject("game"));
			// Three frames for the Start state to create, load and link, and go to Play.
			Host.Step(3);
			Assert.Equal("Play", main.ActiveStateName);
			root = GameObject.FindGameObjectWithTag("Game root");
			var loaded = Snapshot(root);
			// Every line of the saved snapshot must match: the tree, the values, the machines, the
			// links, the statics and the globals.
			Assert.Equal(saved, loaded);
			Assert.Equal(played + 2 / 60.0, root.GetComponentInChildren<PlayerData>().realTimePassed, 0.001); // two frames played since the load
			// The loaded root keeps one ship, not the saved one plus the one Instantiate spawns.
			Assert.Equal(1, root.transform.Find("Ships").childCount);
		}

		[Fact]
		public void OutdatedChildrenAreSkippedWithAWarningAndChildrenNeedAFinder() {
			Scene();
			// A root made without the Main machine; two frames let the Ships group spawn its ship.
			var root = UnityEngine.Object.Instantiate(gameRoot);
			Host.Step(2);
			Spawn(star, root.transform.Find("Stars"), "Sol");
			Spawn(fleet, root.transform.Find("Fleets"));
			Assert.True(root.GetComponent<StarmapObjs>().Save("game"));
			// A second root, saved at once, has no children in its save yet.
			Assert.True(UnityEngine.Object.Instantiate(gameRoot).GetComponent<StarmapObjs>().Save("empty"));

			// The next version of the game: the root has no "Fleets" any more and the star prefab is gone.
			NewRun();
			Scene();
			// The loading run's root prefab lacks "Fleets", and the star prefab is dropped from
			// the pool.
			UnityEngine.Object.DestroyImmediate(gameRoot.transform.Find("Fleets").gameObject);
			finder.prefabPools[0].gameObjects = finder.prefabPools[0].gameObjects.Where(p => p != star).ToArray();
			var log = Logged(() => { Main(true, new FsmGameObject("game")); Host.Step(2); });
			Assert.Contains("key \"Fleets/Fleet(Clone)\", but root \"Game (auto)\" does not have parent path", log);
			Assert.Contains("key \"Stars/Star(Clone) Sol\" where prefab \"Star\" should be instantiated, but no such prefab", log);
			root = GameObject.FindGameObjectWithTag("Game root");
			// The saved star is skipped; the ship still loads, and the root's machine starts in
			// Idle.
			Assert.Equal(0, root.transform.Find("Stars").childCount);
			Assert.Equal(1, root.transform.Find("Ships").childCount);
			Assert.Equal("Idle", root.GetComponent<PlayMakerFSM>().ActiveStateName);

			// Without a finder: a save with children throws as written (CreateIfNeeded logs it and goes on), one without loads.
			var bare = UnityEngine.Object.Instantiate(gameRoot).GetComponent<StarmapObjs>();
			// Loading a save with children and no factory throws, with parameter "loadFactory".
			Assert.Equal("loadFactory", Assert.Throws<ArgumentNullException>(() => bare.Load("game", null)).ParamName);
			bare.Load("empty", null);
			NewRun();
			Scene();
			var game = new FsmGameObject("game");
			// Without a finder, the Main machine logs the load failure as non-fatal and still
			// stores the created root.
			log = Logged(() => { Main(true, game, false); Host.Step(2); });
			Assert.Contains("load failed, but treating it as non-fatal. System.ArgumentNullException", log);
			Assert.Equal("Game (auto)", game.Value.name);
		}

		static string SaveWith(GameObject go, string key) {
			// A Saver machine added to the object saves it under key and goes to Saved or Refused.
			var f = FsmBuilder.Add(go, "Saver").State("Save", new SaveGameObject { savegameKey = key, done = FsmEvent.GetFsmEvent("saved"), notSavable = FsmEvent.GetFsmEvent("not savable") })
				.State("Saved").State("Refused").Transition("Save", "saved", "Saved").Transition("Save", "not savable", "Refused");
			// One frame runs the save; the state it ends in is returned.
			Host.Step();
			return f.ActiveStateName;
		}

		[Fact]
		public void SaveIsRefusedForWhatCannotBeSavedAndAFailedGlobalLoadStillGoesOn() {
			Scene();
			var s = UnityEngine.Object.Instantiate(ship);
			Spawn(tank, s.transform.Find("Modules"));
			// An object with nothing savable is refused.
			Assert.Equal("Refused", SaveWith(new GameObject("Rock"), "rock"));
			// An empty key is refused even for a savable ship.
			Assert.Equal("Refused", SaveWith(s, ""));
			Assert.Equal("Saved", SaveWith(s, "ship"));
			// With its private isSaveable cleared, the ship is refused again.
			typeof(Ship).GetField("isSaveable", All).SetValue(s.GetComponent<Ship>(), false);
			// ship.txt is deleted first, so the check below shows that the refused save wrote no
			// new file.
			File.Delete(Path.Combine(Application.persistentDataPath, "ship.txt"));
			Assert.Equal("Refused", SaveWith(s, "ship"));
			Assert.False(ES2.Exists("ship.txt"));
			Assert.True(ES2.Exists("ship/Modules/Fuel tank(Clone).txt")); // the refused save keeps what the last one stored

			// Nothing in this test saved the globals, so the load fails, is logged as non-fatal,
			// and the machine still reaches Play.
			var load = FsmBuilder.Add(new GameObject("Game scene"), "Main")
				.State("Load", new SavegameActions { action = SavegameActions.Action.LoadAndLinkGlobalVars, done = FsmEvent.GetFsmEvent("done") })
				.State("Play").Transition("Load", "done", "Play");
			var log = Logged(() => Host.Step());
			Assert.Contains("SavegameAction LoadAndLinkGlobalVars failed, but treating it as non-fatal", log);
			Assert.Equal("Play", load.ActiveStateName);
		}
	}
}
