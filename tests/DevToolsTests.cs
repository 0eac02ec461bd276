// Job 23, developer tools and demos: the cheat keys, screenshots, the debug readouts, WASD driving and the distribution demos.
using System;
using System.IO;
using System.Linq;
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.Temp;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Owner = SOLRETOR.Ownership.Owner;

namespace SOLRETOR.Tests {
	/// <summary>
	/// Each test drives the developer scripts through Host input: keys held with SetKey, one-frame
	/// presses with Press, and frame steps with an explicit delta time where timing matters.
	/// </summary>
	public class DevToolsTests : GameTest {
		// The key goes down for a frame, then up: its release is seen in the second frame.
		static void Press(KeyCode key) {
			Host.SetKey(key, true);
			Host.Step();
			Host.SetKey(key, false);
			Host.Step();
		}

		static Ship NewShip(string name, Owner owner) {
			var ship = new GameObject(name) { tag = "IntViewShip" }.AddComponent<Ship>();
			ship.Ownership.SetOwner(owner);
			return ship;
		}

		static GameObject NewPoi(string name, float x, int visits) {
			var poi = new GameObject(name) { tag = "POI" };
			poi.transform.position = new Vector3(x, 0, 0);
			// The POI machine carries "player visit count", and the jump keys skip a POI whose
			// count is above 0, as the H press passing over Visited shows.
			FsmBuilder.Add(poi).State("Idle").Variable(new FsmInt("player visit count") { Value = visits });
			return poi;
		}

		[Fact]
		public void CheatKeyGivesResourcesAndSendsMachineEvent() {
			var ship = NewShip("Player", Owner.Me);
			ship.Health = 1;
			var pd = new GameObject("Player data") { tag = "PlayerData" }.AddComponent<PlayerData>();
			pd.Ownership.SetOwner(Owner.Me);
			new GameObject("Cheats").AddComponent<Cheatcodes>();
			var fsm = FsmBuilder.Add(new GameObject("Debug")).State("Wait", new DetectCheatKey { cheatKey = KeyCode.L, cheatEvent = FsmEvent.GetFsmEvent("cheat") })
				.State("Cheated").Transition("Wait", "cheat", "Cheated");

			// L alone is ignored: the cheat only fires while Backspace is held, which the next
			// press adds.
			Press(KeyCode.L);
			Assert.Equal(0, pd.Credits);
			Assert.Equal("Wait", fsm.ActiveStateName);

			Host.SetKey(KeyCode.Backspace, true);
			Press(KeyCode.L);
			// With Backspace held, one L press gives 100 credits, fuel and metals, brings the ship
			// from 1 to full health and lets DetectCheatKey send its event.
			Assert.Equal(100, pd.Credits);
			Assert.Equal(100, pd.Fuel.Total);
			Assert.Equal(100, pd.Metals.Total);
			Assert.Equal(ship.MaxHealth, ship.Health);
			Assert.Equal("Cheated", fsm.ActiveStateName);
		}

		[Fact]
		public void CheatKeysActOnMutexesFireJumpsEnemiesAndSaves() {
			// The 800 by 600 screen and the camera at z -10 let a mouse position map to a world
			// point for the fire keys.
			Host.SetScreen(800, 600);
			var cam = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			cam.transform.position = new Vector3(0, 0, -10);
			var me = NewShip("Player", Owner.Me);
			var enemy = NewShip("Enemy", Owner.Enemy);
			enemy.transform.position = new Vector3(50, 0, 0);
			var fire = me.gameObject.AddComponent<Fire>();
			fire.visualizer = new GameObject("flames").AddComponent<ParticleSystem>();
			fire.gridSize = 1; fire.gridWidth = 2; fire.gridHeight = 1; fire.spreadSpeed = 0;
			// Mask 1 is the Default layer, where the floor collider sits, and the Wall layer is
			// listed as not burning.
			fire.layersThatBurn = 1; fire.layersThatDontBurn = LayerMask.GetMask("Wall");
			// The 2 by 1 floor gives two burnable tiles, centred at x -0.5 and x 0.5.
			new GameObject("Floor").AddComponent<BoxCollider2D>().size = new Vector2(2, 1);
			var player = new GameObject("Starmap ship") { tag = "Player ship" };
			player.AddComponent<StarmapShip>();
			var visited = NewPoi("Visited", 1, 1);
			var planet = NewPoi("Planet", 3, 0);
			var shop = NewPoi("Shop", 5, 0);
			shop.AddComponent<SOLRETOR.Space.Shop>();
			var fleet = NewPoi("Fleet", -7, 1);
			fleet.AddComponent<Fleet>();
			new GameObject("Cheats").AddComponent<Cheatcodes>();
			FsmMutexes.SetOwner("shop", "Crew A");
			Host.Step();

			Host.SetKey(KeyCode.Backspace, true);
			// Backspace stays held for every later press in this test.
			Press(KeyCode.Home);
			Assert.Empty(FsmMutexes._mutexes);

			// G sets the tile under the mouse alight, E puts it out.
			Host.SetMousePosition(new Vector3(430, 300, 0));
			// Pixel (430, 300) is 30 pixels right of the centre of the 800 by 600 screen; the
			// checks place it over the tile at x 0.5, not the one at -0.5.
			Press(KeyCode.G);
			Assert.Equal(1, fire.GetIntensity(new Vector2(0.5f, 0)));
			Assert.Equal(0, fire.GetIntensity(new Vector2(-0.5f, 0)));
			Press(KeyCode.E);
			Assert.Equal(0, fire.GetIntensity(new Vector2(0.5f, 0)));

			// H, J and K jump to the closest unvisited POI, unvisited shop and fleet.
			Press(KeyCode.H);
			// From x 0, Visited at 1 is skipped and Planet at 3 is the closest; Shop at 5 is then
			// the unvisited shop, and Fleet at -7 is reached although visited once.
			Assert.Equal(planet.transform.position, player.transform.position);
			Press(KeyCode.J);
			Assert.Equal(shop.transform.position, player.transform.position);
			Press(KeyCode.K);
			Assert.Equal(fleet.transform.position, player.transform.position);

			// O kills the enemy ships only.
			Press(KeyCode.O);
			Assert.True(enemy.Health <= 0);
			Assert.True(me.Health > 0);

			// Delete wipes settings and saves but keeps the player's id.
			PlayerPrefs.SetInt("music volume", 3);
			// The tag follows the '?', so Exists on the bare file name below checks that the whole
			// save file is gone.
			ES2.Save(5, "game.txt?tag=credits");
			// The profile id is read before the wipe and must load back unchanged after it.
			var uid = PlayerProfile.UID;
			Press(KeyCode.Delete);
			Assert.False(PlayerPrefs.HasKey("music volume"));
			Assert.False(ES2.Exists("game.txt"));
			Assert.Equal(uid, ES2.Load<string>("profile.txt?tag=uid"));
		}

		[Fact]
		public void DebugReadoutsAndKeysShowAndChangeWhatTheySay() {
			// ShowFramerate: frames per second of unscaled time, also while paused.
			var fps = new GameObject("FPS").AddComponent<Text>();
			fps.gameObject.AddComponent<ShowFramerate>().text = fps;
			Time.timeScale = 0;
			// One frame of 0.02 s gives 1 / 0.02 = 50.
			Host.Step(1, 0.02f);
			Assert.Equal("50", fps.text);
			Time.timeScale = 1;

			// MutexUnlocker lists the locks.
			var locks = new GameObject("Locks").AddComponent<Text>();
			locks.gameObject.AddComponent<MutexUnlocker>().text = locks;
			FsmMutexes.SetOwner("shop", "Crew A");
			Host.Step();
			Assert.Equal("Locks (1)\nshop: Crew A\n", locks.text);

			// SendRandomEventOverride: Backspace+PageUp turns the override on and steps it, PageDown below 0 turns it off.
			var label = new GameObject("Override").AddComponent<Text>();
			new GameObject("Override control").AddComponent<SendRandomEventOverride>().debugText = label;
			Host.Step();
			Assert.False(label.gameObject.activeSelf);
			Host.SetKey(KeyCode.Backspace, true);
			// After two PageUp presses the stored value is 1 while the label reads 2, one more
			// than the value.
			Press(KeyCode.PageUp);
			Press(KeyCode.PageUp);
			Assert.True(SendRandomEventOverride.useOverride);
			Assert.Equal(1, SendRandomEventOverride.overrideValue);
			Assert.True(label.gameObject.activeSelf);
			Assert.Equal("SendRandomEvent override 2", label.text);
			// Three PageDown presses from 1 end at -1, not -2, with the override off and the label
			// hidden.
			Press(KeyCode.PageDown);
			Press(KeyCode.PageDown);
			Press(KeyCode.PageDown);
			Assert.Equal(-1, SendRandomEventOverride.overrideValue);
			Assert.False(SendRandomEventOverride.useOverride);
			Assert.False(label.gameObject.activeSelf);
			Host.SetKey(KeyCode.Backspace, false);

			// IntViewTest: D takes one health from every module, R toggles reactors between full and one less, C spawns a ship.
			var ship = NewShip("Ship", Owner.Me);
			ModuleData reactor = null, engine = null;
			foreach (var n in new[] { "Reactor", "Engine" }) {
				var go = new GameObject(n) { tag = "Module" };
				FsmBuilder.Add(go, "Module");
				var m = go.AddComponent<ModuleData>();
				m.transform.SetParent(ship.transform);
				// Both modules start at a full 10 HP, so D's single point of damage shows as 9.
				m.maxHealth = m.health = 10;
				if (n == "Reactor") reactor = m; else engine = m;
			}
			var prefab = NewShip("Ship prefab", Owner.Enemy);
			Host.MakeAsset(prefab.gameObject);
			new GameObject("Test").AddComponent<IntViewTest>().shipPrefab = prefab;
			Press(KeyCode.D);
			Assert.Equal(9, reactor.Health);
			Assert.Equal(9, engine.Health);
			// R fills a reactor at 9 back to 10, and a second press drops it to 9 again; the
			// engine stays at 9 through both.
			Press(KeyCode.R);
			Assert.Equal(10, reactor.Health);
			Press(KeyCode.R);
			Assert.Equal(9, reactor.Health);
			Assert.Equal(9, engine.Health);
			Press(KeyCode.C);
			// The clone takes the prefab's name plus "(Clone)" and its IntViewShip tag, so exactly
			// one such object shows that C spawned one ship.
			Assert.Single(GameObject.FindGameObjectsWithTag("IntViewShip").Where(g => g.name == "Ship prefab(Clone)"));
		}

		[Fact]
		public void ScreenshotKeyNumbersFilesInPicturesFolder() {
			var pictures = Path.Combine(Host.PersistentDataPath, "Pictures");
			var was = Environment.GetEnvironmentVariable("XDG_PICTURES_DIR");
			// Shots are expected under Pictures/Game inside the test's data path; the finally
			// block restores the variable's earlier value.
			Environment.SetEnvironmentVariable("XDG_PICTURES_DIR", pictures);
			try {
				var maker = new GameObject("Screenshots").AddComponent<ScreenshotMaker>();
				maker.directory = "Game";
				maker.fileName = "shot";
				maker.autoNumber = true;
				// With auto numbering the first file has no number and the next two get 1 and 2.
				Press(KeyCode.SysReq);
				Press(KeyCode.SysReq);
				Press(KeyCode.SysReq);
				Assert.Equal(new[] { "shot.png", "shot1.png", "shot2.png" }, Directory.GetFiles(Path.Combine(pictures, "Game")).Select(Path.GetFileName).OrderBy(f => f));
			} finally { Environment.SetEnvironmentVariable("XDG_PICTURES_DIR", was); }
		}

		[Fact]
		public void WasdDrivesAlongLocalUpAndTurns() {
			var go = new GameObject("Ship");
			FsmBuilder.Add(go).State("Drive", new WASDMovement { moveSpeed = 2, rotateSpeed = 90 });
			Host.Step();
			Host.SetKey(KeyCode.W, true);
			// 30 frames of 0.02 s at speed 2 move the object 1.2 units along local up, which is
			// still world +y.
			Host.Step(30, 0.02f);
			Host.SetKey(KeyCode.W, false);
			Assert.Equal(1.2f, go.transform.position.y, 3);
			Host.SetKey(KeyCode.A, true);
			// 50 frames of 0.02 s at 90 degrees a second turn it 90 degrees, so local up now
			// points along -x.
			Host.Step(50, 0.02f);
			Host.SetKey(KeyCode.A, false);
			Assert.Equal(90, go.transform.eulerAngles.z, 2);
			Host.SetKey(KeyCode.S, true);
			Host.Step(25, 0.02f);
			// S backs along local down, which after the turn is +x: 25 frames of 0.02 s at speed 2
			// give x = 1.
			Assert.Equal(1, go.transform.position.x, 3);
			Host.SetKey(KeyCode.S, false);
			Host.SetKey(KeyCode.D, true);
			Host.Step(25, 0.02f);
			// D turns the other way: 0.5 s at 90 degrees a second takes the angle from 90 back to
			// 45.
			Assert.Equal(45, go.transform.eulerAngles.z, 2);
		}

		[Fact]
		public void DistributionDemoChartsSamplesAndRebuildsWhileUpdating() {
			UnityEngine.Random.InitState(3);
			DistributionTestScript d = new GameObject("Demo").AddComponent<LinearTestScript>();
			Host.Step();
			var graph = d.transform.GetChild(0);
			Assert.Equal("Graph", graph.name);
			// Seed 3 fixes the samples, and the graph has 51 bars.
			Assert.Equal(51, graph.childCount);
			var heights = Enumerable.Range(0, graph.childCount).Select(i => graph.GetChild(i).localScale.y).ToArray();
			Assert.All(heights, h => Assert.True(h >= 1));
			// Every bar is at least 1 high; after taking away 1 for each of the 51 bars, the rest
			// of the heights must total between 900 and 1000.
			Assert.InRange(heights.Sum() - 51, 900, 1000);
			d.update = true;
			Host.Step();
			// Setting update rebuilds the chart: the old Graph is destroyed and a single new child
			// takes its place.
			Assert.True(graph == null);
			Assert.Equal(1, d.transform.childCount);
		}

		[Fact]
		public void MonsterReportsToSpawnerAndDiesAfterItsTime() {
			var spawner = new GameObject("Spawner").AddComponent<MonsterSpawner>();
			spawner.monsterCount = 2;
			var monster = new GameObject("Monster").AddComponent<Monster>();
			monster.SecondsToLive = 0.95f;
			// With 0.95 s to live, 9 steps of 0.1 s (0.9 s) leave the monster alive, and 2 more
			// steps pass its limit.
			Host.Step(9, 0.1f);
			Assert.True(monster != null);
			Host.Step(2, 0.1f);
			Assert.True(monster == null);
			// Its death lowers the spawner's count from 2 to 1.
			Assert.Equal(1, spawner.monsterCount);

			// ProbabilityDistributionTests logs one sample a frame.
			new GameObject("Samples").AddComponent<ProbabilityDistributionTests>().probabilityDistribution = new ProbabilityDistribution { minValue = 2, maxValue = 2 };
			Assert.Equal(new[] { "2", "2", "2" }, Logged(() => Host.Step(3)).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()));
		}
	}
}
