// Job 10, crew moving and fighting: walking to a spot, picking and hitting the nearest enemy, line of sight, blocked doors, fires.
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using StandIns;
using UnityEngine;
using Xunit;
using Owner = SOLRETOR.Ownership.Owner;

namespace SOLRETOR.Tests {
	/// <summary>
	/// Each test builds its scene from the static helpers below, advances it with Host.Step at 60
	/// frames a second, and reads results from component fields and the active state name of a
	/// machine.
	/// </summary>
	public class CrewMoveAndFightTests : GameTest {
		// The walkable map: a 20 x 20 area round the origin.
		static PolyNav2D Map() {
			// The box collider gives the PolyNav2D map a 20 by 20 outline centred on the origin,
			// ten units to each side, so the move test's goal at (50, 0) lies well outside it.
			var go = new GameObject("Map");
			go.AddComponent<BoxCollider2D>().size = new Vector2(20, 20);
			return go.AddComponent<PolyNav2D>();
		}

		// A crewmember as its prefab is: owner, a body collider on the "Crew" layer, a nav agent.
		static Crewmember Crew(Owner owner, Vector2 p) {
			// The tag and the Crew layer are set in the initializer, before any component is
			// added; the door-blocked check below masks on this same layer.
			var go = new GameObject("Crew " + owner) { tag = "Crewmember", layer = LayerMask.NameToLayer("Crew") };
			go.transform.position = p;
			go.AddComponent<Ownership>().SetOwner(owner);
			// The 0.3 radius matters in the doorway check: a crew centred at y 10.6 reaches down
			// to 10.3, inside the 0.5 radius around the doorway at y 10.
			go.AddComponent<CircleCollider2D>().radius = 0.3f;
			go.AddComponent<PolyNavAgent>();
			return go.AddComponent<Crewmember>();
		}

		static ModuleData Module(Owner owner, Vector2 p) {
			var go = new GameObject("Module " + owner) { tag = "Module", layer = LayerMask.NameToLayer("Module") };
			go.transform.position = p;
			go.AddComponent<PlayMakerFSM>();
			go.AddComponent<Ownership>().SetOwner(owner);
			// The default-size box collider on the Module layer is what stands between the two
			// crew in the line-of-sight test.
			go.AddComponent<BoxCollider2D>();
			var m = go.AddComponent<ModuleData>();
			// Both spot arrays share one empty array, so the module offers no operator or repair
			// spots.
			m.operatorSpots = m.repairSpots = new CrewAssignmentSpot[0];
			return m;
		}

		static Door Door(Owner owner, Vector2 p, int health) {
			var go = new GameObject("Door") { tag = "Door" };
			go.transform.position = p;
			var d = go.AddComponent<Door>();
			d.Ownership.SetOwner(owner);
			d.notBrokenGroup = new GameObject("intact");
			d.brokenGroup = new GameObject("broken");
			d.brokenGroup.SetActive(false);
			// Health is set after the groups exist; the target test passes 0 for a door that must
			// never be chosen and 3 for one that may be.
			d.Health = health;
			return d;
		}

		// The crew's beam prefab: no line renderers drawn, a hit effect child.
		static GameObject BeamPrefab() {
			var go = new GameObject("Crew beam");
			var b = go.AddComponent<Beam>();
			b.lineRenderers = new LineRenderer[0];
			b.hitEffect = new GameObject("hit effect");
			b.hitEffect.transform.SetParent(go.transform, false);
			Host.MakeAsset(go);
			return go;
		}

		// A machine on go whose start state runs the action; each event leads to a state of its name.
		static PlayMakerFSM Run(GameObject go, FsmStateAction action, params string[] events) {
			var f = FsmBuilder.Add(go, "Test").State("Run", action);
			// Transition("Run", e, e) leads from Run on event e to the state named e, so after the
			// step ActiveStateName names whichever event the action sent, or stays "Run" if it
			// sent none.
			foreach (var e in events) f.State(e).Transition("Run", e, e);
			// Only this single step runs before callers check the state, so they assert on what
			// the action sent in its first frame.
			Host.Step();
			return f;
		}

		static GameObject Holder() { return new GameObject("Machine"); }
		/// <summary>
		/// Naming the object explicitly lets an action on a separate Holder machine act on that
		/// crew or object rather than on the machine's own game object.
		/// </summary>
		static FsmOwnerDefault Of(GameObject go) { return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = go }; }

		[Fact]
		public void CrewWalkToTheSpotThenHitTheNearestEnemy() {
			Map();
			var me = Crew(Owner.Me, Vector2.zero);
			// Once me stands at (5, 0) the friend is nearest, 0.5 away against 2 for near and
			// about 4.12 for far, so picking near shows that only enemies count.
			var friend = Crew(Owner.Me, new Vector2(5.5f, 0));
			var near = Crew(Owner.Enemy, new Vector2(7, 0));
			var far = Crew(Owner.Enemy, new Vector2(9, 1));
			var target = new FsmGameObject("target GO");
			// The machine cycles Move, Choose, Attack and back to Choose after each beam or a lost
			// target; target is added as a machine variable so the value Choose stores is the one
			// Attack reads.
			var fsm = FsmBuilder.Add(me.gameObject, "Crew")
				.State("Move", new CrewMoveToPosition { targetPosition = new Vector2(5, 0), reachEvent = Ev("reached") })
				.State("Choose", new CrewChooseAttackTarget { storeTarget = target, found = Ev("found") })
				.State("Attack", new CrewAttacks { target = target, beamPrefab = BeamPrefab(), beamDone = Ev("beam done"), targetLost = Ev("lost") })
				.Transition("Move", "reached", "Choose").Transition("Choose", "found", "Attack")
				.Transition("Attack", "beam done", "Choose").Transition("Attack", "lost", "Choose")
				.Variable(target);

			Host.Step(60 * 5); // walks at its move speed, 1 a second
			Assert.InRange(Vector2.Distance(me.transform.position, new Vector2(5, 0)), 0f, 0.01f); // arrived
			Assert.Equal("Attack", fsm.ActiveStateName);
			Assert.Equal(near.gameObject, target.Value);
			Host.Step(60 * 2 + 2); // the beam hits as it ends, after 2 s
			// One beam hit takes near from 10 to 9; neither far nor the friend is touched.
			Assert.Equal(9, near.health);
			Assert.Equal(10, far.health);
			Assert.Equal(10, friend.health);
		}

		[Fact]
		public void MoveEndsInItsEventsAndStopsWhenTheStateIsLeft() {
			Map();
			// (50, 0) is off the map, so the move sends invalidEvent in its first frame instead of
			// walking.
			Assert.Equal("invalid", Run(Crew(Owner.Me, Vector2.zero).gameObject,
				new CrewMoveToPosition { targetPosition = new Vector2(50, 0), reachEvent = Ev("reached"), invalidEvent = Ev("invalid") }, "reached", "invalid").ActiveStateName);
			// A goal only 0.005 away counts as already reached in the first frame.
			Assert.Equal("reached", Run(Crew(Owner.Me, new Vector2(1, 1)).gameObject,
				new CrewMoveToPosition { targetPosition = new Vector2(1, 1.005f), reachEvent = Ev("reached"), invalidEvent = Ev("invalid") }, "reached", "invalid").ActiveStateName);

			var walker = Crew(Owner.Me, Vector2.zero);
			// The global transition lets "cmd stop" leave Run while the walk is still under way.
			var fsm = Run(walker.gameObject, new CrewMoveToPosition { targetPosition = new Vector2(8, 0), reachEvent = Ev("reached"), invalidEvent = Ev("invalid") }, "reached", "invalid")
				.State("Stopped").GlobalTransition("cmd stop", "Stopped");
			// 59 frames at one unit a second put the walker about one unit along, which the 0.9 to
			// 1.1 range below checks.
			Host.Step(59);
			fsm.SendEvent("cmd stop"); // a new command while walking: the agent is stopped as the state is left
			Vector3 at = walker.transform.position;
			// A further second of steps leaves the position unchanged, which shows the agent
			// itself stopped and not only the machine.
			Host.Step(60);
			Assert.Equal("Stopped", fsm.ActiveStateName);
			Assert.Equal(at, walker.transform.position);
			Assert.InRange(at.x, 0.9f, 1.1f);
		}

		[Fact]
		public void AvoidingCongestionTakesTheNextFreeGridCell() {
			Map();
			var a = Crew(Owner.Me, new Vector2(0, 2));
			var b = Crew(Owner.Me, new Vector2(0, -2));
			// Both crew aim at (5, 0) with a 3 by 3 grid of 1-unit cells; the first keeps the
			// goal, and the second, finding it taken within the 0.5 radius, is expected at (4, 0),
			// one cell along.
			foreach (var c in new[] { a, b })
				FsmBuilder.Add(c.gameObject, "Crew").State("Move", new CrewMoveToPosition { targetPosition = new Vector2(5, 0), avoidCongestion = true,
					avoidanceRadius = 0.5f, formation = CrewMoveToPosition.Formation.Grid, gridWidth = 3, gridHeight = 3, gridCellSize = 1 });
			Host.Step();
			Assert.Equal(new Vector2(5, 0), a.NavAgent.primeGoal);
			Assert.Equal(new Vector2(4, 0), b.NavAgent.primeGoal);
		}

		[Fact]
		public void NavObstaclesAreSwitchedUnderTheirRoot() {
			var room = new GameObject("Room");
			var tiles = new[] { new GameObject("tile"), new GameObject("stored tile") };
			foreach (var t in tiles) {
				t.transform.SetParent(room.transform, false);
				t.AddComponent<PolyNavObstacle>();
			}
			// The stored tile is inactive and the checks include inactive children, so the action
			// must switch obstacles on inactive objects too.
			tiles[1].SetActive(false);

			Run(Holder(), new ActivateNavObstacles { rootNode = Of(room), activate = false });
			Assert.All(room.GetComponentsInChildren<PolyNavObstacle>(true), o => Assert.False(o.enabled));
			Run(Holder(), new ActivateNavObstacles { rootNode = Of(room), activate = true });
			Assert.All(room.GetComponentsInChildren<PolyNavObstacle>(true), o => Assert.True(o.enabled));
		}

		[Fact]
		public void AttackTargetIsTheNearestEnemyCrewElseModuleElseNone() {
			var me = Crew(Owner.Me, Vector2.zero);
			Crew(Owner.Enemy, new Vector2(50, 0)); // out of detection range
			// My own module at one unit is nearer than any enemy and must be skipped.
			Module(Owner.Me, new Vector2(1, 0));
			Module(Owner.Enemy, new Vector2(10, 0));
			var nearModule = Module(Owner.Enemy, new Vector2(0, 6));
			// This broken door at two units is nearer than any enemy target.
			Door(Owner.Enemy, new Vector2(2, 0), health: 0);
			var door = Door(Owner.Enemy, new Vector2(0, -8), health: 3);
			var store = new FsmGameObject();

			// With the only enemy crew out of range, the nearest enemy module wins: (0, 6) at 6
			// units beats (10, 0) at 10.
			Assert.Equal("found", Run(Holder(), new CrewChooseAttackTarget { gameObject = Of(me.gameObject), storeTarget = store, found = Ev("found"), notFound = Ev("none") }, "found", "none").ActiveStateName);
			Assert.Equal(nearModule.gameObject, store.Value);
			// chooseDoorLikelyness 1 makes the chooser take a door, and of the two doors only the
			// one at health 3 may be picked.
			Run(Holder(), new CrewChooseAttackTarget { gameObject = Of(me.gameObject), chooseDoorLikelyness = 1, storeTarget = store, found = Ev("found") }, "found");
			Assert.Equal(door.gameObject, store.Value); // intact doors only
			// With a range of 2 every enemy module and the intact door are too far, and the door
			// at exactly 2 units is broken, so nothing is found.
			Assert.Equal("none", Run(Holder(), new CrewChooseAttackTarget { gameObject = Of(me.gameObject), detectionRange = 2, storeTarget = store, found = Ev("found"), notFound = Ev("none") }, "found", "none").ActiveStateName);
		}

		[Fact]
		public void AttackEndsWhenItsTargetIsGone() {
			var me = Crew(Owner.Me, Vector2.zero);
			// The enemy lies straight above at (0, 3), so facing it means a z rotation of 90
			// degrees.
			var enemy = Crew(Owner.Enemy, new Vector2(0, 3));
			var fsm = Run(me.gameObject, new CrewAttacks { target = enemy.gameObject, beamPrefab = BeamPrefab(), targetLost = Ev("lost"), beamDone = Ev("done") }, "lost", "done");
			Assert.Equal(90f, me.transform.eulerAngles.z, 1); // turned to face its target
			Object.Destroy(enemy.gameObject);
			// Object.Destroy takes effect at the end of the frame, so two steps are needed before
			// the action can see its target gone and send targetLost.
			Host.Step(2);
			Assert.Equal("lost", fsm.ActiveStateName);
		}

		[Fact]
		public void LineOfSightAndBlockedDoorsSendTheirEvents() {
			var me = Crew(Owner.Me, Vector2.zero);
			var enemy = Crew(Owner.Enemy, new Vector2(5, 0));
			var los = new FsmBool();
			var check = new CrewCheckLOS { target = enemy.gameObject, storeLOS = los, hasLOS = Ev("seen"), noLOS = Ev("hidden") };
			Assert.Equal("seen", Run(me.gameObject, check, "seen", "hidden").ActiveStateName);
			Assert.True(los.Value);
			// An enemy module at (2.5, 0) sits halfway between the two crew, so a second check on
			// the same pair reports no line of sight.
			Module(Owner.Enemy, new Vector2(2.5f, 0));
			Assert.Equal("hidden", Run(Holder(), new CrewCheckLOS { gameObject = Of(me.gameObject), target = enemy.gameObject, hasLOS = Ev("seen"), noLOS = Ev("hidden") }, "seen", "hidden").ActiveStateName);

			var doorway = new GameObject("Doorway");
			doorway.transform.position = new Vector3(0, 10, 0);
			var blocked = new FsmBool();
			// Each call builds a fresh action, all writing the same blocked variable and masking
			// only the Crew layer.
			DoorBlockedCheck Check() {
				return new DoorBlockedCheck { doorLocation = Of(doorway), doorApproxRadius = 0.5f, blockingLayerMask = new FsmInt[] { LayerMask.NameToLayer("Crew") },
					storeBlocked = blocked, blockedEvent = Ev("blocked"), notBlockedEvent = Ev("clear") };
			}
			// Nothing on the Crew layer is near (0, 10) yet.
			Assert.Equal("clear", Run(Holder(), Check(), "blocked", "clear").ActiveStateName);
			Assert.False(blocked.Value);
			Crew(Owner.Enemy, new Vector2(0, 10.6f)); // its body reaches into the doorway
			Assert.Equal("blocked", Run(Holder(), Check(), "blocked", "clear").ActiveStateName);
			Assert.True(blocked.Value);
		}

		[Fact]
		public void TheClosestBurningTileWithinFeelRangeIsFound() {
			var floor = LayerMask.NameToLayer("Floor");
			var ship = new GameObject("Ship") { tag = "IntViewShip" };
			var fire = ship.AddComponent<Fire>();
			fire.visualizer = new GameObject("flames").AddComponent<ParticleSystem>();
			// A 10 by 10 grid of 1-unit tiles with spreadSpeed 0, so only the tiles set alight
			// burn and the nearest fire cannot change between checks.
			fire.gridSize = 1; fire.gridWidth = fire.gridHeight = 10;
			fire.spreadSpeed = 0;
			fire.layersThatBurn = 1 << floor;
			var deck = new GameObject("Deck") { layer = floor };
			deck.AddComponent<BoxCollider2D>().size = new Vector2(10, 10);
			var me = Crew(Owner.Me, new Vector2(0.5f, 0.5f));
			Host.Step();
			// From me at (0.5, 0.5), the fire at (1.5, 0.5) is 1 away and the one at (-2.5, 0.5)
			// is 3 away, so the first is expected.
			Assert.True(fire.SetFireAt(new Vector2(-2.5f, 0.5f)));
			Assert.True(fire.SetFireAt(new Vector2(1.5f, 0.5f)));

			var pos = new FsmVector3();
			Assert.Equal("found", Run(me.gameObject, new FindClosestFire { storeFirePos = pos, found = Ev("found"), notFound = Ev("none") }, "found", "none").ActiveStateName);
			Assert.Equal(new Vector3(1.5f, 0.5f, 0), pos.Value);
			// A feelRange of 0 finds nothing even though two tiles burn.
			Assert.Equal("none", Run(Holder(), new FindClosestFire { gameObject = Of(me.gameObject), feelRange = 0, found = Ev("found"), notFound = Ev("none") }, "found", "none").ActiveStateName);
			// With no fire anywhere, notFound still goes out.
			Object.Destroy(fire);
			// The step lets the destroyed Fire component actually go before the last check.
			Host.Step();
			Assert.Equal("none", Run(Holder(), new FindClosestFire { gameObject = Of(me.gameObject), found = Ev("found"), notFound = Ev("none") }, "found", "none").ActiveStateName);
		}

		[Fact]
		public void AttackableOperatableAndRepairableAnswerYesToATargetAndNoTargetToNone() {
			var t = new GameObject("target");
			// All three actions share these events and the same expectations: any target object
			// answers yes and a missing target answers no target.
			string[] events = { "no target", "yes" };
			Assert.Equal("yes", Run(Holder(), new IsAttackable { target = t, noTargetEvent = Ev("no target"), yesEvent = Ev("yes") }, events).ActiveStateName);
			Assert.Equal("yes", Run(Holder(), new IsOperatable { target = t, noTargetEvent = Ev("no target"), yesEvent = Ev("yes") }, events).ActiveStateName);
			Assert.Equal("yes", Run(Holder(), new IsRepairable { target = t, noTargetEvent = Ev("no target"), yesEvent = Ev("yes") }, events).ActiveStateName);
			Assert.Equal("no target", Run(Holder(), new IsAttackable { noTargetEvent = Ev("no target"), yesEvent = Ev("yes") }, events).ActiveStateName);
			Assert.Equal("no target", Run(Holder(), new IsOperatable { noTargetEvent = Ev("no target"), yesEvent = Ev("yes") }, events).ActiveStateName);
			Assert.Equal("no target", Run(Holder(), new IsRepairable { noTargetEvent = Ev("no target"), yesEvent = Ev("yes") }, events).ActiveStateName);
		}
	}
}
