// Job 8, power and resources: reactors power modules by priority; producers, consumers and leaks change the stores per second.
using System.Collections.Generic;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.UI;
using StandIns;
using UnityEngine;
using Xunit;
using Owner = SOLRETOR.Ownership.Owner;

namespace SOLRETOR.Tests {
	// A ship built as its prefab would be: owner's PlayerData, Ship with PowerDistributor, modules under it.
	public abstract class ShipRigTest : GameTest {
		/// <summary>
		/// MakeShip sets this to the owner's player data, whose stores the tests read.
		/// </summary>
		protected PlayerData player;
		protected Ship ship;

		/// <summary>
		/// The player data and the ship get the same owner. PowerDistributor sits on the ship, and
		/// Module parents every module under the ship unless told otherwise.
		/// </summary>
		protected Ship MakeShip(Owner owner = Owner.Me) {
			var pd = new GameObject("Player data") { tag = "PlayerData" };
			pd.AddComponent<Ownership>().SetOwner(owner);
			player = pd.AddComponent<PlayerData>();
			var go = new GameObject("Ship") { tag = "IntViewShip" };
			go.AddComponent<Ownership>().SetOwner(owner);
			ship = go.AddComponent<Ship>();
			ship.MaxHealthAdd = 0;
			go.AddComponent<PowerDistributor>();
			return ship;
		}

		/// <summary>
		/// power is the module's demand, and priority is its place in line for power, lower first:
		/// engine 0 is served before sensor 1 in the first test. ops makes that many operator spots
		/// for Operate to fill. Repair spots are left empty.
		/// </summary>
		protected ModuleData Module(string name, ModuleData.Type type = ModuleData.Type.Other, int power = 0, int priority = 0, int ops = 0, Transform parent = null) {
			var go = new GameObject(name) { tag = "Module" };
			go.transform.SetParent(parent ?? ship.transform, false);
			go.AddComponent<PlayMakerFSM>();
			go.AddComponent<Ownership>().SetOwner(Owner.Inherit);
			var m = go.AddComponent<ModuleData>();
			m.type = type;
			m.displayName = name;
			m.health = m.maxHealth = 10;
			m.powerConsumed = power;
			m.powerPriority = priority;
			m.operatorSpots = new CrewAssignmentSpot[ops];
			for (int i = 0; i < ops; i++) m.operatorSpots[i] = new GameObject("op spot").AddComponent<CrewAssignmentSpot>();
			m.repairSpots = new CrewAssignmentSpot[0];
			return m;
		}

		/// <summary>
		/// The reactor burns fuelPerSecond through its ResourceConsumer and offers capacity units
		/// of power.
		/// </summary>
		protected ModuleData Reactor(int capacity, float fuelPerSecond) {
			var m = Module("Reactor", ModuleData.Type.Reactor);
			m.gameObject.AddComponent<ResourceConsumer>().fuelConsumptionSpeed = fuelPerSecond;
			m.gameObject.AddComponent<ReactorModule>().powerCapacity = capacity;
			return m;
		}

		/// <summary>
		/// Sets only fuel and organics. The other stores keep their defaults, and a test needing
		/// them sets them on the ContainerModule directly.
		/// </summary>
		protected ContainerModule Container(int fuel, int maxFuel, int organics = 0, int maxOrganics = 0) {
			var c = Module("Tank", ModuleData.Type.Container).gameObject.AddComponent<ContainerModule>();
			c.Fuel = fuel; c.MaxFuel = maxFuel; c.Organics = organics; c.MaxOrganics = maxOrganics;
			return c;
		}

		// An operator whose skill counts; kept inactive, it is only read.
		protected static Crewmember Operate(ModuleData m, int spot, float skill) {
			var go = new GameObject("Crew");
			go.SetActive(false);
			var c = go.AddComponent<Crewmember>();
			c.skillOperate = skill;
			// Returns the crewmember after placing it on the spot. With one spot filled at 1.5 and
			// the other empty, the mean skill is 0.75.
			return m.operatorSpots[spot].assignedCrewmember = c;
		}
	}

	public class PowerAndResourcesTests : ShipRigTest {
		UnityEngine.UI.Text Text(string name) { return new GameObject(name).AddComponent<UnityEngine.UI.Text>(); }

		/// <summary>
		/// Fills every field the panel reads, including a shield under the ship and a piece
		/// template under the health container. The test checks only power text and
		/// powerDetailsHover.
		/// </summary>
		PlayerPanelUI Panel() {
			ship.shield = new GameObject("Shield").AddComponent<Shield>();
			ship.shield.transform.SetParent(ship.transform, false);
			var p = new GameObject("Player panel").AddComponent<PlayerPanelUI>();
			p.showFor = Owner.Me;
			p.fuel = Text("fuel"); p.organics = Text("organics"); p.explosives = Text("explosives");
			p.exotics = Text("exotics"); p.synthetics = Text("synthetics"); p.metals = Text("metals");
			p.power = Text("power");
			p.fuelChangeShowPos = p.organicsChangeShowPos = p.explosivesChangeShowPos = p.exoticsChangeShowPos =
				p.syntheticsChangeShowPos = p.metalsChangeShowPos = p.powerChangeShowPos = new GameObject("rising texts");
			p.powerDetailsHover = new GameObject("power hover").AddComponent<HoverableUI>();
			p.healthPiecesContainer = new GameObject("health pieces").transform;
			new GameObject("piece template").transform.SetParent(p.healthPiecesContainer, false);
			return p;
		}

		[Fact]
		public void ReactorPowersModulesByPriorityAndTheLowestStop() {
			MakeShip();
			var sensor = Module("Sensor", ModuleData.Type.LongRangeSensor, power: 2, priority: 1);
			var engine = Module("Engine", ModuleData.Type.Engine, power: 2, priority: 0);
			Reactor(3, 1);
			var tank = Container(10, 20);
			var panel = Panel();

			// At 60 steps a second, as 246 steps for 4.1 s below implies, this is 1.5 s.
			Host.Step(90);

			// The reactor gives 3. The engine (priority 0) takes 2, leaving 1, which is less than
			// the sensor's 2, so the sensor gets nothing rather than part.
			Assert.True(engine.IsPowered);
			Assert.True(engine.IsWorking);
			Assert.False(sensor.IsPowered);
			Assert.False(sensor.IsWorking);
			Assert.Equal("Lacks: power", sensor.GetStatusString().Replace("<color=red>", "").Replace("</color>", "").Trim());
			// PowerConsumed is the demand of all modules (2 + 2 = 4). PowerUsefullyConsumedNow
			// counts only powered modules (2).
			Assert.Equal(3, ship.PowerCapacity);
			Assert.Equal(4, ship.PowerConsumed);
			Assert.Equal(2, ship.PowerUsefullyConsumedNow);
			// Over 1.5 s at 1 fuel a second, the tank goes from 10 to 9 whole units.
			Assert.Equal(9, tank.Fuel);
			// Power shows as used / capacity. The hover lists the reactor, then modules by
			// priority, with no figure for an unpowered module.
			Assert.Equal("2 / 3", panel.power.text);
			Assert.Equal("Reactor +3 (capacity 3)\nEngine -2\nSensor ", panel.powerDetailsHover.hoverText);
		}

		// Each row takes one thing from a ship whose reactor (3) powers engine (2, first) and sensor (2, then).
		[Theory]
		[InlineData("reactor off", false)]
		[InlineData("reactor out of fuel", false)]
		[InlineData("engine off", true)]
		public void PowerGoesOnlyFromWorkingReactorsToModulesAskingForIt(string change, bool sensorPowered) {
			MakeShip();
			var engine = Module("Engine", ModuleData.Type.Engine, power: 2, priority: 0);
			var sensor = Module("Sensor", ModuleData.Type.LongRangeSensor, power: 2, priority: 1);
			var reactor = Reactor(3, 1);
			var tank = Container(5, 20);
			// Each case removes one thing. "reactor off" and "reactor out of fuel" cut all power.
			// "engine off" frees the reactor, so the sensor's 2 fits in 3.
			switch (change) {
				case "reactor off": reactor.turnedOn = false; break;
				case "reactor out of fuel": tank.Fuel = 0; break;
				case "engine off": engine.turnedOn = false; break;
			}
			Host.Step(90);
			// The engine is unpowered in every row: either there is no power or the engine itself
			// is off.
			Assert.False(engine.IsPowered);
			Assert.Equal(sensorPowered, sensor.IsPowered);
			Assert.Equal(sensorPowered ? 2 : 0, ship.PowerUsefullyConsumedNow);
			// The reactor burns fuel only while it works and has it.
			Assert.Equal(change.StartsWith("engine") ? 4 : change == "reactor out of fuel" ? 0 : 5, tank.Fuel);
			// The consumer's multiplier sum is zero exactly when the reactor is idle.
			Assert.Equal(!change.StartsWith("engine"), reactor.ResourceConsumer.ConsumptionMultiplierSum == 0);
		}

		[Fact]
		public void ProducersAndConsumersChangeTheStoresPerSecond() {
			MakeShip();
			var metalsTank = Module("Cargo", ModuleData.Type.Container).gameObject.AddComponent<ContainerModule>();
			// The cargo module is full with 10 metals and has room for 10 synthetics. The tank
			// holds no fuel and up to 50 organics.
			metalsTank.MaxMetals = metalsTank.Metals = 10; metalsTank.MaxSynthetics = 10;
			var tank = Container(0, 0, 0, 50);
			// There are two spots but one operator, so the mean skill is (1.5 + 0) / 2 = 0.75.
			var gen = Module("Organics gen", ModuleData.Type.OrganicsGen, ops: 2);
			gen.gameObject.AddComponent<OrganicsGenModule>().ResourceProducer.organicsProductionSpeed = 1;
			Operate(gen, 0, 1.5f);
			var conv = Module("Converter", ModuleData.Type.MaterialsConverter, ops: 1);
			var mc = conv.gameObject.AddComponent<MaterialsConverterModule>();
			mc.ResourceConsumer.metalsConsumptionSpeed = 1;
			mc.ResourceProducer.syntheticsProductionSpeed = 0.5f;
			Operate(conv, 0, 2);

			// 246 steps is 4.1 s.
			Host.Step(246);

			// 1/s at the operators' mean skill 0.75 for 4.1 s; the converter eats 1 metal/s, makes 0.5 * skill 2 synthetics/s.
			Assert.Equal(3, tank.Organics);
			// 1 × 0.75 × 4.1 = 3.075, stored as 3 organics. Metals: 10 − 4.1 ≈ 6. Synthetics: 0.5
			// × 2 × 4.1 = 4.1, stored as 4, so the recent rate is 1.
			Assert.Equal(3, player.Organics.Total);
			Assert.Equal(6, metalsTank.Metals);
			Assert.Equal(4, player.Synthetics.Total);
			Assert.Equal(0.75f, player.GetRecentOrganicsProductionSpeed(), 3);
			Assert.Equal(1f, player.GetRecentMetalsConsumptionSpeed(), 3);
			Assert.Equal(1f, player.GetRecentSyntheticsProductionSpeed(), 3);
		}

		[Fact]
		public void NothingToConsumeStopsConsumersAndWhatTheyFeed() {
			MakeShip();
			// The only store is fuel 5. There is no room for organics and there are no metals, so
			// every consumer below has something missing.
			var tank = Container(5, 10);
			// Needs fuel and organics: with no organics it takes neither (all or nothing).
			var rc = Module("Lab").gameObject.AddComponent<ResourceConsumer>();
			rc.fuelConsumptionSpeed = 1; rc.organicsConsumptionSpeed = 1;
			// The converter has an operator but no metals to eat. It makes no fuel, so it cannot
			// refill the tank.
			var conv = Module("Converter", ModuleData.Type.MaterialsConverter, ops: 1);
			var mc = conv.gameObject.AddComponent<MaterialsConverterModule>();
			mc.ResourceConsumer.metalsConsumptionSpeed = 1;
			mc.ResourceProducer.fuelProductionSpeed = 1;
			Operate(conv, 0, 1);
			var gen = Module("Organics gen", ModuleData.Type.OrganicsGen, ops: 1);
			gen.gameObject.AddComponent<OrganicsGenModule>().ResourceProducer.organicsProductionSpeed = 1;

			Host.Step(120);

			Assert.False(rc.RecentDidConsume);
			Assert.False(mc.ResourceConsumer.RecentDidConsume);
			Assert.False(conv.EnoughMetals);
			// Fuel stays at 5 because the lab, lacking organics, takes no fuel either.
			Assert.Equal(5, tank.Fuel);
			Assert.Equal(0, player.Organics.Total);
			// The generator has no operator: not working, idle.
			Assert.False(gen.IsWorking);
			Assert.Equal(0f, player.GetRecentOrganicsProductionSpeed());
			Assert.Equal(0f, player.GetRecentFuelConsumptionSpeed());
		}

		[Fact]
		public void ContainersFullAndSurplusAcrossTheStores() {
			MakeShip();
			// The two tanks hold 17 fuel of 20 room.
			var a = Container(8, 10);
			var b = Container(9, 10);
			Host.Step();
			// One step first, so the fuel store covers both tanks.
			var fuel = player.Fuel;
			fuel.Add(5, "found");
			// 3 fit, 2 kept as surplus.
			Assert.Equal(20, fuel.InContainers);
			Assert.Equal(2, fuel.Surplus);
			// Total is the 20 in containers plus the 2 in surplus.
			Assert.Equal(22, fuel.Total);
			Assert.True(player.HasResourceSurplus);
			Assert.True(fuel.changeReasons.Contains("found"));
			// Surplus goes first.
			Assert.True(fuel.Consume(4, null));
			Assert.Equal(0, fuel.Surplus);
			// The 4 taken come 2 from surplus, then 2 from the tanks: 20 − 2 = 18.
			Assert.Equal(18, a.Fuel + b.Fuel);
			// More than there is: all taken, refused.
			Assert.False(fuel.Consume(30, null));
			Assert.Equal(0, fuel.Total);
			// Set spreads 15 over the two tanks.
			fuel.Set(15, null);
			Assert.Equal(15, a.Fuel + b.Fuel);
			// Asked for more than there is, leaves one.
			Assert.True(fuel.ConsumeButNotAll(20, null));
			Assert.Equal(1, fuel.Total);
			fuel.Set(15, null);
			// A packed container is out of the stores.
			a.Module.PackForStoring();
			Host.Step();
			// SoftMax drops from 20 to b's 10, and the total is b's fuel alone.
			Assert.Equal(10, fuel.SoftMax);
			Assert.Equal(b.Fuel, fuel.Total);
		}

		[Fact]
		public void EnemyStoresKeepNoSurplus() {
			MakeShip(Owner.Enemy);
			var a = Container(9, 10);
			Host.Step();
			player.Fuel.Add(5, null);
			// 9 + 5 fills the tank to 10. The other 4 are dropped, not kept as surplus.
			Assert.Equal(10, a.Fuel);
			Assert.Equal(0, player.Fuel.Surplus);
		}

		[Fact]
		public void DamagedContainerLeaksAndIsReported() {
			MakeShip();
			var leaky = Container(10, 10);
			leaky.fuelLeakSpeed = 2;
			var sound = Container(10, 10);
			sound.fuelLeakSpeed = 2;
			// The check action writes these each frame, one for fuel and one for organics.
			var leak = new HutongGames.PlayMaker.FsmBool("fuel leak");
			var organicsLeak = new HutongGames.PlayMaker.FsmBool("organics leak");
			FsmBuilder.Add(new GameObject("Warnings"))
				.State("Check", new CheckResourceLeaks { owner = Owner.Me, everyFrame = true, storeFuelLeak = leak, storeOrganicsLeak = organicsLeak })
				.Variable(leak).Variable(organicsLeak);
			// At full health neither tank leaks.
			Host.Step(30);
			Assert.False(leak.Value);
			// At 8 of max 10 this tank counts as damaged and starts leaking. The other stays at 10
			// and holds.
			leaky.Module.health = 8;
			// 120 steps is 2 s, about 4 units lost at 2 a second.
			Host.Step(120);
			// 2 units/s, at most one a frame.
			Assert.InRange(leaky.Fuel, 5, 7);
			Assert.Equal(10, sound.Fuel);
			Assert.True(leak.Value);
			Assert.False(organicsLeak.Value);
			// The loss is recorded in the store's change reasons as "fuel leak".
			Assert.True(player.Fuel.changeReasons.Contains("fuel leak"));
			// An empty tank has nothing to leak, which clears the flag.
			leaky.Fuel = 0;
			Host.Step();
			Assert.False(leak.Value);
		}

		[Fact]
		public void DumpPanelShowsSurplusPlacesItAndDumpsIt() {
			MakeShip();
			var tank = Container(10, 10);
			var go = new GameObject("Dump fuel");
			// The panel stays inactive while its fields are filled, then is turned on.
			go.SetActive(false);
			var dump = go.AddComponent<DumpExcessResourcePanel>();
			dump.type = DumpExcessResourcePanel.ResourceType.Fuel;
			dump.owner = Owner.Me;
			dump.autoDistributeExcess = true;
			dump.panel = new GameObject("panel");
			dump.dumpExcessButton = new GameObject("button").AddComponent<UnityEngine.UI.Button>();
			go.SetActive(true);
			Host.Step();
			// The tank is full, so all 6 become surplus and the panel shows.
			player.Fuel.Add(6, null);
			Host.Step();
			Assert.True(dump.panel.activeSelf);
			// Room made in the container is filled from the surplus.
			tank.Fuel = 7;
			Host.Step();
			Assert.Equal(10, tank.Fuel);
			// The 3 units of room are taken from the surplus of 6, leaving 3.
			Assert.Equal(3, player.Fuel.Surplus);
			Assert.True(dump.panel.activeSelf);
			// The button drops the remaining surplus and hides the panel.
			dump.dumpExcessButton.onClick.Invoke();
			Host.Step();
			Assert.Equal(0, player.Fuel.Surplus);
			Assert.False(dump.panel.activeSelf);
		}
	}
}
