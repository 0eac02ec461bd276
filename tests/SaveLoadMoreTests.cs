// Job 7, save and load a game: the savers SaveLoadTests leaves out (background, asteroids, doors, weapons, shops, buyables, ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.Space;
using StandIns;
using UnityEngine;
using Xunit;
using static SOLRETOR.Tests.SaveLoadTests;

namespace SOLRETOR.Tests {
	public class SaveLoadMoreTests : GameTest {
		/// <summary>
		/// Prefabs built by Scene. Play spawns instances of them under the battle root.
		/// </summary>
		GameObject root, bg, rocks, mapShip, ship, door, laser, nuke, station, merc;
		/// <summary>
		/// CreateIfNeeded gets this finder to look up prefabs while loading.
		/// </summary>
		PrefabFinderFromPool finder;

		/// <summary>
		/// A module tagged "Module" with max health 10 and no crew spots.
		/// </summary>
		static GameObject Module(string name, params Type[] kinds) {
			var go = Go(name, null, kinds);
			go.tag = "Module";
			var m = go.GetComponent<ModuleData>();
			m.maxHealth = 10;
			m.operatorSpots = m.repairSpots = new CrewAssignmentSpot[0];
			return go;
		}

		// The prefabs and the finder holding them, as the project holds them in both runs.
		void Scene() {
			// The root tagged "PlayerDatas" that the main machine creates or loads.
			root = Go("Battle", null, typeof(PlayerDatas));
			root.tag = "PlayerDatas";
			bg = Go("Bg", null, typeof(LevelBg));
			Fsm(bg, "Sector", "Starmap").Variable(new FsmGameObject("focus"));
			rocks = Go("Asteroids", null, typeof(Asteroids));
			mapShip = Go("Starmap ship", null, typeof(StarmapShip));
			Fsm(mapShip, "Idle", "Warp").Variable(new FsmVector3("warp to"));

			// A fire grid of 4 × 2 one-unit cells matches the 4 × 2 collider. spreadSpeed 0 keeps
			// the fire in the lit cell, and a layer mask of -1 takes every layer.
			ship = Go("Ship", null, typeof(Ship), typeof(Fire), typeof(AutoFireExtinguisher), typeof(BoxCollider2D));
			Fsm(ship, "Idle");
			ship.GetComponent<BoxCollider2D>().size = new Vector2(4, 2);
			var fire = ship.GetComponent<Fire>();
			fire.gridSize = 1; fire.gridWidth = 4; fire.gridHeight = 2; fire.spreadSpeed = 0; fire.layersThatBurn = -1;
			fire.visualizer = Go("Fire fx", ship, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			var afe = ship.GetComponent<AutoFireExtinguisher>();
			afe.searchSpeed = 0; afe.extinguishSpeed = 0; // idle: it neither finds nor puts out a fire

			door = Go("Door", null, typeof(Door));
			Fsm(door, "Closed", "Open");
			var d = door.GetComponent<Door>();
			// Whole and broken groups as children of the door; the broken one starts hidden.
			d.notBrokenGroup = Go("Whole", door);
			d.brokenGroup = Go("Broken", door);
			d.brokenGroup.SetActive(false);

			laser = Module("Laser", typeof(ModuleData), typeof(WeaponModule), typeof(BuyableModule));
			Fsm(laser, "Off", "On").Variable(new FsmGameObject("rotating turret") { Value = Go("Turret", laser) }).Variable(new FsmGameObject("shoot at target"));
			nuke = Module("Nuke", typeof(ModuleData), typeof(NukeModule));
			Fsm(nuke, "Off");

			merc = Go("Mercenary", null, typeof(Crewmember), typeof(BuyableCrewmember));
			merc.tag = "Crewmember";
			Fsm(merc, "Idle", "For hire");
			merc.GetComponent<Crewmember>().bodySpriteRenderer = Go("Body", merc, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();

			station = Go("Station", null, typeof(POI), typeof(Shop));
			Fsm(station, "Open");
			var shop = station.GetComponent<Shop>();
			shop.buyableModulesContainer = Go("Modules", station).transform;
			shop.buyableCrewContainer = Go("Crew", station).transform;
			shop.moduleStation = shop.crewStation = true;
			// The shop stocks the laser and the mercenary, with modules damaged by 20 to 60
			// percent.
			shop.modules = new[] { laser.GetComponent<ModuleData>() };
			shop.crew = new[] { merc.GetComponent<Crewmember>() };
			shop.moduleDamagePercentMin = 20; shop.moduleDamagePercentMax = 60;

			// Every prefab goes into the finder's one pool.
			var prefabs = new[] { root, bg, rocks, mapShip, ship, door, laser, nuke, merc, station };
			var manager = new GameObject("Savegame manager", typeof(PrefabFinderFromPool), typeof(GameObjectCollection));
			manager.GetComponent<GameObjectCollection>().gameObjects = prefabs;
			finder = manager.GetComponent<PrefabFinderFromPool>();
			finder.prefabPools = new[] { manager.GetComponent<GameObjectCollection>() };
			finder.spritePools = new SpriteCollection[0];
			FsmBuilder.Global(new FsmGameObject("cmd target GO"));
		}

		// The battle scene's machine: makes the battle root (or loads it), and saves it on "save".
		PlayMakerFSM Main(bool load, FsmGameObject game) {
			// Creating and saving use the same key, "battle", so a load finds what the save wrote.
			var create = new CreateIfNeeded { prefab = root, storeInstance = game, loadFromSavegame = load, savegameKey = "battle", prefabFinder = finder.gameObject };
			var target = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = game };
			// Start goes to Play on FINISHED, and "save" reaches Save from any state. Only "saved"
			// leads back to Play; "not savable" has no transition here.
			return FsmBuilder.Add(new GameObject("Battle scene"), "Main").Variable(game)
				.State("Start", create).State("Play")
				.State("Save", new SaveGameObject { gameObject = target, savegameKey = "battle", done = FsmEvent.GetFsmEvent("saved"), notSavable = FsmEvent.GetFsmEvent("not savable") })
				.Transition("Start", "FINISHED", "Play").GlobalTransition("save", "Save").Transition("Save", "saved", "Play");
		}

		// A battle played a little: every saved value set away from its prefab's.
		void Play(GameObject r) {
			// The ship, background, asteroids, starmap ship and station go under the root; door,
			// laser and nuke go under the ship.
			var s = Spawn(ship, r.transform);
			s.transform.localPosition = new Vector3(1, 2, 0);
			var b = Spawn(bg, r.transform);
			b.transform.localScale = new Vector3(2, 2, 1);
			var a = Spawn(rocks, r.transform);
			a.transform.localPosition = new Vector3(-4, 3, 0); a.transform.localRotation = Quaternion.Euler(0, 0, 15);
			var m = Spawn(mapShip, r.transform);
			m.transform.localPosition = new Vector3(7, 1, 0);
			var d = Spawn(door, s.transform);
			var l = Spawn(laser, s.transform);
			var n = Spawn(nuke, s.transform);
			n.transform.localPosition = new Vector3(0, 1, 0);
			var st = Spawn(station, r.transform);
			st.GetComponent<Shop>().displayName = "Tycho";
			Host.Step(); // the shop stocks a packed laser and a mercenary

			// Health 0 breaks the door during the steps that follow.
			d.GetComponent<Door>().Health = 0;
			s.GetComponent<Fire>().SetFireAt(s.transform.position + new Vector3(1.5f, 0.5f, 0));
			s.GetComponent<AutoFireExtinguisher>().searchSpeed = 1000; // finds the fire at once
			l.transform.Find("Turret").rotation = Quaternion.Euler(0, 0, 40);
			// Shop prices are moved away from their prefab values so the load must restore them.
			st.GetComponentInChildren<BuyableModule>(true).costCreditsInShop = 150;
			var hire = st.GetComponentInChildren<BuyableCrewmember>(true);
			hire.costCreditsInShop = 80;
			// Machine states and variables are set, including references between objects (focus,
			// shoot at target), which must resolve to the loaded instances.
			Set(hire.gameObject, "For hire");
			Set(b, "Starmap", "focus", m);
			Set(m, "Warp", "warp to", new Vector3(5, 6, 0));
			Set(d, "Open");
			Set(l, "On", "shoot at target", d);
			Host.Step(2); // the extinguisher finds the fire; the door breaks
		}

		/// <summary>
		/// For each component type, the members Snapshot compares before the save and after the
		/// load.
		/// </summary>
		static readonly Dictionary<Type, string> Saved = new Dictionary<Type, string> {
			{ typeof(Transform), "localPosition localRotation localScale gameObject.activeSelf" },
			{ typeof(Door), "Health" },
			{ typeof(ModuleData), "Health IsPackedForStoring" },
			{ typeof(BuyableModule), "shopCommissionFee costCreditsInShop" },
			{ typeof(BuyableCrewmember), "costCreditsInShop" },
			{ typeof(AutoFireExtinguisher), "isExtinguishing tilex tiley" },
			{ typeof(Fire), "fireMapPixels" },
			{ typeof(Shop), "displayName" },
		};

		[Fact]
		public void SavedBattleLoadsAgainWithBackgroundShipsDoorsWeaponsAndShopStock() {
			Scene();
			var game = new FsmGameObject("game");
			var main = Main(false, game);
			Host.Step();
			Play(game.Value);
			var saved = Snapshot(game.Value, Saved);
			main.SendEvent("save");
			// Being back in "Play" means the save sent "saved", not "not savable".
			Assert.Equal("Play", main.ActiveStateName);
			// File paths are made relative to the persistent data path, everything under "battle".
			var files = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "battle"), "*", SearchOption.AllDirectories)
				.Select(f => f.Substring(Application.persistentDataPath.Length + 1)).ToList();
			// Each of these component kinds writes its own file ending in "." plus the kind name
			// plus ".txt".
			foreach (var kind in new[] { "AutoFireExtinguisher", "WeaponModule", "NukeModule", "BuyableModule", "BuyableCrewmember", "Shop" })
				Assert.Contains(files, f => f.EndsWith("." + kind + ".txt"));
			Assert.Equal(1, ES2.Load<int>(files.Single(f => f.EndsWith(".NukeModule.txt")) + "?tag=TODO"));

			// The new run needs Scene again, since loading needs the prefabs and the finder.
			NewRun();
			Scene();
			game = new FsmGameObject("game");
			main = Main(true, game);
			// Three steps let the machine load the root from the savegame and reach "Play".
			Host.Step(3);
			Assert.Equal("Play", main.ActiveStateName);
			Assert.Equal(saved, Snapshot(game.Value, Saved));
		}
	}
}
