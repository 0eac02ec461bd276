// Job 6, star map travel and warp: a hand-made map of three stars (A-B, B-C linked), the player's ship, fuel and warp modules.
using System.Linq;
using HutongGames.PlayMaker;
using QuikGraph;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.Space;
using StandIns;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace SOLRETOR.Tests {
	/// <summary>
	/// Each test builds the map with Map, adds modules, and drives the travel actions and
	/// components with Host.Step, then checks the ship's position, fuel and UI.
	/// </summary>
	public class StarMapTravelTests : GameTest {
		const Ownership.Owner Me = Ownership.Owner.Me;
		/// <summary>
		/// Set by Map: a at the origin, b at (40, 0), c at (0, 40), the player's ship at a, and the
		/// rising-text spawn point.
		/// </summary>
		GameObject a, b, c, ship, rising;
		PlayerData pd;
		Text costTxt, warpTxt, whyTxt;
		Button button;

		static void Near(Vector3 expected, Vector3 actual) {
			// Compares positions within 1e-3 so float error from moves and scaling passes.
			Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", got " + actual);
		}

		static GameObject Go(string name, string tag, float x = 0, float y = 0) {
			var go = new GameObject(name) { tag = tag };
			go.transform.position = new Vector3(x, y, 0);
			return go;
		}

		// The scene's star map: stars with warp links, world rules, the player's data, a fuel tank and the ship at A.
		void Map(int fuel) {
			// A–B and A–C are both 40 apart, so only the links decide which target is reachable.
			a = Go("A", "Star"); b = Go("B", "Star", 40); c = Go("C", "Star", 0, 40);
			var planet = Go("Planet", "POI");
			// The planet sits 6 from B, at (46, 0), and gives B an orbit that arrival positions
			// must keep clear of.
			planet.transform.SetParent(b.transform, false);
			planet.transform.localPosition = new Vector3(6, 0, 0);
			var rules = Go("World rules", "World rules").AddComponent<WorldRules>();
			// Only A–B and B–C are linked; A and C are not.
			rules.warpMap = new UndirectedGraph<GameObject, Edge<GameObject>>();
			rules.warpMap.AddVerticesAndEdge(new Edge<GameObject>(a, b));
			rules.warpMap.AddVerticesAndEdge(new Edge<GameObject>(b, c));
			var p = Go("PlayerData", "PlayerData");
			p.AddComponent<Ownership>().SetOwner(Me);
			pd = p.AddComponent<PlayerData>();
			// The tank's fuel is the starting total that the tests read back through
			// pd.Fuel.Total.
			var tank = Module(ModuleData.Type.Container, "Tank").gameObject.AddComponent<ContainerModule>();
			tank.Fuel = fuel;
			tank.MaxFuel = 50;
			tank.gameObject.SetActive(true);
			// The spawn point is 2 above the ship, and the warp test expects it to move with the
			// ship.
			rising = Go("Rising text spawn", "Untagged", 0, 2);
			ship = Go("Starmap ship", "Player ship");
			// The ship is kept inactive while risingTextSpawnPos is set, so Awake on StarmapShip
			// runs only once the field is filled.
			ship.SetActive(false);
			ship.AddComponent<StarmapShip>().risingTextSpawnPos = rising;
			ship.SetActive(true);
		}

		// A module as its prefab holds it, left inactive so the caller can add its part before Awake.
		static ModuleData Module(ModuleData.Type type, string name, int health = 10) {
			var go = Go(name, "Module");
			// Unity runs Awake only when the object becomes active, so the caller can add and set
			// up its part first.
			go.SetActive(false);
			FsmBuilder.Add(go, "Module").Variable(new FsmFloat("ready points")).Variable(new FsmFloat("ready points per reload"));
			var m = go.AddComponent<ModuleData>();
			m.Ownership.SetOwner(Me);
			// With maxHealth 10, any lower health makes the module count as damaged in the tests
			// below.
			m.type = type; m.displayName = name; m.health = health; m.maxHealth = 10; m.readyPointsPerReload = 30;
			m.operatorSpots = m.repairSpots = new CrewAssignmentSpot[0];
			return m;
		}

		static ModuleData Warp(string name, int activationFuel, int health = 10) {
			var m = Module(ModuleData.Type.Warp, name, health);
			var w = m.gameObject.AddComponent<WarpModule>();
			w.activationFuel = activationFuel;
			// Each warp module used here has 10 meters per fuel unit.
			w.metersPerOneFuel = 10;
			m.gameObject.SetActive(true);
			return m;
		}

		static T Ui<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

		// The star map's travel panel and its machine: info each frame; the warp button runs aim, pay, jump.
		PlayMakerFSM Controls(GameObject target) {
			costTxt = Ui<Text>("Cost"); warpTxt = Ui<Text>("Warp"); whyTxt = Ui<Text>("Why"); button = Ui<Button>("Warp button");
			// Info shows the cost, the chosen module and any refusal reason, and stores the fuel
			// cost. The "warp" event runs Aim, then Pay, then Jump, and a "refused" event from Aim
			// or Pay ends in Refused.
			var fsm = FsmBuilder.Add(new GameObject("Starmap controls"), "Travel")
				.State("Info", new ShowSectorTravelInfo {
					owner = Me, sourceStar = new FsmGameObject("source"), targetStar = new FsmGameObject("target"),
					distAndCostText = costTxt, warpText = warpTxt, whyCantUseText = whyTxt, loadBarGroup = new GameObject("Load bar"),
					storeFuelCost = new FsmInt("fuel cost"), warpButton = button })
				.State("Aim", new GetWarpTargetPos {
					sourceStar = new FsmGameObject("source"), targetStar = new FsmGameObject("target"), minDistFromOrbit = 2,
					minDistFromStar = 5, storePos = new FsmVector3("arrival"), targetStarNotReachable = Ev("refused") })
				.State("Pay", new TakeResourcesToWarp {
					owner = Me, sourceStar = new FsmGameObject("source"), targetStar = new FsmGameObject("target"),
					success = Ev("paid"), noUsableWarpModule = Ev("refused") })
				.State("Jump", new SetPositionMultiple {
					gameObjects = new FsmArray { ElementType = VariableType.GameObject, Values = new object[] { ship } },
					vector = new FsmVector3("arrival") })
				.State("Refused")
				.Transition("Info", "warp", "Aim").Transition("Aim", "FINISHED", "Pay").Transition("Aim", "refused", "Refused")
				.Transition("Pay", "paid", "Jump").Transition("Pay", "refused", "Refused")
				.Variable(new FsmGameObject("source") { Value = a }).Variable(new FsmGameObject("target") { Value = target })
				.Variable(new FsmVector3("arrival")).Variable(new FsmInt("fuel cost"));
			// A click sends "warp", which changes state only while the machine is in Info.
			button.onClick.AddListener(() => fsm.SendEvent("warp"));
			return fsm;
		}

		/// <summary>
		/// Unity's Button ignores the click when it is not interactable, which the refusal test
		/// relies on.
		/// </summary>
		void Click() { button.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left }); }

		[Fact]
		public void WarpToLinkedStarTakesFuelFromCheapestReadyModuleAndMovesShip() {
			Map(20);
			// Health 9 makes this warp damaged; it is expected to be passed over although its
			// activation fuel is the lowest.
			Warp("Broken warp", 0, health: 9);
			var small = Warp("Small warp", 1);
			var big = Warp("Big warp", 3);
			Controls(b);
			Host.Step(2);
			// 20 fuel at 5 a jump leaves fuel for at most 4 jumps.
			Assert.Equal("Fuel cost: 5 (max 4 jumps remaining)", costTxt.text);
			Assert.Equal("Small warp", warpTxt.text);
			Assert.True(button.interactable);

			Click();
			Host.Step();
			// The arrival stops short of B by the planet's orbit 6 plus minDistFromOrbit 2, giving
			// 40 − 8 = 32.
			Near(new Vector3(32, 0, 0), ship.transform.position);
			Near(new Vector3(32, 2, 0), rising.transform.position);
			Assert.Equal(15, pd.Fuel.Total);
			// Only the warp used reloads to 30 ready points (readyPointsPerReload); the big one
			// stays at 0.
			Assert.Equal(30, small.ReadyPoints);
			Assert.Equal(0, big.ReadyPoints);
		}

		[Fact]
		public void ArrivalTooNearTheSourceIsMovedToTheTargetsFarSide() {
			Map(20);
			Warp("Small warp", 1);
			// B now sits 10 from A. The near-side arrival, 10 − 8 = 2, would be too close to A, so
			// the expected arrival is on the far side at 10 + 8 = 18.
			b.transform.position = new Vector3(10, 0, 0);
			Controls(b);
			Host.Step();
			Click();
			Near(new Vector3(18, 0, 0), ship.transform.position);
		}

		[Theory]
		[InlineData("unlinked", "not reachable")]
		[InlineData("no fuel", "")]
		[InlineData("jammed", "warp charging slowed by enemy")]
		[InlineData("no warp module", "no functional warp module")]
		public void RefusedWarpShowsWhyAndLeavesShipAndFuel(string why, string shown) {
			// 4 fuel is below the 5-fuel cost shown in the first test.
			int fuel = why == "no fuel" ? 4 : 20;
			Map(fuel);
			if (why != "no warp module") Warp("Small warp", 1);
			if (why == "jammed") {
				// A radius-10 collider on the jammer layer covers the ship at A.
				var jammer = new GameObject("Enemy jammer") { layer = LayerMask.NameToLayer("Starmap warp jammer") };
				jammer.AddComponent<CircleCollider2D>().radius = 10;
			}
			// "unlinked" aims at C, which has no edge to A.
			var fsm = Controls(why == "unlinked" ? c : b);
			Host.Step(2);
			Assert.Equal(shown, whyTxt.text);
			Assert.False(button.interactable);
			// The cost is shown in red when it cannot be paid.
			if (why == "no fuel") Assert.StartsWith("<color=red>Fuel cost: 5", costTxt.text);
			if (why == "no warp module") Assert.Equal(1000000000, fsm.FsmVariables.GetFsmInt("fuel cost").Value);

			// The button is not interactable, so the click leaves the machine in Info.
			Click();
			Assert.Equal("Info", fsm.ActiveStateName);
			// The warp states refuse by themselves too (the scene checks the fuel only through the button).
			if (why != "no fuel") {
				fsm.SendEvent("warp");
				Assert.Equal("Refused", fsm.ActiveStateName);
			}
			Near(Vector3.zero, ship.transform.position);
			// A refused warp must move nothing and spend no fuel.
			Assert.Equal(fuel, pd.Fuel.Total);
		}

		[Fact]
		public void GateWarpMovesShipToThePairedGatesArrivalsElseToTheDestination() {
			Map(20);
			// A gate 10 from A, whose destination is the arrivals point at (0, 52).
			var gate = Go("Warpgate 1", "POI", 10);
			var arrivals = Go("Arrivals", "Untagged", 0, 52);
			FsmBuilder.Add(gate, "Warpgate").Variable(new FsmGameObject("destination") { Value = arrivals });
			// The action's fixed destination, C, is used when the gate variable is null.
			var fsm = FsmBuilder.Add(new GameObject("Warp"), "Warp")
				.State("Idle").State("Gate", new WarpAction { playerShip = ship, sourceWarpGate = new FsmGameObject("gate"), destination = c })
				.Transition("Idle", "warp", "Gate").Transition("Gate", "FINISHED", "Idle")
				.Variable(new FsmGameObject("gate") { Value = gate });
			Host.Step();
			fsm.SendEvent("warp");
			Near(arrivals.transform.position, ship.transform.position);
			// After warping, the gate variable holds the arrivals object instead of the gate.
			Assert.Same(arrivals, fsm.FsmVariables.GetFsmGameObject("gate").Value);
			// Clearing the gate variable makes the next warp go to the destination C.
			fsm.FsmVariables.GetFsmGameObject("gate").Value = null;
			fsm.SendEvent("warp");
			Near(c.transform.position, ship.transform.position);
		}

		[Fact]
		public void TravellingBurnsOneFuelUnitEachMetersPerFuelUnit() {
			Map(20);
			var engine = Module(ModuleData.Type.Engine, "Engine");
			// The engine adds 10 meters per fuel unit.
			engine.metersPerFuelUnitAdd = 10;
			engine.gameObject.SetActive(true);
			ship.GetComponent<PlayMakerFSM>().State("Fly", new ConsumeFuel());
			// The first frame runs before any move.
			Host.Step();
			// Six moves of 4 cover 24 meters; at 10 meters a unit, 2 units burn, so 20 drops to
			// 18.
			for (int i = 0; i < 6; i++) {
				ship.transform.position += new Vector3(4, 0, 0);
				Host.Step();
			}
			Assert.Equal(18, pd.Fuel.Total);
			Assert.Equal(24f, pd.distanceTravelled, 3);
		}

		[Fact]
		public void FieldChangesRadarRangeAndFuelUse() {
			Map(20);
			var sensor = Module(ModuleData.Type.Other, "Sensor");
			// The sensor gives a radar range of 20 and 10 meters a fuel unit.
			sensor.starmapRadarRangeAdd = 20;
			sensor.metersPerFuelUnitAdd = 10;
			sensor.gameObject.SetActive(true);
			var radar = new GameObject("Radar");
			radar.transform.SetParent(ship.transform, false);
			radar.AddComponent<SpriteRenderer>().sharedMaterial = new Material(Shader.Find("Radar")) { mainTextureScale = new Vector2(0.5f, 0.5f) };
			var area = radar.AddComponent<CircleCollider2D>();
			ship.GetComponent<PlayMakerFSM>().State("Fly",
				new UpdateRadar { owner = Me, radar = radar.AddComponent<StarmapShipRadar>(), everyFrame = true }, new ConsumeFuel());
			Host.Step();
			Assert.Equal(20f, radar.transform.localScale.x, 3);
			// 3 meters is less than the 10 meters a unit lasts, so no fuel is burned yet.
			ship.transform.position = new Vector3(3, 0, 0);
			Host.Step();
			Assert.Equal(20, pd.Fuel.Total);

			// Green raises the radar range by half, blue halves the meters a fuel unit lasts.
			var tex = new Texture2D(4, 4);
			// Every pixel has green 0.75, blue 0.25 and alpha 0.
			tex.SetPixels(Enumerable.Repeat(new Color(0, 0.75f, 0.25f, 0), 16).ToArray());
			Go("Nebula", "Modifier field").AddComponent<SpriteRenderer>().sharedMaterial = new Material(Shader.Find("Field")) { mainTexture = tex };
			ship.transform.position = new Vector3(6, 0, 0);
			Host.Step();
			Assert.Equal(30f, radar.transform.localScale.x, 3);
			Assert.Equal(5f, pd.CurrentMetersPerFuelUnit, 3);
			// With 6 meters travelled in all and 5 meters a unit, one unit has burned.
			Assert.Equal(19, pd.Fuel.Total);

			// A broken sensor gives no range: the radar's area is switched off.
			sensor.health = 5;
			Host.Step();
			Assert.False(area.enabled);
			Assert.Equal(10f, radar.transform.localScale.x, 3);
		}

		[Fact]
		public void MouseSnapsToPoiWithinItsPixels() {
			// An orthographic size of 10 spans 20 units over 600 pixels, so one unit is 30 pixels
			// and the screen centre (400, 300) is world (0, 0).
			Host.SetScreen(800, 600);
			var cam = Go("Camera", "MainCamera");
			// The camera sits under the object tagged as the star map view camera, where the
			// SceneCamera.Starmap lookup is expected to find it.
			cam.transform.SetParent(Go("Starmap camera", "Starmap view camera").transform, false);
			cam.transform.position = new Vector3(0, 0, -10);
			cam.AddComponent<Camera>().orthographicSize = 10;
			var poi = Go("Planet", "POI", 5);
			var fsm = FsmBuilder.Add(new GameObject("Starmap input"), "Input")
				.State("Point", new GetMouseWorldPosition { cam = SceneCamera.Starmap, storeVector = new FsmVector3("mouse"),
					storeSnapToPOI = new FsmGameObject("over"), snapCircleRadiusPixels = 30, everyFrame = true })
				.Variable(new FsmVector3("mouse")).Variable(new FsmGameObject("over"));
			// 30 pixels a unit: 0.36 units (11 pixels) from the planet snaps to it, 3 units does not.
			Host.SetMousePosition(new Vector3(400 + 5.3f * 30, 300 + 0.2f * 30));
			Host.Step();
			Near(poi.transform.position, fsm.FsmVariables.GetFsmVector3("mouse").Value);
			Assert.Same(poi, fsm.FsmVariables.GetFsmGameObject("over").Value);
			// 8 units is 3 units (90 pixels) from the planet, outside the 30-pixel circle, so the
			// raw position is stored and no POI is.
			Host.SetMousePosition(new Vector3(400 + 8 * 30, 300));
			Host.Step();
			Near(new Vector3(8, 0, 0), fsm.FsmVariables.GetFsmVector3("mouse").Value);
			Assert.Null(fsm.FsmVariables.GetFsmGameObject("over").Value);
		}

		[Fact]
		public void MovingPoiHeadsForItsTargetAndStopsNearIt() {
			// The station is 3 above the trader, which moves at speed 2.
			var station = Go("Station", "POI", 0, 3);
			var trader = Go("Trader", "POI").AddComponent<MovingPOI>();
			trader.speed = 2;
			trader.nextTarget = station.transform;
			// switchTargetChance 0 keeps the station as the target; the trader slows within 1 of
			// it.
			FsmBuilder.Add(new GameObject("Starmap"), "POIs").State("Move", new PoiMover { switchTargetChance = 0, nearTargetSlowdownRadius = 1 });
			Host.Step(30);
			Near(new Vector3(0, 1, 0), trader.transform.position);
			// A z rotation of 90° faces +y, toward the station.
			Assert.Equal(90f, trader.transform.rotation.eulerAngles.z, 2);
			Host.Step(60);
			// The trader must stop just short of the station, between 2 and 2.04.
			Assert.InRange(trader.transform.position.y, 2f, 2.04f);
		}

		static LineRenderer Proto(string name) {
			// Prototypes stay inactive; the lines drawn are expected to be copies held in the
			// containers.
			var go = new GameObject(name);
			go.SetActive(false);
			return go.AddComponent<LineRenderer>();
		}

		static string Drawn(Transform container) {
			// Lists each drawn line's two endpoints in child order.
			return string.Join(" ", container.GetComponentsInChildren<LineRenderer>().Select(l => l.GetPosition(0) + "-" + l.GetPosition(1)));
		}

		static string Line(GameObject s, GameObject t) { return s.transform.position + "-" + t.transform.position; }

		[Fact]
		public void WarpLinesDrawTheNearestStarsLinksApartAndFollowTheShip() {
			Map(0);
			var go = new GameObject("Warp lines");
			// The object stays inactive until every reference is set, so the component wakes with
			// all of them filled.
			go.SetActive(false);
			var lines = go.AddComponent<SectorWarpLines>();
			lines.playerShip = ship.transform;
			lines.directConnProto = Proto("Direct line");
			lines.otherConnProto = Proto("Other line");
			lines.directConnContainer = new GameObject("Direct lines").transform;
			lines.otherConnContainer = new GameObject("Other lines").transform;
			go.SetActive(true);
			Host.Step();
			// With the ship at A, A's link to B is drawn in the direct container and B–C in the
			// other.
			Assert.Equal(Line(a, b), Drawn(lines.directConnContainer));
			Assert.Equal(Line(b, c), Drawn(lines.otherConnContainer));

			// With the ship at C, C's link to B becomes the direct line and A–B the other.
			ship.transform.position = c.transform.position;
			Host.Step();
			Assert.Equal(Line(b, c), Drawn(lines.directConnContainer));
			Assert.Equal(Line(a, b), Drawn(lines.otherConnContainer));
		}
	}
}
