// Job 11, the rest of the battle: fighter-mode targeting by camera and mouse, modules placed in slots, explosions.
using System.Linq;
using System.Reflection;
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.Space;
using StandIns;
using UnityEngine;
using Xunit;
using static SOLRETOR.Tests.BattleTests;
using Owner = SOLRETOR.Ownership.Owner;
using Type = SOLRETOR.ModuleData.Type;

namespace SOLRETOR.Tests {
	public class BattleEntriesTests : GameTest {
		// An enemy fighter at pos, seen by its own camera over the given part of the screen.
		static Fighter NewFighter(string name, Vector3 pos, Rect view) {
			var go = new GameObject(name);
			FsmBuilder.Add(go);
			var f = go.AddComponent<Fighter>();
			f.transform.position = pos;
			f.Module.maxHealth = f.Module.health = 10;
			f.fighterCamera = new GameObject(name + " camera").AddComponent<Camera>();
			f.fighterCamera.rect = view;
			return f;
		}

		static GameObject Prefab(GameObject go) {
			Host.MakeAsset(go);
			return go;
		}

		static GameObject ModulePrefab(Type type) {
			return Prefab(NewModule(null, type, 0).gameObject);
		}

		// A "Module slot root" as a ship prefab holds it: a "slot" creator and a "module" creator.
		static Instantiate NewSlotRoot(Ship ship, GameObject module, params Type[] accepted) {
			var root = new GameObject("slot root") { tag = "Module slot root" };
			root.transform.SetParent(ship.transform, false);
			var slot = new GameObject("Slot");
			slot.AddComponent<ModuleSlot>().acceptedModuleTypes = accepted;
			var slotCr = new GameObject("slot").AddComponent<Instantiate>();
			slotCr.transform.SetParent(root.transform, false);
			slotCr.prefab = Prefab(slot);
			var moduleCr = new GameObject("module").AddComponent<Instantiate>();
			moduleCr.transform.SetParent(root.transform, false);
			moduleCr.prefab = module;
			return moduleCr;
		}

		[Fact]
		public void FightersAreChosenByMouseInTheirCameraAndAimAtThePlayerShip() {
			Host.SetScreen(800, 600);
			var fleet = new GameObject("Fleet").AddComponent<UnfriendlyFleet>();
			var left = NewFighter("Left", new Vector3(10, 5, 0), new Rect(0, 0, 0.5f, 1));
			var right = NewFighter("Right", new Vector3(10, -5, 0), new Rect(0.25f, 0, 0.75f, 1));
			fleet.fighterInstances = new[] { left, null, right };
			var turret = new GameObject("turret");
			var pick = FsmBuilder.Add(new GameObject("Player fighter"))
				.Variable(new FsmGameObject("ship")).Variable(new FsmFloat("angle")).Variable(new FsmVector3("pos"))
				.State("Pick", new ChooseEnemyShip {
					enemy = new FsmObject { Value = fleet }, shootingTurret = turret, storeEnemyShip = new FsmGameObject("ship"),
					storeShootingAngle = new FsmFloat("angle"), storeEnemyShipPos = new FsmVector3("pos"),
					gotTarget = FsmEvent.GetFsmEvent("got"), didntGetTarget = FsmEvent.GetFsmEvent("none")
				})
				.State("Got").State("None")
				.Transition("Pick", "got", "Got").Transition("Pick", "none", "None")
				.GlobalTransition("again", "Pick");
			var vars = pick.FsmVariables;
			System.Func<float, string> at = x => {
				Host.SetMousePosition(new Vector3(x, 300, 0));
				pick.SendEvent("again");
				return pick.ActiveStateName;
			};

			// Where the views overlap the first fighter listed wins; the angle is from the turret, in degrees.
			Assert.Equal("Got", at(100));
			Assert.Equal(left.gameObject, vars.FindFsmGameObject("ship").Value);
			Assert.Equal("Got", at(300));
			Assert.Equal(left.gameObject, vars.FindFsmGameObject("ship").Value);
			Assert.Equal("Got", at(700));
			Assert.Equal(right.gameObject, vars.FindFsmGameObject("ship").Value);
			Assert.Equal(right.transform.position, vars.FindFsmVector3("pos").Value);
			Assert.Equal(-26.565f, vars.FindFsmFloat("angle").Value, 2);
			// A destroyed fighter is passed over; no view under the mouse clears the choice.
			Object.DestroyImmediate(left.gameObject);
			Assert.Equal("Got", at(300));
			Assert.Equal(right.gameObject, vars.FindFsmGameObject("ship").Value);
			Assert.Equal("None", at(100));
			Assert.Null(vars.FindFsmGameObject("ship").Value);
			Assert.Equal(Vector3.zero, vars.FindFsmVector3("pos").Value);

			// The enemy fighter's weapon aims at the player's ship, or at one of its modules on a crit.
			var player = NewShip("Player", Owner.Me, 0);
			var engine = NewModule(player, Type.Engine, 1);
			player.gameObject.SetActive(true);
			right.Module.type = Type.Weapon;
			var weapon = right.gameObject.AddComponent<WeaponModule>();
			var aim = right.GetComponent<PlayMakerFSM>()
				.Variable(new FsmGameObject("target")).Variable(new FsmFloat("angle")).Variable(new FsmBool("crit"))
				.State("Aim", new ChoosePlayerShip { shootingTurret = right.gameObject, storeTarget = new FsmGameObject("target"), storeShootingAngle = new FsmFloat("angle"), storeCritical = new FsmBool("crit") })
				.GlobalTransition("again", "Aim");
			Host.Step();
			Assert.Equal(player.gameObject, aim.FsmVariables.FindFsmGameObject("target").Value);
			Assert.False(aim.FsmVariables.FindFsmBool("crit").Value);
			Assert.Equal(153.435f, aim.FsmVariables.FindFsmFloat("angle").Value, 2);
			typeof(WeaponModule).GetField("critChance", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(weapon, 1f);
			aim.SendEvent("again");
			Assert.Equal(engine.gameObject, aim.FsmVariables.FindFsmGameObject("target").Value);
			Assert.True(aim.FsmVariables.FindFsmBool("crit").Value);
			Assert.Equal(150.945f, aim.FsmVariables.FindFsmFloat("angle").Value, 2);
		}

		[Fact]
		public void AddModulesToShipFillsPreferredSlotsThenAnySlotThenCargo() {
			var ship = NewShip("Player", Owner.Me, 0);
			var old = NewSlotRoot(ship, ModulePrefab(Type.Reactor), Type.Engine, Type.Weapon);
			var weaponSlot = NewSlotRoot(ship, null, Type.Weapon);
			var cargo = NewModule(ship, Type.StorageContainer, 3);
			var storage = cargo.gameObject.AddComponent<StorageModule>();
			storage.storage = new GameObject("storage").transform;
			storage.storage.SetParent(cargo.transform, false);
			var add = ship.gameObject.AddComponent<AddModulesToShip>();
			add.useOnlyForSectorNumbers = new int[0];
			add.putRemainingToCargo = true;
			var weapon = ModulePrefab(Type.Weapon);
			add.modulePrefabs = new[] { weapon, weapon, null, ModulePrefab(Type.Engine) }.Select(g => g == null ? null : g.GetComponent<ModuleData>()).ToList();

			// A second ship kept to sector 2 while the main quest is in sector 1: nothing changes.
			var other = NewShip("Other", Owner.Enemy, 20);
			var kept = NewSlotRoot(other, ModulePrefab(Type.Reactor), Type.Reactor);
			var other2 = other.gameObject.AddComponent<AddModulesToShip>();
			other2.useOnlyForSectorNumbers = new[] { 2 };
			other2.modulePrefabs = add.modulePrefabs;
			var quest = new GameObject("Main quest") { tag = "Main quest FSM" };
			FsmBuilder.Add(quest).State("Run").Variable(new FsmInt("current sector number") { Value = 1 });
			ship.gameObject.SetActive(true);
			other.gameObject.SetActive(true);
			Host.Step(3);

			// The first weapon takes the slot made for weapons, the second the engine slot that also takes weapons
			// (its reactor removed); the engine finds no slot left and is packed into the cargo.
			Assert.Equal(Type.Weapon, weaponSlot.instance.GetComponent<ModuleData>().type);
			Assert.Equal(Type.Weapon, old.instance.GetComponent<ModuleData>().type);
			Assert.DoesNotContain(ship.GetComponentsInChildren<ModuleData>(), m => m.type == Type.Reactor);
			var stored = storage.GetModulesInStorage().Single();
			Assert.Equal(Type.Engine, stored.type);
			Assert.True(stored.IsPackedForStoring);
			Assert.Equal(Type.Reactor, kept.instance.GetComponent<ModuleData>().type);
			Assert.Equal(1, other.GetComponentsInChildren<ModuleData>().Length);
		}

		[Fact]
		public void DestroyedModulesExplodeMarkingTheHullAndFightersShowTheirShield() {
			var ship = NewShip("Enemy", Owner.Enemy, 0);
			var hull = new GameObject("hull") { layer = LayerMask.NameToLayer("Ship") }.AddComponent<BoxCollider2D>();
			hull.transform.SetParent(ship.transform, false);
			hull.size = new Vector2(4, 4);
			var expl = new GameObject("Explosion");
			var boom = expl.AddComponent<Explosion>();
			boom.raycastMask = LayerMask.GetMask("Ship");
			boom.damageSpotVisuals = new GameObject("spot");
			boom.damageSpotVisuals.transform.SetParent(expl.transform, false);
			Prefab(expl);
			var inner = NewModule(ship, Type.Engine, 1);
			var edge = NewModule(ship, Type.Reactor, -1.5f);
			inner.explosionPrefab = edge.explosionPrefab = expl;
			ship.gameObject.SetActive(true);
			Host.Step();

			// At 0 health each module is removed and leaves an explosion where it was; the damage mark
			// shows only when all four points around it lie on the hull.
			inner.health = edge.health = 0;
			Host.Step(2);
			Assert.False(inner);
			Assert.False(edge);
			var booms = Object.FindObjectsOfType<Explosion>().OrderBy(e => e.transform.position.x).ToArray();
			Assert.Equal(new[] { -1.5f, 1f }, booms.Select(e => e.transform.position.x));
			Assert.Equal(new[] { false, true }, booms.Select(e => e.damageSpotVisuals.activeSelf));
			Host.Step(130);
			Assert.Empty(Object.FindObjectsOfType<Explosion>());

			// A fighter hides its shield while it has no points and shows it again when they return.
			var fighter = NewFighter("Fighter", Vector3.zero, new Rect(0, 0, 1, 1));
			fighter.shield = new GameObject("shield").AddComponent<Shield>();
			fighter.shield.transform.SetParent(fighter.transform, false);
			Host.Step();
			Assert.False(fighter.shield.gameObject.activeSelf);
			fighter.shield.ShieldPoints = 3;
			Host.Step();
			Assert.True(fighter.shield.gameObject.activeSelf);
		}
	}
}
