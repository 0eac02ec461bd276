// Job 9, crew at work: operators reload modules, repairers restore HP for its cost, the medbay heals for organics, cryosleep, starving crew.
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.Space;
using StandIns;
using UnityEngine;
using Xunit;
using Owner = SOLRETOR.Ownership.Owner;

namespace SOLRETOR.Tests {
	public class CrewWorkTests : GameTest {
		PlayerData player;

		// A ship of that owner (tagged as the sector scene tags it), with its owner's player data when asked.
		Ship MakeShip(Owner owner, bool withPlayerData = true) {
			if (withPlayerData) {
				var pd = new GameObject("Player data") { tag = "PlayerData" };
				pd.AddComponent<Ownership>().SetOwner(owner);
				player = pd.AddComponent<PlayerData>();
			}
			var go = new GameObject("Ship") { tag = "IntViewShip" };
			go.AddComponent<Ownership>().SetOwner(owner);
			return go.AddComponent<Ship>();
		}

		// A module under the ship as its prefab holds it: machine (with "ready points" when it reloads), inherited owner, full HP.
		static ModuleData Module(Ship ship, ModuleData.Type type, float readyPoints = -1) {
			var go = new GameObject(type.ToString()) { tag = "Module" };
			go.transform.SetParent(ship.transform, false);
			var fsm = FsmBuilder.Add(go, "Module");
			if (readyPoints >= 0) fsm.Variable(new FsmFloat("ready points") { Value = readyPoints });
			go.AddComponent<Ownership>().SetOwner(Owner.Inherit);
			var m = go.AddComponent<ModuleData>();
			m.type = type;
			m.health = m.maxHealth = 10;
			m.operatorSpots = new CrewAssignmentSpot[0];
			m.repairSpots = new CrewAssignmentSpot[0];
			return m;
		}

		// A spot child of the module with the part that does the work there; the crew is put on it as the crew's machine does.
		static CrewAssignmentSpot Spot<T>(ModuleData m, Crewmember crew = null) where T : Component {
			var go = new GameObject(typeof(T).Name);
			go.transform.SetParent(m.transform, false);
			go.AddComponent<T>();
			var spot = go.GetComponent<CrewAssignmentSpot>();
			spot.assignedCrewmember = crew;
			return spot;
		}

		static Crewmember Crew(Owner owner, float organicsPerSecond = 0) {
			var go = new GameObject("Crew") { tag = "Crewmember" };
			go.AddComponent<Ownership>().SetOwner(owner);
			if (organicsPerSecond > 0) go.AddComponent<ResourceConsumer>().organicsConsumptionSpeed = organicsPerSecond;
			return go.AddComponent<Crewmember>();
		}

		// A machine on a new object whose start state runs the action; each event leads to a state of its name.
		static PlayMakerFSM Run(FsmStateAction action, params string[] events) { return Run(events, action); }


		[Fact]
		public void OperatorLowersTheWeaponsReadyPointsBySkill() {
			var weapon = Module(MakeShip(Owner.Me), ModuleData.Type.Weapon, readyPoints: 3);
			var op = Crew(Owner.Me);
			op.skillOperate = 2;
			weapon.operatorSpots = new[] { Spot<CrewOperatesModule>(weapon, op) };

			Host.Step(60);
			Assert.Equal(1f, weapon.ReadyPoints, 1);
			Assert.False(weapon.IsReadyToUse);
			Host.Step(60);
			Assert.Equal(0f, weapon.ReadyPoints);
			Assert.True(weapon.IsReadyToUse);
		}

		[Fact]
		public void RepairPaysTheRulesCostsOnThePlayerShipAndIsRefusedWhenUnpaid() {
			var rules = new GameObject("World rules") { tag = "World rules" }.AddComponent<WorldRules>();
			rules.metalsPerRepairHp = 1;
			rules.fuelPerRepairHp = 2;
			var mine = Module(MakeShip(Owner.Me), ModuleData.Type.Engine);
			player.Metals.Add(5, null);
			player.Fuel.Add(4, null);
			var theirs = Module(MakeShip(Owner.Enemy, withPlayerData: false), ModuleData.Type.Engine);
			mine.health = theirs.health = 6;
			mine.repairSpots = new[] { Spot<CrewRepairsModule>(mine, Crew(Owner.Me)) };
			theirs.repairSpots = new[] { Spot<CrewRepairsModule>(theirs, Crew(Owner.Enemy)) };

			Host.Step(60 * 5); // one HP a second at skill 1
			Assert.Equal(8, mine.Health); // the fuel paid for two
			Assert.Equal(0, player.Fuel.Total);
			Assert.Equal(3, player.Metals.Total);
			Assert.Contains("1 HP repaired", player.Metals.changeReasons);
			Assert.Equal(10, theirs.Health); // other owners repair for free, up to full HP
			player.Fuel.Add(2, null);
			Host.Step(62);
			Assert.Equal(9, mine.Health); // resumes once it can pay
		}

		[Fact]
		public void MedbayHealsOneHpPerIntervalForItsOrganics() {
			var medbay = Module(MakeShip(Owner.Me), ModuleData.Type.Medbay);
			var rates = medbay.gameObject.AddComponent<MedbayModule>();
			rates.secondsPerHp = 1;
			rates.organicsPerHp = 2;
			player.Organics.Add(5, null);
			var hurt = Crew(Owner.Me);
			hurt.health = 4;
			var hurtSpot = Spot<CrewIsHealed>(medbay, hurt);
			var wellSpot = Spot<CrewIsHealed>(medbay, Crew(Owner.Me));

			Host.Step(60 * 4);
			Assert.Equal(6, hurt.health); // the third HP would need 2 organics, 1 is left
			Assert.Equal(1, player.Organics.Total);
			Assert.Contains("1 HP healed", player.Organics.changeReasons);
			Assert.False(hurtSpot.assignmentDoneFlag);
			Assert.True(wellSpot.assignmentDoneFlag); // full health: done and never charged
		}

		[Fact]
		public void StarvingCrewWorkAtHalfSkillUnlessAsleepInAWorkingCryosleepModule() {
			var ship = MakeShip(Owner.Me); // no organics aboard
			var weapon = Module(ship, ModuleData.Type.Weapon, readyPoints: 5);
			var op = Crew(Owner.Me, organicsPerSecond: 1);
			op.skillOperate = 2;
			var agent = op.gameObject.AddComponent<PolyNavAgent>();
			weapon.operatorSpots = new[] { Spot<CrewOperatesModule>(weapon, op) };
			var cryo = Module(ship, ModuleData.Type.Cryosleep);
			var sleeper = Crew(Owner.Me, organicsPerSecond: 1);
			Spot<CrewIsInCryosleep>(cryo, sleeper);

			Host.Step(61); // the first whole unit of food falls due
			Assert.True(op.Starving && op.Unhappy);
			float before = weapon.ReadyPoints;
			Host.Step(60);
			Assert.Equal(1f, before - weapon.ReadyPoints, 2); // skill 2 works as 1
			Assert.Equal(0.5f, agent.maxSpeed); // and walks at half speed
			Assert.False(sleeper.Starving); // asleep: eats nothing

			cryo.health = 9; // a broken module wakes its sleeper
			Host.Step(61);
			Assert.True(sleeper.Starving);
			player.Organics.Add(10, null);
			Host.Step(2);
			Assert.False(op.Starving);
			Assert.Equal(1f, agent.maxSpeed);
		}

		[Fact]
		public void CrewAtZeroHpDieThroughTheirMachineOrAtOnce() {
			var dying = Crew(Owner.Me);
			var fsm = FsmBuilder.Add(dying.gameObject, "Crew").State("Idle").State("Dying").GlobalTransition("start dying", "Dying")
				.Variable(new FsmFloat("dying anim duration") { Value = 0.5f });
			var plain = Crew(Owner.Me);
			dying.health = plain.health = 0;

			Host.Step();
			Assert.True(plain == null);
			Assert.Equal("Dying", fsm.ActiveStateName);
			Assert.False(fsm.enabled); // takes no more commands
			Assert.True(dying != null); // the animation plays first
			Host.Step(31);
			Assert.True(dying == null);
		}

		[Fact]
		public void SpotsAreFoundTakenAndReleasedAndTheBridgeCountsItsOperators() {
			var bridge = Module(MakeShip(Owner.Me), ModuleData.Type.Bridge);
			bridge.gameObject.AddComponent<BridgeModule>().toHitPercentAddPerCrew = 5;
			var first = Crew(Owner.Me);
			var free = Spot<CrewOperatesModule>(bridge);
			free.transform.localPosition = new Vector3(2, 1, 0);
			bridge.operatorSpots = new[] { Spot<CrewOperatesModule>(bridge, first), free };
			var newcomer = Crew(Owner.Me);
			var of = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = bridge.gameObject };

			FsmGameObject spot = new FsmGameObject(), released = new FsmGameObject();
			FsmVector2 pos = new FsmVector2();
			Run(new GetModuleSpot { gameObject = of, forWho = newcomer.gameObject, type = GetModuleSpot.SpotType.Operate, findFreeSpot = true, storeSpot = spot, storePos2D = pos });
			Assert.Equal(free.gameObject, spot.Value);
			Assert.Equal(new Vector2(2, 1), pos.Value);
			Assert.Equal(5, bridge.toHitPercentAdd);
			free.assignedCrewmember = newcomer;
			Host.Step();
			Assert.Equal(10, bridge.toHitPercentAdd);
			Assert.Equal("full", Run(new GetModuleSpot { gameObject = of, type = GetModuleSpot.SpotType.Operate, findFreeSpot = true, noFreeSpotsEvent = Ev("full") }, "full").ActiveStateName);
			Assert.Equal("invalid", Run(new GetModuleSpot { type = GetModuleSpot.SpotType.Operate, invalidGameObjectEvent = Ev("invalid") }, "invalid").ActiveStateName);

			Run(new ReleaseCrewAssignmentSpot { targetSpot = bridge.operatorSpots[0].gameObject, storeAssignedCrew = released });
			Assert.Equal(first.gameObject, released.Value);
			Assert.Null(bridge.operatorSpots[0].assignedCrewmember);
			Assert.Equal(5, bridge.toHitPercentAdd);
			Assert.Equal("not valid", Run(new ReleaseCrewAssignmentSpot { targetSpot = bridge.gameObject, notValidEvent = Ev("not valid") }, "not valid").ActiveStateName);
		}

		[Fact]
		public void CrewDependentTimeRunsByTheShareOfOccupiedSpots() {
			FsmFloat half = new FsmFloat(), full = new FsmFloat();
			Run(new UpdateCrewDependentTime { crewSpotCount = 4, crewSpotOccupied = 2, speed = 2, timeVariable = half, everyFrame = true });
			Run(new UpdateCrewDependentTime { crewSpotCount = 0, crewSpotOccupied = 0, speed = 2, timeVariable = full, everyFrame = true });
			Host.Step(59);
			Assert.Equal(1f, half.Value, 1);
			Assert.Equal(2f, full.Value, 1); // no spots: full speed
		}

		[Fact]
		public void RandomizeCrewmemberKeepsOneRolledAppearance() {
			Random.InitState(7);
			var crew = Crew(Owner.Me);
			var looks = new RandomizeCrewmember.Appearance[3];
			for (int i = 0; i < looks.Length; i++) {
				var body = new GameObject("body " + i);
				body.transform.SetParent(crew.transform, false);
				body.AddComponent<SpriteRenderer>();
				looks[i] = new RandomizeCrewmember.Appearance { body = body, avatarHead = Resources.Load<Sprite>("head " + i), avatarBody = Resources.Load<Sprite>("body " + i) };
			}
			var rc = crew.gameObject.AddComponent<RandomizeCrewmember>();
			rc.appearances = looks;

			Host.Step(2);
			var kept = looks[rc.chosenAppearanceIndex];
			Assert.Single(crew.GetComponentsInChildren<SpriteRenderer>());
			Assert.Equal(kept.body.GetComponent<SpriteRenderer>(), crew.bodySpriteRenderer);
			Assert.Equal(kept.avatarHead, crew.avatarHead);
			Assert.Equal(kept.avatarBody, crew.avatarBody);
		}
	}
}
