// Job 12, fire: a ship's fire grid over its floor, lit by a critical hit, burning crew, doors and modules, put out.
using System.Linq;
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using StandIns;
using UnityEngine;
using Xunit;
using static SOLRETOR.Tests.BattleTests;
using Owner = SOLRETOR.Ownership.Owner;

namespace SOLRETOR.Tests {
	/// <summary>
	/// Each test builds its ship with NewFireShip and advances frames with Host.Step, so spreading,
	/// burning and putting out happen only as frames pass.
	/// </summary>
	public class FireTests : GameTest {
		// A ship whose fire grid (width x 1 or 2 rows of 1-unit tiles, centred on it) lies over a floor on the Default layer.
		static Fire NewFireShip(int width, int height, float floorWidth, float floorCentreX) {
			var ship = NewShip("Player", Owner.Me, 0);
			var ps = new GameObject("fire particles").AddComponent<ParticleSystem>();
			ps.transform.SetParent(ship.transform, false);
			var fire = ship.gameObject.AddComponent<Fire>();
			fire.visualizer = ps;
			fire.gridSize = 1;
			fire.gridWidth = width;
			fire.gridHeight = height;
			// As a layer mask, 1 is bit 0, the Default layer the floor collider is on; colliders
			// on the Wall layer stop the fire.
			fire.layersThatBurn = 1;
			fire.layersThatDontBurn = LayerMask.GetMask("Wall");
			fire.damagePerSecond = 20;
			var floor = new GameObject("Floor").AddComponent<BoxCollider2D>();
			floor.transform.SetParent(ship.transform, false);
			// The floor spans floorCentreX plus or minus floorWidth/2; for example, width 3 at
			// -0.5 covers x -2 to 1, which takes in the tile centres -1.5, -0.5 and 0.5 but not
			// 1.5.
			floor.transform.localPosition = new Vector3(floorCentreX, 0, 0);
			floor.size = new Vector2(floorWidth, height);
			return fire;
		}

		static Door NewDoor(Ship ship, Vector2 pos, int health) {
			var go = new GameObject("door") { tag = "Door" };
			go.transform.SetParent(ship.transform, false);
			go.transform.localPosition = pos;
			go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
			var door = go.AddComponent<Door>();
			door.Ownership.SetOwner(Owner.Inherit);
			door.notBrokenGroup = new GameObject("closed");
			door.brokenGroup = new GameObject("broken");
			// The broken group starts hidden, so the later asserts that it is shown prove that the
			// door reacted.
			door.brokenGroup.SetActive(false);
			door.Health = health;
			// The door's machine switches between "Closed" and "Broken" on the "broken" and "not
			// broken" events; the tests read ActiveStateName to follow it.
			go.GetComponent<PlayMakerFSM>().State("Closed").State("Broken").Transition("Closed", "broken", "Broken").Transition("Broken", "not broken", "Closed");
			return door;
		}

		/// <summary>
		/// Counts the tiles whose intensity is above zero, row by row over the whole grid.
		/// </summary>
		static int Burning(Fire fire) {
			int n = 0;
			for (int x = 0; x < fire.gridWidth; x++)
				for (int y = 0; y < fire.gridHeight; y++)
					if (fire.GetIntensity(x, y) > 0) n++;
			return n;
		}

		[Fact]
		public void CritHitStartsFireThatSpreadsBurnsAndIsPutOut() {
			// A fixed seed makes every run of this test play out the same way.
			Random.InitState(5);
			var fire = NewFireShip(4, 2, 4, 0);
			fire.spreadSpeed = 2;
			var ship = fire.GetComponent<Ship>();
			var ext = ship.gameObject.AddComponent<AutoFireExtinguisher>();
			ext.extinguishSpeed = 5;
			var engine = NewModule(ship, ModuleData.Type.Engine, 1.5f, 0.5f);
			engine.gameObject.AddComponent<BoxCollider2D>();
			var crew = NewOperator(engine);
			crew.gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
			// In a 4 by 2 grid of 1-unit tiles, the centres are x -1.5 to 1.5 and y -0.5 and 0.5,
			// so the door at (0.5, 0.5) sits in the top row, third column.
			var door = NewDoor(ship, new Vector2(0.5f, 0.5f), 10);
			var onFire = FsmBuilder.Global(new FsmBool("ship on fire"));
			NewPlayerData(Owner.Me);
			// CheckShipOnFire runs every frame and writes into the global bool registered just
			// above; the test reads that global.
			FsmBuilder.Add(new GameObject("HUD")).State("Show", new CheckShipOnFire { owner = Owner.Me, storeOnFire = new FsmBool("ship on fire"), everyFrame = true });
			ship.gameObject.SetActive(true);
			// One step before any damage shows the flag starts false.
			Host.Step();
			Assert.False(onFire.Value);

			// A critical hit always sets the module's tile alight.
			ShootAtDamageDealer.DoDamageFromModule(null, engine.gameObject, DecidedResult.CritHitDoubleDamage, 1);
			// The tile is alight straight after the hit, before any frame; the HUD flag only
			// catches up on the next step.
			Assert.Equal(1, Burning(fire));
			Host.Step();
			Assert.True(onFire.Value);
			int most = 0, frames = 0;
			// The 3000-frame cap ends the loop even if the fire never dies out; most keeps the
			// largest burning count seen in any frame.
			for (; frames < 3000 && fire.IsOnFire(); frames++) {
				Host.Step();
				most = Mathf.Max(most, Burning(fire));
			}

			Assert.False(fire.IsOnFire());
			Host.Step();
			Assert.False(onFire.Value);
			// It reached most of the grid before the extinguisher found it; the crew died, the module burnt out, the door broke.
			Assert.True(most >= 6, "most tiles burning " + most);
			// A destroyed Unity object converts to false, so this checks that the crew member was
			// destroyed.
			Assert.False(crew);
			Assert.False(engine);
			Assert.Equal(0, door.Health);
			Assert.Equal("Broken", door.GetComponent<PlayMakerFSM>().ActiveStateName);
			Assert.True(door.brokenGroup.activeSelf);
			Assert.False(door.notBrokenGroup.activeSelf);
		}
		[Fact]
		public void FireSpreadsOnlyOverFloorNotThroughWallsAndDoorsBreakAndMend() {
			// Tiles at x -1.5, -0.5, 0.5, 1.5; floor under the first three, a wall between the second and third.
			var fire = NewFireShip(4, 1, 3, -0.5f);
			// A high spread speed over the 60 steps below gives the fire time to reach every tile
			// it can.
			fire.spreadSpeed = 60;
			var ship = fire.GetComponent<Ship>();
			// A 0.1-wide wall at x 0 sits on the edge between the tiles at -0.5 and 0.5.
			var wall = new GameObject("wall") { layer = LayerMask.NameToLayer("Wall") }.AddComponent<BoxCollider2D>();
			wall.transform.SetParent(ship.transform, false);
			wall.size = new Vector2(0.1f, 1);
			var fireproof = NewDoor(ship, new Vector2(-1.5f, 0), 10);
			fireproof.fireResistance = 1;
			var door = NewDoor(ship, new Vector2(-0.5f, 0), 1);
			ship.gameObject.SetActive(true);
			Host.Step();

			// The first call lights the tile; lighting it again returns false, and so does x 1.5,
			// which has no floor under it.
			Assert.True(fire.SetFireAt(new Vector2(-1.5f, 0)));
			Assert.False(fire.SetFireAt(new Vector2(-1.5f, 0)));
			Assert.False(fire.SetFireAt(new Vector2(1.5f, 0)));
			Host.Step(60);
			// Tile 2 has floor but is behind the wall; tile 3 has no floor.
			Assert.Equal(new[] { true, true, false, false }, Enumerable.Range(0, 4).Select(x => fire.GetIntensity(x, 0) > 0).ToArray());
			Assert.Equal(10, fireproof.Health);
			Assert.Equal(0, door.Health);
			Assert.Equal("Broken", door.GetComponent<PlayMakerFSM>().ActiveStateName);

			// Mended: the door closes again.
			fire.ExtinguishFireAtInstantly(new Vector2(-0.5f, 0));
			// Disabling the Fire component stops its per-frame updates while the door's health is
			// set back.
			fire.enabled = false;
			door.Health = 10;
			Host.Step();
			Assert.Equal("Closed", door.GetComponent<PlayMakerFSM>().ActiveStateName);
			Assert.False(door.brokenGroup.activeSelf);
			Assert.True(door.notBrokenGroup.activeSelf);
		}
		[Fact]
		public void SelfCombustibleModuleIgnitesOnlyWhileWorking() {
			var fire = NewFireShip(4, 1, 4, 0);
			// With zero spread, only the tile where the fire starts can burn.
			fire.spreadSpeed = 0;
			var ship = fire.GetComponent<Ship>();
			var reactor = NewModule(ship, ModuleData.Type.Reactor, 1.5f);
			reactor.health = 9;
			reactor.gameObject.AddComponent<SelfCombustible>().chance = 1000;
			ship.gameObject.SetActive(true);
			// At health 9, thirty frames pass with no fire even though the chance is huge; at 10
			// the reactor's tile at x 1.5 catches within thirty frames.
			Host.Step(30);
			Assert.False(fire.IsOnFire());

			reactor.health = 10;
			Host.Step(30);
			Assert.True(fire.GetIntensity(new Vector2(1.5f, 0)) > 0);
			Assert.Equal(1, Burning(fire));
		}
	}
}
