// Job 11, battle: two ships built in code as the battle scene holds them, driven by their machines.
using System;
using System.Linq;
using System.Reflection;
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using StandIns;
using UnityEngine;
using Xunit;
using Owner = SOLRETOR.Ownership.Owner;
using Random = UnityEngine.Random;
using Type = SOLRETOR.ModuleData.Type;

namespace SOLRETOR.Tests {
	/// <summary>
	/// Each test builds ships, modules, crew and PlayMaker machines in code, wakes them with
	/// Activate, advances frames with Host.Step and then checks health, shields, explosives,
	/// machine states and spawned objects. Modules and crew start at 10 health here, and the
	/// expected hull values also count down from 10.
	/// </summary>
	public class BattleTests : GameTest {
		// Built inactive, like a prefab being filled in, and woken by Activate.
		internal static Ship NewShip(string name, Owner owner, float x) {
			var go = new GameObject(name) { tag = "IntViewShip" };
			// Deactivating before AddComponent keeps Unity from running Ship's Awake and OnEnable
			// until Activate. The owner and any fields a test sets afterwards are therefore in
			// place when the ship wakes.
			go.SetActive(false);
			go.transform.position = new Vector3(x, 0, 0);
			var ship = go.AddComponent<Ship>();
			ship.Ownership.SetOwner(owner);
			return ship;
		}

		// A module under the ship (or a loose one with no ship, as a prefab holds it).
		internal static ModuleData NewModule(Ship ship, Type type, float x, float y = 0) {
			var go = new GameObject(type.ToString()) { tag = "Module" };
			// With worldPositionStays false, the local position below is measured from the ship. A
			// module at x 1 on a ship at x 10 sits at world x 11, which the nuke test relies on. A
			// null ship leaves the module loose at the root.
			go.transform.SetParent(ship == null ? null : ship.transform, false);
			go.transform.localPosition = new Vector3(x, y, 0);
			FsmBuilder.Add(go, "Module");
			var m = go.AddComponent<ModuleData>();
			m.type = type;
			// Both are set to 10, the module health every expected value counts down from, e.g. 10
			// - 5 = 5 after the shielded shot.
			m.maxHealth = m.health = 10;
			// These start as empty arrays rather than null; NewOperator later swaps in a one-spot
			// array.
			m.operatorSpots = new CrewAssignmentSpot[0];
			m.repairSpots = new CrewAssignmentSpot[0];
			// Only ships get Me or Enemy; modules and crew are left at Inherit.
			m.Ownership.SetOwner(Owner.Inherit);
			return m;
		}

		/// <summary>
		/// Adds one operator to the module: a spot under the module, holding a crewmember parented
		/// to the module's parent (the ship, or the root for a loose module) and placed at the
		/// module's world position. It replaces any earlier spots, so a module built here has at
		/// most one operator.
		/// </summary>
		internal static Crewmember NewOperator(ModuleData m) {
			var spot = new GameObject("operator spot").AddComponent<CrewAssignmentSpot>();
			spot.transform.SetParent(m.transform, false);
			var crew = new GameObject("Crew") { tag = "Crewmember" }.AddComponent<Crewmember>();
			crew.transform.SetParent(m.transform.parent, false);
			crew.transform.position = m.transform.position;
			crew.Ownership.SetOwner(Owner.Inherit);
			// With zero dodge, the expected crew health in every damage test follows the module's
			// own (10 - 5 = 5 in the shield test).
			crew.dodgePercentInModule = 0;
			spot.assignedCrewmember = crew;
			m.operatorSpots = new[] { spot };
			return crew;
		}

		/// <summary>
		/// Gives the ship a Shield child holding the starting points, plus a shield generator
		/// module at x -1. The generator's maxShieldAdd is copied onto both ModuleData and a
		/// ShieldModule, and its machine gets a "ready points" float, 1 unless given.
		/// </summary>
		static ModuleData NewShieldGen(Ship ship, int points, int max, float readyPoints = 1) {
			var go = new GameObject("Shield");
			go.transform.SetParent(ship.transform, false);
			// ship.shield is assigned directly; the tests read ShieldPoints and the shield
			// object's active flag through it.
			ship.shield = go.AddComponent<Shield>();
			ship.shield.ShieldPoints = points;
			var gen = NewModule(ship, Type.ShieldGen, -1);
			gen.maxShieldAdd = max;
			gen.gameObject.AddComponent<ShieldModule>().maxShieldAdd = max;
			gen.Fsm.Variable(new FsmFloat("ready points") { Value = readyPoints });
			return gen;
		}

		/// <summary>
		/// Builds a container module at (0, 1) holding the given explosives out of 10. The tests
		/// expect the ship's Explosives to follow this count: 3 before a one-explosive shot, 2
		/// after, and 0 left in a wreck's cargo once its loot is taken.
		/// </summary>
		static ContainerModule NewContainer(Ship ship, int explosives) {
			var c = NewModule(ship, Type.Container, 0, 1).gameObject.AddComponent<ContainerModule>();
			c.Explosives = explosives;
			c.MaxExplosives = 10;
			return c;
		}

		/// <summary>
		/// The prefab carries the "Projectile" tag the tests count shots by. The Empty checks after
		/// impact expect the prefab itself not to be found once it has passed through
		/// Host.MakeAsset.
		/// </summary>
		static GameObject ProjectilePrefab() {
			var go = new GameObject("Projectile") { tag = "Projectile" };
			go.AddComponent<Projectile>().projectileDoesDamage = true;
			Host.MakeAsset(go);
			return go;
		}

		// The weapon's machine: a "cmd attack" decides the outcome against the global "cmd target GO", then shoots.
		static ModuleData NewWeapon(Ship ship, int attack, int explosivesPerShot, int barrels = 1) {
			var m = NewModule(ship, Type.Weapon, 1);
			var w = m.gameObject.AddComponent<WeaponModule>();
			w.attack = attack;
			w.explosivesPerShot = explosivesPerShot;
			// Creates one "barrel tip" child per barrel, boxed to object because FsmArray.Values
			// holds objects. With three barrels the test expects three projectiles from one
			// attack.
			var tips = Enumerable.Range(0, barrels).Select(i => {
				var tip = new GameObject("barrel tip");
				tip.transform.SetParent(m.transform, false);
				return (object)tip;
			}).ToArray();
			// DecideOutcome stores its outcome in the local "result" and "damage" variables, and
			// ShootAt reads the same two by name, so the decision passes from Decide to Shoot.
			// Both states take their target from the global. Shoot returns to Idle on FINISHED, or
			// goes to "No ammo" when the ship has fewer explosives than explosivesPerShot.
			m.Fsm.Variable(new FsmGameObject("shoot at target")).Variable(new FsmInt("result")).Variable(new FsmInt("damage"))
				.State("Idle")
				.State("Decide", new DecideOutcome { target = new FsmGameObject("cmd target GO"), storeResult = new FsmInt("result"), storeDamage = new FsmInt("damage") })
				.State("Shoot", new ShootAt {
					projectilePrefab = ProjectilePrefab(), barrelTips = new FsmArray { Values = tips }, target = new FsmGameObject("cmd target GO"),
					decidedResult = new FsmInt("result"), decidedDamage = new FsmInt("damage"), notEnoughExplosives = FsmEvent.GetFsmEvent("no ammo")
				})
				.State("No ammo")
				.Transition("Idle", "cmd attack", "Decide").Transition("Decide", "FINISHED", "Shoot")
				.Transition("Shoot", "FINISHED", "Idle").Transition("Shoot", "no ammo", "No ammo");
			return m;
		}

		/// <summary>
		/// Only the roots were left inactive; their module, shield and crew children were created
		/// active, so activating a ship wakes its whole hierarchy at once.
		/// </summary>
		static void Activate(params Component[] roots) {
			foreach (var r in roots) r.gameObject.SetActive(true);
		}

		/// <summary>
		/// Writes a non-public instance field found on the object's runtime type. The value must
		/// match the field's type (an int for toHitPercent, a float for critChance) or SetValue
		/// throws, and a wrong name makes GetField return null so the call throws.
		/// </summary>
		static void SetPrivate(object o, string field, object value) {
			o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
		}

		/// <summary>
		/// Tagged "PlayerData". The destruction test reads shipsDestroyed from the Me copy once the
		/// enemy ship dies.
		/// </summary>
		internal static PlayerData NewPlayerData(Owner owner) {
			var pd = new GameObject(owner + " data") { tag = "PlayerData" }.AddComponent<PlayerData>();
			pd.Ownership.SetOwner(owner);
			return pd;
		}

		[Fact]
		public void WeaponShotThroughShieldHurtsModuleCrewAndHull() {
			// A fixed seed makes any UnityEngine.Random rolls repeat from run to run.
			Random.InitState(1);
			// Registers the global that the weapon's Decide and Shoot states both read as their
			// target.
			FsmBuilder.Global(new FsmGameObject("cmd target GO"));
			var player = NewShip("Player", Owner.Me, 0);
			// Adds 100 percent to hit, so the shot is expected to land.
			player.toHitPercentAdd = 100;
			var weapon = NewWeapon(player, 8, 1);
			var ammo = NewContainer(player, 3);
			// The player's machine leaves the choice of target to ShipAttackOneModuleAI with
			// engines first. The test expects it to start the weapon's attack on the enemy engine
			// once "attack" arrives.
			player.Fsm.State("Wait")
				.State("Attack", new ShipAttackOneModuleAI { firstPriority = Type.Engine })
				.Transition("Wait", "attack", "Attack");
			var enemy = NewShip("Enemy", Owner.Enemy, 10);
			// A shield at 3 of a possible 5 stands between the enemy and the shot.
			NewShieldGen(enemy, 3, 5);
			var engine = NewModule(enemy, Type.Engine, 1);
			var crew = NewOperator(engine);
			Activate(player, enemy);
			// One step lets the newly active objects start before any event is sent.
			Host.Step();

			player.Fsm.SendEvent("attack");
			Host.Step();
			// One step after "attack", the weapon has already passed Decide and fired, spending
			// one explosive of the 3.
			Assert.Equal("Shoot", weapon.Fsm.ActiveStateName);
			Assert.Equal(2, player.Explosives);
			// Sixty frames, one second, give the projectile time to cross to the enemy at x 10.
			Host.Step(60);

			// 8 damage: the shield takes 3, the module and its crew the other 5, the hull half of that.
			Assert.Equal("Idle", weapon.Fsm.ActiveStateName);
			// Emptying the shield also deactivates its object.
			Assert.Equal(0, enemy.shield.ShieldPoints);
			Assert.False(enemy.shield.gameObject.activeSelf);
			Assert.Equal(5, engine.Health);
			Assert.Equal(5, crew.health);
			// The hull loses half of the 5 that got through, rounded down: 10 - 2 = 8.
			Assert.Equal(8, enemy.Health);
			// The projectile is gone once it has hit.
			Assert.Empty(GameObject.FindGameObjectsWithTag("Projectile"));
		}

		[Fact]
		public void DestroyedShipExplodesLeavesLootAndEndsBattle() {
			// The loot totals start at 5 credits and 0 explosives; the wreck's loot is added to
			// them.
			var credits = FsmBuilder.Global(new FsmInt("loot credits") { Value = 5 });
			var explosives = FsmBuilder.Global(new FsmInt("loot explosives"));
			var modules = FsmBuilder.Global(new FsmArray("loot modules"));
			var me = NewPlayerData(Owner.Me);
			// Both sides get player data; only the Me copy is checked.
			NewPlayerData(Owner.Enemy);
			// The battle stays in Fight until WaitForBattleEnd raises "won".
			var battle = FsmBuilder.Add(new GameObject("Battle"))
				.State("Fight", new WaitForBattleEnd { done = FsmEvent.GetFsmEvent("won") }).State("Won")
				.Transition("Fight", "won", "Won");
			var enemy = NewShip("Enemy", Owner.Enemy, 10);
			enemy.lootCredits = 25;
			enemy.lootExplosives = 2;
			NewShieldGen(enemy, 3, 5);
			// The 4 explosives in the hold are all expected to end up in the loot.
			var cargo = NewContainer(enemy, 4);
			var crew = NewOperator(NewModule(enemy, Type.Engine, 1));
			// Nothing in the test sends "start exploding". It only sets Health to 0 and expects
			// Exploding one step later. The one-second explosion destroys the crew and raises
			// "exploded". ShipLeavesLoot then stores one module instance in the global "loot
			// modules" (moduleCounts holds a single 1) and adds to both loot globals.
			enemy.Fsm.State("Fly")
				.State("Exploding", new AnimateExplodingShip { destroyCrew = true, doneEvent = FsmEvent.GetFsmEvent("exploded"), totalDuration = 1f })
				.State("Loot", new ShipLeavesLoot {
					moduleCounts = new FsmArray { Values = new object[] { 1 } }, storeModuleInstances = new FsmArray("loot modules"),
					updateLootCredits = new FsmInt("loot credits"), updateLootExplosives = new FsmInt("loot explosives")
				})
				.Transition("Fly", "start exploding", "Exploding").Transition("Exploding", "exploded", "Loot");
			Activate(enemy);
			// While the enemy lives, the battle is held in Fight.
			Host.Step(2);
			Assert.Equal("Fight", battle.ActiveStateName);

			enemy.Health = 0;
			Host.Step();
			Assert.Equal("Exploding", enemy.Fsm.ActiveStateName);
			// The player's destroyed-ship count rises as soon as the explosion starts.
			Assert.Equal(1, me.shipsDestroyed);
			// Ninety frames outlast the one-second explosion.
			Host.Step(90);

			// Crew and shield gone, the fixed loot plus the emptied cargo, and one module cast off.
			Assert.Equal("Loot", enemy.Fsm.ActiveStateName);
			// A destroyed Unity object converts to false, so this checks that the crewmember was
			// destroyed.
			Assert.False(crew);
			Assert.Equal(0, enemy.shield.ShieldPoints);
			// 5 already held + 25 from the ship = 30.
			Assert.Equal(30, credits.Value);
			// 0 held + the ship's 2 + the 4 emptied from the cargo = 6.
			Assert.Equal(6, explosives.Value);
			Assert.Equal(0, cargo.Explosives);
			var loot = (GameObject)modules.Values.Single();
			// The cast-off module is unparented and is expected far off at x 10000.
			Assert.Null(loot.transform.parent);
			Assert.Equal(10000f, loot.transform.position.x);
			// The wreck still counts as an enemy, so the battle goes on.
			Assert.Equal("Fight", battle.ActiveStateName);

			// The wreck is removed 20 seconds after it blew up; then no enemy is left.
			Host.Step(20, 1f);
			Assert.False(enemy);
			Assert.Equal("Won", battle.ActiveStateName);
			// Being unparented, the loot module survives the wreck's removal.
			Assert.True(loot);
		}
		// Through the DoDamage action on the source weapon's machine; crew never dodge here.
		[Theory]
		[InlineData(DecidedResult.Hit, false, 10, 8, false, 2, 10, 10, 10)]     // the shield absorbs all
		[InlineData(DecidedResult.CritHitDoubleDamage, false, 3, 4, false, 0, 5, 8, 5)] // doubled, 5 through
		[InlineData(DecidedResult.HullHit, false, 3, 8, false, 0, 10, 8, 10)]   // module and crew spared
		[InlineData(DecidedResult.Hit, true, 5, 8, false, 5, 2, 6, 2)]          // shield ignored, hull half
		[InlineData(DecidedResult.HullHit, true, 5, 8, false, 5, 10, 6, 10)]
		[InlineData(DecidedResult.Miss, false, 3, 8, false, 3, 10, 10, 10)]
		[InlineData(DecidedResult.Hit, false, 3, 8, true, 0, 10, 5, 10)]        // a ship target takes all the rest
		public void DamageRules(DecidedResult result, bool ignoresShield, int shield, int damage, bool atShip,
			int shieldAfter, int moduleAfter, int hullAfter, int crewAfter) {
			// The columns are: outcome, whether the weapon ignores shields, starting shield,
			// damage, whether the ship rather than the engine is hit, then the expected shield,
			// module, hull and crew. In the crit row, 4 doubles to 8; the shield takes 3 and 5
			// reach module and crew (10 - 5), while the hull loses half of 5 rounded down (8). A
			// shield-ignoring hit puts 8 on module and crew (2) and 10 - 4 = 6 on the hull.
			var player = NewShip("Player", Owner.Me, 0);
			var weapon = NewModule(player, Type.Weapon, 1);
			// This WeaponModule only carries ignoresShield; the module has no firing machine.
			weapon.gameObject.AddComponent<WeaponModule>().ignoresShield = ignoresShield;
			var enemy = NewShip("Enemy", Owner.Enemy, 10);
			// A maximum of 10 lets the starting shield reach the 10 used in the first row.
			NewShieldGen(enemy, shield, 10);
			var engine = NewModule(enemy, Type.Engine, 1);
			var crew = NewOperator(engine);
			// DoDamage is this machine's only state, given its outcome and damage directly, and is
			// expected to act within the single step after activation.
			weapon.Fsm.State("Damage", new DoDamage { target = atShip ? enemy.gameObject : engine.gameObject, decidedResult = (int)result, decidedDamage = damage });
			Activate(player, enemy);
			Host.Step();
			Assert.Equal(shieldAfter, enemy.shield.ShieldPoints);
			Assert.Equal(moduleAfter, engine.health);
			Assert.Equal(hullAfter, enemy.Health);
			Assert.Equal(crewAfter, crew.health);
		}

		[Fact]
		public void ShootAtSplitsDamageOverBarrelsAndRefusesWithoutExplosives() {
			// A fixed seed so any random rolls repeat from run to run.
			Random.InitState(2);
			var target = FsmBuilder.Global(new FsmGameObject("cmd target GO"));
			var player = NewShip("Player", Owner.Me, 0);
			player.toHitPercentAdd = 100;
			// Attack 2, one explosive a shot, three barrels.
			var weapon = NewWeapon(player, 2, 1, 3);
			NewContainer(player, 3);
			var enemy = NewShip("Enemy", Owner.Enemy, 10);
			var engine = NewModule(enemy, Type.Engine, 1);
			Activate(player, enemy);
			Host.Step();
			target.Value = engine.gameObject;
			// No step comes between the event and the checks, so deciding and spawning all three
			// projectiles happen within SendEvent.
			weapon.Fsm.SendEvent("cmd attack");

			// One shot a barrel sharing the 2 damage; a shot with no share is shown as a miss.
			var shots = GameObject.FindGameObjectsWithTag("Projectile").Select(p => p.GetComponent<Projectile>()).ToArray();
			Assert.Equal(3, shots.Length);
			Assert.Equal(2, shots.Sum(p => p.decidedDamage));
			Assert.All(shots, p => Assert.Equal(p.decidedDamage == 0 ? DecidedResult.Miss : DecidedResult.Hit, p.decidedResult));
			// One attack costs one explosive, not one per barrel: 3 - 1 = 2.
			Assert.Equal(2, player.Explosives);
			Host.Step(90);
			// The full 2 damage reaches the unshielded engine (10 - 2), and the hull loses half of
			// it (10 - 1).
			Assert.Equal(8, engine.health);
			Assert.Equal(9, enemy.Health);

			// Too few explosives: nothing is spent or spawned.
			weapon.Weapon.explosivesPerShot = 3;
			weapon.Fsm.SendEvent("cmd attack");
			Assert.Equal("No ammo", weapon.Fsm.ActiveStateName);
			Assert.Equal(2, player.Explosives);
			// The earlier projectiles are gone and no new one was spawned.
			Assert.Empty(GameObject.FindGameObjectsWithTag("Projectile"));
		}

		[Fact]
		public void OutcomeChancesAndRolls() {
			// Sets up every term of the chances. The ship adds 60 and the weapon gives 20 with a
			// 0.5 crit chance. The enemy ship dodges 10, its engine deflects 10, and a fighter has
			// 0.3 dodge and 0.2 deflection.
			var player = NewShip("Player", Owner.Me, 0);
			player.toHitPercentAdd = 60;
			var weapon = NewModule(player, Type.Weapon, 1);
			var w = weapon.gameObject.AddComponent<WeaponModule>();
			w.attack = 7;
			// Set by reflection; toHitPercent takes an int and critChance a float.
			SetPrivate(w, "toHitPercent", 20);
			SetPrivate(w, "critChance", 0.5f);
			var enemy = NewShip("Enemy", Owner.Enemy, 10);
			enemy.dodgePercentAdd = 10;
			var engine = NewModule(enemy, Type.Engine, 1);
			engine.deflectionPercent = 10;
			var fighterGo = new GameObject("Fighter");
			// The fighter stays inactive; CalcChances is expected to read its fields anyway.
			fighterGo.SetActive(false);
			FsmBuilder.Add(fighterGo);
			var fighter = fighterGo.AddComponent<Fighter>();
			fighter.dodge = 0.3f;
			fighter.deflect = 0.2f;
			var result = new FsmInt("result");
			var target = new FsmGameObject("target");
			weapon.Fsm.Variable(result).Variable(target)
				.State("Decide", new DecideOutcome { target = new FsmGameObject("target"), storeResult = new FsmInt("result"), storeDamage = new FsmInt("damage") })
				.Transition("Decide", "again", "Decide").Variable(new FsmInt("damage"));
			Activate(player, enemy);
			Host.Step();

			float hit, deflect, crit; int dmg;
			// Ship 60% + weapon 20% - owner ship dodge 10% - module deflection 10%.
			DecideOutcome.CalcChances(out hit, out deflect, out crit, out dmg, weapon, engine.gameObject);
			Assert.Equal(0.6f, hit, 4);
			Assert.Equal(0.1f, deflect, 4);
			Assert.Equal(0.5f, crit, 4);
			// The damage is the weapon's attack of 7.
			Assert.Equal(7, dmg);
			// Against the ship itself no module deflection applies: 60 + 20 - 10 = 70 percent.
			DecideOutcome.CalcChances(out hit, out deflect, out crit, out dmg, weapon, enemy.gameObject);
			Assert.Equal(0.7f, hit, 4);
			// Against a fighter the deflection chance is the fighter's own 0.2.
			DecideOutcome.CalcChances(out hit, out deflect, out crit, out dmg, weapon, fighterGo);
			Assert.Equal(0.2f, deflect, 4);

			// A sure hit with a sure crit; no chance to hit gives only misses and hull hits.
			player.toHitPercentAdd = 100;
			SetPrivate(w, "critChance", 1f);
			// This is the local "target" variable the Decide state here reads, not the global used
			// by NewWeapon.
			target.Value = enemy.gameObject;
			weapon.Fsm.SendEvent("again");
			Assert.Equal(DecidedResult.CritHitDoubleDamage, (DecidedResult)result.Value);
			player.toHitPercentAdd = -100;
			// Forty rolls at -100 percent to hit. Sorting by enum value expects Miss to come
			// before HullHit.
			var seen = Enumerable.Range(0, 40).Select(i => { weapon.Fsm.SendEvent("again"); return (DecidedResult)result.Value; }).Distinct().OrderBy(r => r).ToArray();
			Assert.Equal(new[] { DecidedResult.Miss, DecidedResult.HullHit }, seen);
		}

		[Fact]
		public void ShieldRegeneratesToMaxAndDropsWithoutWorkingGenerator() {
			// Starts at 3 of a possible 4 with no ready points and 2 ready points per shield
			// point. After one step the shield is expected full at 4 with the generator holding 2
			// ready points.
			var enemy = NewShip("Enemy", Owner.Enemy, 10);
			var gen = NewShieldGen(enemy, 3, 4, 0);
			gen.gameObject.GetComponent<ShieldModule>().rpToRegenShieldPoint = 2;
			Activate(enemy);
			Host.Step();
			Assert.Equal(4, enemy.shield.ShieldPoints);
			Assert.Equal(2, gen.ReadyPoints);
			// With ready points back at 0, the full shield does not fall.
			gen.ReadyPoints = 0;
			Host.Step();
			Assert.Equal(4, enemy.shield.ShieldPoints);

			// One point below the generator's maximum of 10 is enough for the shield to drop to 0
			// and its object to be hidden.
			gen.health = 9;
			Host.Step();
			Assert.Equal(0, enemy.shield.ShieldPoints);
			Assert.False(enemy.shield.gameObject.activeSelf);
		}

		[Fact]
		public void TargetsAreEnemyModulesOrShipsAndTurretsTurnToThem() {
			// The player's "Targeting" machine chooses twice. With a ship likeliness of 1 it picks
			// the enemy ship and stores the weapon as source; with 0 it picks a module. A separate
			// turret at the origin turns toward the enemy until locked.
			var player = NewShip("Player", Owner.Me, 0);
			var weapon = NewModule(player, Type.Weapon, 1);
			weapon.gameObject.AddComponent<WeaponModule>();
			weapon.Fsm.Variable(new FsmGameObject("shoot at target"));
			var enemy = NewShip("Enemy", Owner.Enemy, 10);
			var engine = NewModule(enemy, Type.Engine, 1);
			var turret = new GameObject("turret");
			// A global flag the turret's RotateToTarget sets on lock.
			var locked = FsmBuilder.Global(new FsmBool("locked"));
			FsmBuilder.Add(player.gameObject, "Targeting")
				.State("Choose", new ChooseAttackTarget { chooseShipLikelyness = 1f, storeSource = new FsmGameObject("source"), storeTarget = new FsmGameObject("target") })
				.State("Module", new ChooseAttackTarget { chooseShipLikelyness = 0f, chooseClosestMoreOften = true, storeTarget = new FsmGameObject("target") })
				.Variable(new FsmGameObject("source")).Variable(new FsmGameObject("target"))
				.Transition("Choose", "module", "Module");
			FsmBuilder.Add(turret, "Turret")
				.State("Aim", new RotateToTarget { targetObject = enemy.gameObject, rotateSpeed = 0.5f, addAngleOffset = 180f, storeTargetLock = new FsmBool("locked"), targetLockEvent = FsmEvent.GetFsmEvent("lock") })
				.State("Locked").Transition("Aim", "lock", "Locked");
			Activate(player, enemy);
			Host.Step();
			// Single picks the one machine named "Targeting" among the player's machines and
			// throws unless there is exactly one.
			var targeting = player.GetComponents<PlayMakerFSM>().Single(f => f.FsmName == "Targeting");
			Assert.Equal(weapon.gameObject, targeting.FsmVariables.FindFsmGameObject("source").Value);
			Assert.Equal(enemy.gameObject, targeting.FsmVariables.FindFsmGameObject("target").Value);
			targeting.SendEvent("module");
			// The engine is the enemy's only module, so choosing the closest more often still
			// yields it.
			Assert.Equal(engine.gameObject, targeting.FsmVariables.FindFsmGameObject("target").Value);

			// Half the gap a frame: locked once within half a degree, pointing at the enemy (along +x).
			Host.Step(20);
			Assert.Equal("Locked", turret.GetComponent<PlayMakerFSM>().ActiveStateName);
			Assert.True(locked.Value);
			Assert.Equal(0f, Mathf.DeltaAngle(turret.transform.eulerAngles.z, 0f), 0);

			// A weapon on auto picks a target when it has none: the enemy ship.
			Assert.Null(weapon.Weapon.Target);
			// With autoOn the weapon is expected to find its own target on the next step.
			weapon.autoOn = true;
			Host.Step();
			Assert.Equal(enemy.gameObject, weapon.Weapon.Target);
		}
		[Fact]
		public void NukeAndWreckDamageHitModulesShipsAndCrew() {
			var enemy = NewShip("Enemy", Owner.Enemy, 10);
			enemy.gameObject.layer = LayerMask.NameToLayer("Ship");
			enemy.gameObject.AddComponent<CircleCollider2D>();
			var near = NewModule(enemy, Type.Engine, 1);
			var far = NewModule(enemy, Type.Reactor, 8);
			var crew = NewOperator(near);
			foreach (var c in new Component[] { near, far, crew }) {
				c.gameObject.layer = LayerMask.NameToLayer(c is Crewmember ? "Crewmember" : "Module");
				c.gameObject.AddComponent<CircleCollider2D>().radius = 0.2f;
			}
			var nuke = new GameObject("nuke").AddComponent<NukeModule>();
			nuke.transform.position = new Vector3(11, 0, 0);
			nuke.damageAreaRadius = 2;
			nuke.damageToModules = 3;
			nuke.damageToShips = 4;
			nuke.damageToCrew = 20;
			Activate(enemy);
			// Called directly; no frame is needed for the nuke to act.
			nuke.DoNukeDamage();
			Assert.Equal(new[] { 7, 10, 6, 0 }, new[] { near.health, far.health, enemy.Health, crew.health });

			// A wreck's modules: 30% off their max health, or all but one point.
			var modules = new FsmArray { Values = new object[] { near.gameObject, far.gameObject } };
			// The expected numbers take the percent from the maximum, not from current health. The
			// reactor goes 10 - 3 = 7 and the engine, already at 7 from the nuke, stays there. The
			// 100 percent step with leaveAtLeastOneHealth then leaves 1 on each.
			var wreck = FsmBuilder.Add(new GameObject("Wreck"))
				.State("Damage", new ApplyDamageToModules { modules = modules, how = ApplyDamageToModules.How.MinMaxPercent, damagePercentMin = 30f, damagePercentMax = 30f })
				.State("Ruin", new ApplyDamageToModules { modules = modules, how = ApplyDamageToModules.How.MinMaxPercent, damagePercentMin = 100f, damagePercentMax = 100f, leaveAtLeastOneHealth = true })
				.Transition("Damage", "ruin", "Ruin");
			// The first state acts on this step.
			Host.Step();
			Assert.Equal(new[] { 7, 7 }, new[] { near.health, far.health });
			wreck.SendEvent("ruin");
			Assert.Equal(new[] { 1, 1 }, new[] { near.health, far.health });
		}

		[Fact]
		public void GeneratedStatsFormationAndHoming() {
			var enemy = NewShip("Enemy", Owner.Enemy, 0);
			// The engine adds 10 toward the ship's maximum health.
			NewModule(enemy, Type.Engine, 1).maxHealthAdd = 10;
			var gen = enemy.gameObject.AddComponent<GenShipStats>();
			gen.minMaxHealthAdd = gen.maxMaxHealthAdd = 20;
			gen.minHealthPercent = gen.maxHealthPercent = 50;
			gen.minLootCredits = 9;
			// The minimum lies above the maximum; the test expects the minimum, 9.
			gen.maxLootCredits = 4;
			gen.minDodgePercentAdd = 1;
			gen.maxDodgePercentAdd = 3;
			var formation = new GameObject("Formation").AddComponent<IntviewBattleFormation>();
			var pos = new GameObject("pos").transform;
			pos.position = new Vector3(5, 2, 0);
			var from = new GameObject("from").transform;
			from.position = new Vector3(-30, 2, 0);
			formation.ships = new[] { new IntviewBattleFormation.Ship { pos = pos, flyInFrom = from } };
			// TakeFormation writes into this variable, so the ship's machine must hold it.
			enemy.Fsm.Variable(new FsmVector3("fly to pos"));
			FsmBuilder.Add(new GameObject("Battle")).State("Place", new TakeFormation { intviewBattleFormation = formation, ships = new FsmArray { Values = new object[] { enemy.gameObject } } });
			Activate(enemy);
			Host.Step();

			// Health is half of the new maximum (20 + the module's 10); a reversed range gives its minimum.
			Assert.Equal(20, enemy.MaxHealthAdd);
			// 50 percent of (20 + 10) = 15.
			Assert.Equal(15, enemy.Health);
			Assert.Equal(9, enemy.lootCredits);
			Assert.InRange(enemy.dodgePercentAdd, 1, 3);
			Assert.Equal(from.position, enemy.transform.position);
			Assert.Equal(pos.position, enemy.Fsm.FsmVariables.FindFsmVector3("fly to pos").Value);

			// A missile pushed along its nose turns to the ship, flies past it, and says so.
			var missile = new GameObject("Missile");
			missile.transform.position = new Vector3(-20, -10, 0);
			// With no gravity, only the push along the nose and the turning move the missile.
			missile.AddComponent<Rigidbody2D>().gravityScale = 0;
			var homing = FsmBuilder.Add(missile)
				.State("Home", new HomingMovement { target = enemy.gameObject, force = new Vector2(20, 0), turnSpeed = 30f, closestPointPassed = FsmEvent.GetFsmEvent("passed") })
				.State("Passed").Transition("Home", "passed", "Passed");
			float closest = float.MaxValue;
			// The first step lets homing start; distances are tracked from the next one.
			Host.Step();
			// Runs for at most 600 frames, stopping as soon as the machine leaves Home.
			for (int i = 0; i < 600 && homing.ActiveStateName == "Home"; i++) {
				Host.Step();
				closest = Mathf.Min(closest, Vector2.Distance(missile.transform.position, enemy.transform.position));
			}
			Assert.Equal("Passed", homing.ActiveStateName);
			// The missile must have passed within 2 units of the ship.
			Assert.True(closest < 2, "closest " + closest);
		}
		[Fact]
		public void BeamsReachTheirTargetAndHitOnceAtTheEndHoldingTheBattle() {
			// Two beams of 0.5 s and 2 damage each are fired by hand at the enemy engine, one
			// critical and one a miss. Neither hurts while drawn; once over, the critical beam
			// removes itself after dealing its doubled damage, and the miss deals nothing.
			var battle = FsmBuilder.Add(new GameObject("Battle"))
				.State("Fight", new WaitForBattleEnd { done = FsmEvent.GetFsmEvent("won") }).State("Won").Transition("Fight", "won", "Won");
			var player = NewShip("Player", Owner.Me, 0);
			var weapon = NewModule(player, Type.Weapon, 1);
			weapon.gameObject.AddComponent<WeaponModule>();
			var enemy = NewShip("Enemy", Owner.Enemy, 10);
			var engine = NewModule(enemy, Type.Engine, 1);
			Activate(player, enemy);
			// Builds a Beam at the weapon's position aimed at the engine, with one LineRenderer
			// and a hit effect object.
			Func<DecidedResult, Beam> fire = r => {
				var go = new GameObject("Beam") { tag = "Beam" };
				go.transform.position = weapon.transform.position;
				var b = go.AddComponent<Beam>();
				b.lineRenderers = new[] { go.AddComponent<LineRenderer>() };
				b.hitEffect = new GameObject("hit");
				b.duration = 0.5f;
				b.target = engine.transform;
				b.sourceModule = weapon;
				b.decidedResult = r;
				b.decidedDamage = 2;
				return b;
			};
			var crit = fire(DecidedResult.CritHitDoubleDamage);
			var miss = fire(DecidedResult.Miss);
			// Twelve frames, 0.2 s, are less than the 0.5 s duration.
			Host.Step(12);

			// With no enemy data the ship count is not trusted: only the beams hold the battle.
			// A critical beam ends on the module, a miss runs on past it; neither hurts before the end.
			Assert.Equal(engine.transform.position.x, crit.hitEffect.transform.position.x, 3);
			Assert.True(miss.hitEffect.transform.position.x > 50);
			Assert.Equal(10, engine.health);
			Assert.Equal("Fight", battle.ActiveStateName);
			// Thirty more frames take the total past 0.5 s.
			Host.Step(30);
			Assert.False(crit);
			// 2 doubled: 10 - 4 = 6; the miss takes nothing.
			Assert.Equal(6, engine.health);
			Assert.Equal("Won", battle.ActiveStateName);
		}
	}
}
