// Job 17, more of the HUD: player data reads, effect and scrap rows, crew and module grids, the quick-select bar, ship and module status, tooltip and hover box.
using System.Linq;
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.UI;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Owner = SOLRETOR.Ownership.Owner;
using Item = SOLRETOR.PlaymakerAction.GetPlayerDataItem.Item;

namespace SOLRETOR.Tests {
	public class HudMoreTests : GameTest {
		// A new child (of parent, if any) with a RectTransform and the component.
		static T C<T>(Transform parent, string name) where T : Component {
			// Creating the object with a RectTransform gives every helper-made child UI layout
			// coordinates from the start, which the hover box and list panel tests read back.
			var go = new GameObject(name, typeof(RectTransform));
			if (parent != null) go.transform.SetParent(parent, false);
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}
		/// <summary>
		/// Plain UI child: the RectTransform variant of C, returned as its GameObject.
		/// </summary>
		static GameObject G(Transform parent, string name) { return C<RectTransform>(parent, name).gameObject; }
		// As C, with the component's unset object and UI fields filled with children of their own, as its prefab holds them.
		static T W<T>(Transform parent, string name) where T : Component {
			var c = C<T>(parent, name);
			// Only public fields are visited; a field already set, for example by the component
			// itself, is left alone.
			foreach (var f in typeof(T).GetFields()) {
				var t = f.FieldType;
				// Fields of any other type, such as numbers, colours or game components, are
				// skipped and stay for the test to set by hand.
				if (f.GetValue(c) != null || !(t == typeof(GameObject) || t == typeof(Transform) || t == typeof(RectTransform) || t.Namespace == "UnityEngine.UI")) continue;
				var go = G(c.transform, f.Name);
				// A GameObject field gets the child itself, a Transform or RectTransform field
				// gets the child's transform, and a UI field gets a new component of that type on
				// the child. For example, a Text field named health becomes a child "health"
				// carrying a Text.
				f.SetValue(c, t == typeof(GameObject) ? go : typeof(Transform).IsAssignableFrom(t) ? go.transform : (object)go.AddComponent(t));
			}
			return c;
		}
		/// <summary>
		/// The action follows whatever object the FsmGameObject holds, so changing its Value later
		/// retargets an action that is already running.
		/// </summary>
		static FsmOwnerDefault On(FsmGameObject go) { return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = go }; }

		/// <summary>
		/// The starting hull of 7 is the first value the player data and ship HUD tests read back.
		/// </summary>
		static Ship Ship(Owner owner) {
			var go = new GameObject("Ship") { tag = "IntViewShip" };
			go.AddComponent<Ownership>().SetOwner(owner);
			var s = go.AddComponent<Ship>();
			s.Health = 7;
			return s;
		}

		/// <summary>
		/// Each module is a tagged child of the given parent with its own "Module" machine and
		/// inherited ownership. Health and maxHealth of 10 make every ratio in the tests out of 10.
		/// </summary>
		static ModuleData Module(Transform parent, string name, ModuleData.Type type, int ops = 0) {
			var go = new GameObject(name) { tag = "Module" };
			go.transform.SetParent(parent, false);
			FsmBuilder.Add(go, "Module").State("Idle");
			go.AddComponent<Ownership>().SetOwner(Owner.Inherit);
			var m = go.AddComponent<ModuleData>();
			m.type = type;
			m.displayName = name;
			m.health = m.maxHealth = 10;
			// One new, unassigned operator spot per ops, each on its own object, and none when ops
			// is 0.
			m.operatorSpots = Enumerable.Range(0, ops).Select(i => new GameObject("spot").AddComponent<CrewAssignmentSpot>()).ToArray();
			m.repairSpots = new CrewAssignmentSpot[0];
			return m;
		}

		/// <summary>
		/// The crewmember is deactivated at once, so Unity runs none of its frame updates while it
		/// only fills a spot or a selection.
		/// </summary>
		static Crewmember Crew() {
			var c = new GameObject("Crew").AddComponent<Crewmember>();
			c.gameObject.SetActive(false);
			return c;
		}

		/// <summary>
		/// A 4 by 4 sprite; the tests only check that a sprite is present or cleared.
		/// </summary>
		static Sprite Sprite() { return UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero); }

		/// <summary>
		/// Any request to select one object drives this machine from Idle to One with the object in
		/// "select one arg", so tests read its state and Arg to see whether a selection was asked
		/// for and which object it named.
		/// </summary>
		static PlayMakerFSM SelectionManager() {
			return FsmBuilder.Add(new GameObject("Selection manager") { tag = "Selection manager" }, "Selection").State("Idle").State("One").GlobalTransition("g select one", "One")
				.Variable(new FsmGameObject("select one arg"));
		}
		static object Arg(PlayMakerFSM sm) { return sm.FsmVariables.GetFsmGameObject("select one arg").Value; }

		/// <summary>
		/// A main camera under an object tagged "Internal view camera"; the ship HUD test expects
		/// its canvas to stay hidden until this exists.
		/// </summary>
		static void IntviewCamera() {
			var cam = new GameObject("Camera") { tag = "MainCamera" };
			cam.transform.SetParent(new GameObject("Internal view") { tag = "Internal view camera" }.transform, false);
			cam.AddComponent<Camera>();
		}

		static PlayMakerFSM Run(params FsmStateAction[] actions) { return Run(new string[0], actions); }

		/// <summary>
		/// An inactive text reads as "-", so hidden rows show as dashes in the joined strings the
		/// tests compare.
		/// </summary>
		static string Shown(Text t) { return t.gameObject.activeSelf ? t.text : "-"; }
		// Wires a row object field (name + goSuffix) and text field (name + "Text") of the action to a new text under the group, per name.
		static Text[] Rows(object a, Transform group, string goSuffix, params string[] names) {
			return names.Select(n => {
				var t = C<Text>(group, n);
				// Seeding "old" shows a row the action never wrote to, as in the scrap check on a
				// ship without a module.
				t.text = "old";
				// Both fields are found by reflection from the row name, so a name with no
				// matching pair of fields on the action throws here.
				a.GetType().GetField(n + goSuffix).SetValue(a, (FsmGameObject)t.gameObject);
				a.GetType().GetField(n + "Text").SetValue(a, (FsmObject)t);
				return t;
			}).ToArray();
		}

		[Fact]
		public void PlayerDataIsReadAndFormattedAndTheModuleRowsShowNonZeroEffectsAndYields() {
			// Tagged player data owned by me, which the GetPlayerData and GetPlayerDataItem
			// actions look up.
			var pd = new GameObject("Player data") { tag = "PlayerData" };
			pd.AddComponent<Ownership>().SetOwner(Owner.Me);
			var player = pd.AddComponent<PlayerData>();
			player.Credits = 100;
			var ship = Ship(Owner.Me);
			ship.starmapRadarRangeAdd = 12;
			ship.asteroidDeflectionPercentAdd = 25;
			var tank = Module(ship.transform, "Tank", ModuleData.Type.Container);
			tank.starmapSpeedAdd = 1.5f;
			var c = tank.gameObject.AddComponent<ContainerModule>();
			// 4 of 10 fuel is later read as the player's fuel and shown as "4 / 10" in the tank's
			// container row.
			c.MaxFuel = 10; c.Fuel = 4;
			var reactor = Module(ship.transform, "Reactor", ModuleData.Type.Reactor, ops: 2);
			reactor.turnedOn = false;
			// 0.5 fuel per second reads as 0.5 × 60 = 30.0 per minute, shown as "30.0" in the row
			// and "-30.0 fuel/minute" in the summary.
			reactor.gameObject.AddComponent<ResourceConsumer>().fuelConsumptionSpeed = 0.5f;
			reactor.gameObject.AddComponent<ReactorModule>().powerCapacity = 3;
			// The "ready points per reload" variable is added to the machine before
			// ReadyPointsPerReload is set to 120.
			reactor.Fsm.Variable(new FsmFloat("ready points per reload"));
			reactor.ReadyPointsPerReload = 120;
			// Only one of the two spots is filled; the operators row shows the spot count, 2, and
			// this crewmember gives the reload bonus that is compared below.
			reactor.operatorSpots[0].assignedCrewmember = Crew();
			// One tagged crewmember owned by me, which storeCrew counts as 1.
			var crew = new GameObject("Crew") { tag = "Crewmember" };
			crew.AddComponent<Ownership>().SetOwner(Owner.Me);
			crew.AddComponent<Crewmember>().type = Crewmember.Type.Regular;
			// Every store starts at -1, so a value an action never wrote stays -1 in the joined
			// string.
			var v = Enumerable.Range(0, 7).Select(i => new FsmInt { Value = -1 }).ToArray();
			// The first action reads on enter and every frame, the second only on exit, and the
			// third asks for enemy data, which does not exist.
			var f = Run(new[] { "leave" }, new GetPlayerData { storeHealth = v[0], storeShield = v[1], storeFuel = v[2], storeCrew = v[3], storeCredits = v[4], everyFrame = true },
				new GetPlayerData { onEnter = false, onExit = true, storeCredits = v[5] }, new GetPlayerData { ownership = Owner.Enemy, storeHealth = v[6] });
			// Expected values: hull 7, shield 0 because the ship has no shield, fuel 4 from the
			// tank, 1 crew, 100 credits; the on-exit and enemy stores are still -1.
			Assert.Equal("7 0 4 1 100 -1 -1", string.Join(" ", v.Select(i => i.Value)));
			ship.Health = 5;
			player.Credits = 90;
			Host.Step();
			f.SendEvent("leave");
			Assert.Equal("5 0 4 1 90 90 -1", string.Join(" ", v.Select(i => i.Value))); // read each frame, on exit; none for the enemy
			// With 150 seconds passed, the test expects the real-time item to read "2 minutes".
			player.realTimePassed = 150;
			// Runs one GetPlayerDataItem read and returns its formatted text, or "null" when none
			// was set. When the "no data" event fired, it is prefixed with "no data" and the
			// stored int.
			System.Func<Item, Owner, string> item = (it, owner) => {
				FsmInt iv = new FsmInt { Value = -1 }; FsmString sv = new FsmString();
				var m = Run(new[] { "no data" }, new GetPlayerDataItem { item = it, ownership = owner, onEnter = true, storeValue = iv, storeFloatValue = new FsmFloat(), storeFormattedText = sv, playerDataIsNullEvent = FsmEvent.GetFsmEvent("no data") });
				return (m.ActiveStateName == "no data" ? "no data " + iv.Value + " " : "") + (sv.Value ?? "null");
			};
			// Radar range 12 reads "12ru", deflection 25 reads "25%", and starmap speed 1.5 reads
			// "1.5". The item cast from 4 leaves the text null.
			Assert.Equal("12ru|25%|1.5|2 minutes|null", string.Join("|", new[] { Item.RadarRange, Item.AsteroidDeflChance, Item.StarmapSpeed_float, Item.RealTimePassed_float, (Item)4 }.Select(i => item(i, Owner.Me))));
			// The enemy has no player data, so the event fires, the int is set to 0 and the text
			// is not written.
			Assert.Equal("no data 0 null", item(Item.Fuel, Owner.Enemy));

			var rows = new GameObject("rows").transform;
			var target = new FsmGameObject { Value = reactor.gameObject };
			var summary = new FsmString { Value = "" };
			// The summary string and the rows under itemGroups are filled from the module held by
			// target, every frame.
			var a = new FillModuleEffectsInfoUI { gameObject = On(target),
				itemGroups = new FsmGameObject[] { rows.gameObject }, storeString = summary, everyFrame = true };
			var t = Rows(a, rows, "Go", "reactorPowerProd", "fuelCons", "moduleReloadTime", "operatorSpots", "powerCons", "fuelContCur", "organicsContCur").ToList();
			// The bonus text sits under the reload row and is inserted at index 3, so the list
			// follows the eight columns of the expected strings.
			t.Insert(3, C<Text>(t[2].transform, "bonus"));
			a.moduleReloadTimeBonus = t[3];
			Run(a);
			// The reactor shows power 3, fuel 30.0 and reload 60.0, with the operated time 120.0
			// shown as the difference +60.0. The container rows are hidden.
			Assert.Equal("3|30.0|60.0|+60.0|2|-|-|-", string.Join("|", t.Select(Shown)));
			Assert.Equal(Color.red, t[3].color); // a longer reload is worse
			Assert.Equal("Power capacity: 3\n-30.0 fuel/minute\nReload time: 60.0 (actual 120.0)\n2 operators", summary.Value);
			reactor.operatorSpots[0].assignedCrewmember = null;
			Host.Step();
			Assert.Equal("3|30.0|60.0|-|2|-|-|-", string.Join("|", t.Select(Shown))); // no operator skill: no actual time to compare
			// Retargeting to the tank hides every reactor row; only the fuel container row shows,
			// reading Fuel / MaxFuel.
			target.Value = tank.gameObject;
			Host.Step();
			Assert.Equal("-|-|-|-|-|-|4 / 10|-", string.Join("|", t.Select(Shown)));

			tank.scrapGetFuel = 3; tank.scrapGetMetals = 2;
			// Each call builds a fresh set of parentless texts with the "GO" suffix. It returns
			// the state the run ends in and the seven texts.
			System.Func<GameObject, string> scrap = go => {
				var s = new FillModuleScrapInfoUI { gameObject = On(go), noModule = FsmEvent.GetFsmEvent("none") };
				var texts = Rows(s, null, "GO", "getFuel", "getOrganics", "getExplosives", "getExotics", "getSynthetics", "getMetals", "getCredits");
				return Run(new[] { "none" }, s).ActiveStateName + " " + string.Join("|", texts.Select(Shown));
			};
			// The tank has a ModuleData, so no event fires; only the nonzero fuel (3) and metals
			// (2) rows show and the rest are hidden.
			Assert.Equal("Run 3|-|-|-|-|2|-", scrap(tank.gameObject));
			// The ship has no ModuleData, so noModule fires and no text is touched, leaving all
			// seven at "old".
			Assert.Equal("none old|old|old|old|old|old|old", scrap(ship.gameObject));
		}

		[Fact]
		public void CrewAndModuleGridsFillTheirSlotsAndCountTheRest() {
			var sm = SelectionManager();
			// W fills each slot's health text, head image and button as children, as the grid
			// actions expect.
			var items = new[] { W<MultipleCrewmemberInfoItem>(null, "slot"), W<MultipleCrewmemberInfoItem>(null, "slot") };
			var slots = new FsmArray { Values = items.Select(i => (object)i.gameObject).ToArray() };
			// Three crewmembers with health 8, 7 and 6, each with a head sprite and a body
			// renderer.
			var crew = Enumerable.Range(0, 3).Select(i => {
				var m = Crew();
				m.health = 8 - i;
				m.avatarHead = Sprite();
				m.bodySpriteRenderer = C<SpriteRenderer>(null, "body");
				return (object)m.gameObject;
			}).ToArray();
			var sel = new FsmArray { Values = crew };
			var extra = new FsmString();
			var extraText = C<Text>(null, "extra");
			// The Get action computes the text for the crew that do not fit; the Fill action
			// writes the slots and copies that text into extraText.
			Run(new GetMultipleCrewmemberInfo { selection = sel, uiCrewGridElements = slots, storeExtraStr = extra, everyFrame = true },
				new FillMultipleCrewmemberInfo { selection = sel, uiCrewGridElements = slots, extraStr = extraText, everyFrame = true });
			// Two slots take the first two crewmembers; the third does not fit and is counted in
			// the extra text.
			Assert.Equal("8/10 7/10 +1 crewmember selected", items[0].health.text + " " + items[1].health.text + " " + extra.Value);
			Assert.Equal(extra.Value, extraText.text);
			Assert.NotNull(items[1].head.sprite);
			// With one crewmember selected, the second slot is hidden and its head sprite cleared,
			// and the extra text empties.
			sel.Values = new[] { crew[2] };
			Host.Step();
			Assert.Equal("6/10", items[0].health.text);
			Assert.False(items[1].gameObject.activeSelf || items[1].head.sprite != null);
			Assert.Equal("", extra.Value + extraText.text);
			items[1].button.onClick.Invoke(); // a slot past the selection does nothing
			Assert.Equal("Idle", sm.ActiveStateName);
			// Clicking a filled slot selects the crewmember shown in it, here the only selected
			// one.
			items[0].button.onClick.Invoke();
			Assert.Equal("One", sm.ActiveStateName);
			Assert.Same(crew[2], Arg(sm));

			// Laser health 4 of 10 gives the cell's filled image 1 - 4/10 = 0.6, and its image and
			// hover script give the cell an icon and hover text.
			var laser = Module(null, "Laser", ModuleData.Type.Other);
			laser.health = 4;
			laser.image = Sprite();
			laser.gameObject.AddComponent<HoverableModule>();
			var box = Module(null, "Box", ModuleData.Type.Other);
			var grid = C<GridLayoutGroup>(null, "Grid");
			// The cell is made an asset so the grid action can instantiate copies of it.
			var cell = W<ModuleUIGridElement>(null, "Cell");
			cell.hoverable = cell.gameObject.AddComponent<HoverableUIModule>();
			Host.MakeAsset(cell.gameObject);
			// The null entry is skipped, so the box lands in cell 1.
			var modules = new FsmArray { Values = new object[] { laser.gameObject, null, box.gameObject } };
			// A 3 by 2 grid with addEmptyElements is padded with blank cells up to 6.
			Run(new ShowModulesInGrid { showGrid = true, gridWidth = 3, gridHeight = 2, dontUseGridWidthConstraint = false, moduleGOs = modules,
				uiGrid = grid.gameObject, uiGridElement = cell.gameObject, addEmptyElements = true, everyFrame = true });
			System.Func<int, ModuleUIGridElement> at = i => grid.transform.GetChild(i).GetComponent<ModuleUIGridElement>();
			Assert.Equal("3 6", grid.constraintCount + " " + grid.transform.childCount); // two modules, the null skipped, four blanks
			Assert.Same(box.gameObject, at(1).itemGo);
			Assert.Equal(0.6f, at(0).healthFilledImage.fillAmount, 3);
			// Only the laser has an image, so only cell 0 shows one, and no cell shows its text.
			Assert.True(at(0).image.enabled && !at(1).image.enabled && !at(2).image.enabled && !at(0).text.enabled);
			at(0).hoverable.UpdateHoverText();
			Assert.StartsWith("Laser\nHP: 4/10", at(0).hoverable.hoverText);
			// With one module left, the box moves to cell 0 and the grid is padded back to 6
			// cells.
			modules.Values = new object[] { box.gameObject };
			Host.Step();
			Assert.Same(box.gameObject, at(0).itemGo);
			Assert.Equal(6, grid.transform.childCount);
		}

		// A module slot of a ship (its placement named for the order), with a slot camera and maybe a module in it.
		static ModuleSlot Slot(Transform ship, string place, ModuleData module) {
			// Placement object under the ship, then the slot root, then the slot. A module given
			// here is parented to the root beside the slot.
			var root = C<ModuleSlotRoot>(C<RectTransform>(ship, place), "root");
			var slot = C<ModuleSlot>(root.transform, "slot");
			slot.tag = "Module slot";
			// The slot camera is parentless and inactive; the quick-select test expects it to be
			// turned on with its target texture shown by the item.
			slot.slotCamera = C<Camera>(null, "slot camera");
			slot.slotCamera.transform.rotation = Quaternion.Euler(0, 0, 30);
			slot.slotCamera.gameObject.SetActive(false);
			if (module != null) module.transform.SetParent(root.transform, false);
			return slot;
		}

		[Fact]
		public void TheQuickSelectBarListsMySlotsFollowsTheSelectionAndSelectsByHotkey() {
			IntviewCamera();
			var sm = SelectionManager();
			// A global "g selection" array, which the quick-select bar follows.
			var selection = FsmBuilder.Global(new FsmArray("g selection"));
			var ship = Ship(Owner.Me);
			// toHitPercentAdd of 30 shows as the laser's accuracy, "30%".
			ship.toHitPercentAdd = 30;
			var laser = Module(null, "Laser", ModuleData.Type.Weapon, ops: 1);
			laser.gameObject.AddComponent<WeaponModule>().attack = 4;
			var engine = Module(null, "Engine", ModuleData.Type.Engine);
			// Three slots A, B and C on my ship and one on an enemy ship. Only mine are listed,
			// numbered 1 to 3 in placement order, and C is empty.
			var engineSlot = Slot(ship.transform, "A", engine);
			Slot(ship.transform, "B", laser);
			Slot(ship.transform, "C", null);
			Slot(Ship(Owner.Enemy).transform, "0", null);
			var proto = W<QuickSelectItem>(null, "Item");
			Host.MakeAsset(proto.gameObject);
			// The bar is built inactive and enabled only after itemProto and itemContainer are
			// set, so the panel's Awake and OnEnable see both fields.
			var bar = new GameObject("Quick select");
			bar.SetActive(false);
			var panel = bar.AddComponent<QuickSelectPanel>();
			panel.itemProto = proto;
			panel.itemContainer = C<ToggleGroup>(bar.transform, "items");
			// allowSwitchOff lets every toggle be off when the selection matches no slot.
			panel.itemContainer.allowSwitchOff = true;
			bar.SetActive(true);
			Host.Step();
			var list = panel.itemContainer.transform;
			System.Func<int, QuickSelectItem> item = i => list.GetChild(i).GetComponent<QuickSelectItem>();
			Assert.Equal(3, list.childCount);
			Assert.Equal("1 Engine,2 Laser,3 -", string.Join(",", Enumerable.Range(0, 3).Select(i => item(i).slotNumberText.text + " " + (item(i).module == null ? "-" : item(i).module.displayName))));
			Assert.True(item(0).icons.activeSelf && !item(1).icons.activeSelf && !item(2).toggle.interactable);
			// The engine's slot camera is turned on and renders into the texture the first item
			// shows.
			Assert.True(engineSlot.slotCamera.gameObject.activeSelf && engineSlot.slotCamera.targetTexture == item(0).slotCameraImage.texture);
			var gun = item(1);
			// The weapon gets the weapon stats group; the engine gets the other-module group.
			Assert.True(gun.weaponStatsGroup.activeSelf && !gun.otherModuleStatsGroup.activeSelf && item(0).otherModuleStatsGroup.activeSelf);
			Assert.Equal("4 30% 0%", gun.dmgValue.text + " " + gun.accValue.text + " " + gun.critValue.text);
			Assert.True(gun.offlineIndicator.activeSelf && !gun.timeValue.gameObject.activeSelf); // no operator

			// Setting the global selection turns on the laser's toggle, and the test also expects
			// a select-one request for the laser.
			selection.Values = new object[] { laser.gameObject };
			Host.Step();
			Assert.True(gun.toggle.isOn && !item(0).toggle.isOn);
			Assert.Equal("One", sm.ActiveStateName);
			Assert.Same(laser.gameObject, Arg(sm));
			// Alpha1 is held for one frame, which selects slot 1, the engine, and moves the toggle
			// there.
			Host.SetKey(KeyCode.Alpha1, true);
			Host.Step();
			Host.SetKey(KeyCode.Alpha1, false);
			Assert.Same(engine.gameObject, Arg(sm));
			Assert.True(item(0).toggle.isOn && !gun.toggle.isOn);

			// The engine is destroyed and two frames are stepped; the bar still has three items,
			// and the first is now named "empty".
			Object.Destroy(engine.gameObject);
			Host.Step(2);
			Assert.Equal("3 empty", list.childCount + " " + list.GetChild(0).name);
		}

		[Fact]
		public void ShipHudAndModuleIconsBarsAndMarkersFollowHullCrewPowerAndReadiness() {
			// A camera tagged "UI Camera", for the HUD canvas to render into in ScreenSpaceCamera
			// mode.
			new GameObject("UI camera") { tag = "UI Camera" }.AddComponent<Camera>();
			var ship = Ship(Owner.Enemy);
			// The ship is rotated 90°; the HUD root and the module markers are expected to be
			// turned back to identity.
			ship.transform.rotation = Quaternion.Euler(0, 0, 90);
			// 2 shield points against the shield generator's maxShieldAdd of 3 give "2/3" and a
			// bar of 0.67; hull 7 of 10 gives 0.70.
			ship.shield = C<Shield>(ship.transform, "Shield");
			ship.shield.ShieldPoints = 2;
			Module(ship.transform, "Shield gen", ModuleData.Type.ShieldGen).maxShieldAdd = 3;
			var follow = C<RectTransform>(ship.transform, "HUD root");
			var hud = W<ShipStatusUI>(C<RectTransform>(follow, "HUD holder"), "HUD");
			hud.canvas = C<Canvas>(hud.transform, "canvas");
			var m = Module(ship.transform, "Gun", ModuleData.Type.Other, ops: 2);
			var ready = new FsmFloat("ready points");
			// The gun's "Loading" state holds the ready points and 10 points per reload, which the
			// readiness bar divides: 5 points later give an x scale of 0.5.
			m.Fsm.State("Loading").Variable(ready).Variable(new FsmFloat("ready points per reload") { Value = 10 });
			m.powerConsumed = 1;
			var icons = W<StatusIconsAndBar>(m.transform, "icons");
			var any = W<ModuleStatusVisualizer>(m.transform, "any");
			any.visualizeIf = ModuleStatusVisualizer.VisualizeIf.AnyConditionTrue;
			any.broken = any.notEnoughOperators = true;
			// The "all" visualizer lights its glow only while both its conditions, broken and not
			// powered, hold.
			var all = C<ModuleStatusVisualizer>(m.transform, "all");
			all.visualizeIf = ModuleStatusVisualizer.VisualizeIf.AllConditionsTrue;
			all.broken = all.notPowered = true;
			all.visualizingBeh = C<Image>(m.transform, "glow");
			var v = W<ModuleStatusVisualizers>(m.transform, "visualizers");
			// show, no crew, no power, no ammo, bar, warning, darken, broken, no crew, not full, no power, power on, off, glow; the one-line text
			System.Func<string> state = () => string.Concat(new[] { icons.gameObjectToShow, icons.lacksCrewIcon, icons.lacksPowerIcon, icons.lacksAmmoIcon, icons.bar.gameObject, any.visulizingGO,
				v.darken, v.broken, v.noCrew, v.noFullCrew, v.noPower, v.powerOn, v.turnedOff }.Select(g => g.activeSelf ? "1" : "0")) + (all.visualizingBeh.enabled ? "1" : "0") + (icons.oneline.enabled ? " " + icons.oneline.text : "");
			// One frame is stepped first, then the gun is put into Loading before the values are
			// read.
			Host.Step();
			m.Fsm.SetState("Loading");
			Assert.Equal(RenderMode.ScreenSpaceCamera, hud.canvas.renderMode);
			Assert.Equal("7/10 2/3 0.70 0.67", string.Format("{0} {1} {2:0.00} {3:0.00}", hud.health.text, hud.shield.text, hud.healthBar.fillAmount, hud.shieldBar.fillAmount));
			Assert.True(follow.rotation == Quaternion.identity && any.rootToRotate.rotation == Quaternion.identity && v.transform.rotation == Quaternion.identity);
			Assert.False(hud.canvas.gameObject.activeSelf || icons.gameObjectToShow.activeSelf); // neither outside the internal view
			IntviewCamera();
			Host.Step();
			Assert.True(hud.canvas.gameObject.activeSelf);
			// With no operator and no power: the icons show lacking crew and power; "any" shows
			// for too few operators; the darken, no crew and not full crew markers are on; the
			// glow is off.
			Assert.Equal("11101110110000", state());
			// At full health the health bar's y scale is 0, that is 1 - 10/10; at 4 of 10 it
			// becomes 0.6.
			Assert.Equal(new Vector3(1, 0, 1), v.healthBar.localScale);
			// One of two operators, power on, no shield and hull 12 above the maximum.
			m.operatorSpots[0].assignedCrewmember = Crew();
			m.IsPowered = true;
			ship.shield = null;
			ship.Health = 12;
			Host.Step();
			Assert.Equal("10001000010100 READY", state());
			// Without a shield, the shield text is empty (hence the double space) and its group is
			// hidden; hull 12 of 10 caps the bar at 1.
			Assert.Equal("12/10  1", hud.health.text + " " + hud.shield.text + " " + hud.healthBar.fillAmount);
			Assert.False(hud.shieldGroup.activeSelf);
			// Health 4, half ready, turned off and unpowered, with the ship handed to me.
			m.health = 4; ready.Value = 5; m.turnedOn = false; m.IsPowered = false;
			ship.GetComponent<Ownership>().SetOwner(Owner.Me);
			Host.Step();
			// Broken and not powered now both hold, so the glow lights; the turned-off marker is
			// on and the power-on marker is off.
			Assert.Equal("10101111010011", state());
			Assert.Equal(new Vector3(1, 0.6f, 1), v.healthBar.localScale);
			Assert.Equal(new Vector3(0.5f, 1, 1), v.readynessBar.localScale);
			Assert.False(hud.canvas.gameObject.activeSelf); // not for my own ship
		}

		[Fact]
		public void TheTooltipAndTheHoverBoxFollowTheMouseAndTheListsPanelFitsItsItems() {
			// A 1024 by 768 screen puts the canvas centre at (512, 384), which the expected local
			// positions subtract.
			Host.SetScreen(1024, 768);
			var canvas = G(null, "Canvas");
			canvas.tag = "Canvas root";
			canvas.AddComponent<Canvas>();
			// A tooltip prefab with a "text" variable, tagged and made an asset, which the UI skin
			// lends to TooltipPanel.
			var tipPrefab = FsmBuilder.Add(G(null, "Tooltip"), "Tooltip").State("Show").Variable(new FsmString("text"));
			tipPrefab.tag = "Tooltip";
			Host.MakeAsset(tipPrefab.gameObject);
			new GameObject("UI skin").AddComponent<UISkin>().tooltipPrefab = tipPrefab;
			var tip = new FsmString("tip") { Value = "Laser" };
			// The hover machine's Tip state runs TooltipPanel bound to tip; the "off" event leaves
			// that state.
			var f = FsmBuilder.Add(new GameObject("Hover"), "Hover").Variable(tip).State("Tip", new TooltipPanel { text = tip, updateUiEveryFrame = true }).State("Off").Transition("Tip", "off", "Off");
			Host.Step();
			// The tooltip appears under the canvas root as "Tooltip (auto)".
			var shown = canvas.transform.Find("Tooltip (auto)").GetComponent<PlayMakerFSM>();
			tip.Value = "Reactor";
			Host.Step();
			Assert.Equal("Reactor", shown.FsmVariables.GetFsmString("text").Value);
			f.SendEvent("off");
			Host.Step();
			// Leaving the Tip state destroys the tooltip, which Unity's == then reports as null.
			Assert.True(shown == null);

			var box = C<RectTransform>(canvas.transform, "box");
			var content = C<LayoutElement>(box, "content");
			((RectTransform)content.transform).sizeDelta = new Vector2(200, 100);
			var attack = C<RectTransform>(box, "attack");
			attack.gameObject.SetActive(false);
			Host.SetMousePosition(new Vector2(100, 700));
			// The box is sized to its content, placed with its top-left pivot at the cursor plus
			// (10, -20), and the content's layout element is turned off.
			Run(new PositionHoverBox { hoverBox = box, hoverContent = content, hoverOffset = new Vector2(10, 20), attackHoverBox = attack, everyFrame = true });
			Assert.Equal(new Vector2(200, 100), box.sizeDelta);
			Assert.Equal(new Vector2(0, 1), box.pivot);
			// Mouse (100, 700) plus offset (10, -20) is (110, 680), less the centre (512, 384).
			Assert.Equal(new Vector3(110 - 512, 680 - 384, 0), box.localPosition);
			Assert.False(content.enabled);
			attack.gameObject.SetActive(true);
			// At (900, 50) a 200 by 100 box would pass x 1024 and y 0, so it turns to pivot (1, 0)
			// and sits on the cursor without the offset; the content layout turns back on while
			// the attack box shows.
			Host.SetMousePosition(new Vector2(900, 50)); // past the right and bottom edges: the box turns to the other side of the cursor
			Host.Step();
			Assert.Equal(new Vector2(1, 0), box.pivot);
			Assert.Equal(new Vector3(900 - 512, 50 - 384, 0), box.localPosition);
			Assert.True(content.enabled);

			// W creates the combat, nukes, passive and hangars panels and panelRect as children.
			var lists = W<IntViewListsPanelUI>(null, "Lists");
			lists.tag = "Upgrade panel";
			foreach (var p in new[] { lists.combatPanel, lists.nukesPanel }) {
				((RectTransform)p.transform).anchoredPosition = new Vector2(0, -50);
				// Four items under combat and two under nukes, each panel anchored 50 down.
				for (int i = 0; i < (p == lists.combatPanel ? 4 : 2); i++) G(p.transform, "item");
			}
			// Each read steps one frame so the panel refits before its height is read.
			System.Func<float> height = () => { Host.Step(); return lists.panelRect.sizeDelta.y; };
			Assert.Equal(360f, height()); // 50 + 10 below, 3 items of 100
			lists.combatPanel.SetActive(false);
			// With combat hidden, the panel shrinks to 160.
			Assert.Equal(160f, height());
			lists.nukesPanel.SetActive(false); lists.passivePanel.SetActive(false); lists.hangarsPanel.SetActive(false);
			// With every panel hidden, only the 60 of offset and margin remains.
			Assert.Equal(60f, height());
		}

		[Fact]
		public void AnEnemyShipItemMinimizesToAnEvenHeightAndTakesOnItsColour() {
			// W fills the item's localOffset, health bar and ship name as children.
			var item = W<EnemyFleetPanelUI_ShipItem>(null, "Ship item");
			item.height = 143;
			// animDirection -1 closes the item; 30 frames let it finish.
			item.animDirection = -1;
			item.color = Color.red;
			Host.Step(30);
			var rt = (RectTransform)item.transform;
			// The item's own height stays at 143 while only localOffset moves.
			Assert.Equal(143f, rt.rect.height);
			Assert.Equal(0f, item.openness);
			// Closed, the offset's top edge sits at 86 - 143 = -57.
			Assert.Equal(86f - 143f, ((RectTransform)item.localOffset.transform).offsetMax.y);
			item.animDirection = 1;
			Host.Step(30);
			// Open, the offset reaches 144 - 143 = 1, the even height just above the odd 143.
			Assert.Equal(144f - 143f, ((RectTransform)item.localOffset.transform).offsetMax.y);
			Assert.Equal(Color.red, item.healthBar.color);
			Assert.Equal(Color.red, item.shipName.color);
		}
	}
}
