// Job 4, new game choices: the start screen's machine runs NewGamePanel, SectorSelection, MothershipSelection, PerksSelection, then ApplyPerkEffects.
using System.Linq;
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Owner = SOLRETOR.Ownership.Owner;

namespace SOLRETOR.Tests {
	/// <summary>
	/// Builds the start screen's actions with scene-like UI from the helpers below and drives them
	/// through button clicks, toggles and keys. The player and mothership fields are set only by
	/// Player.
	/// </summary>
	public class NewGameTests : GameTest {
		PlayerData player;
		Ship mothership;

		// Fills the action's unset UI fields as the scene does: an FsmObject with its ObjectType's component, an FsmGameObject with an object.
		static T Ui<T>(T action) where T : FsmStateAction {
			foreach (var f in typeof(T).GetFields()) {
				// Public fields that are already set are left alone; only null ones are filled.
				if (f.GetValue(action) != null) continue;
				// The ObjectType attribute names the component to add. An FsmObject field without
				// one, or naming a non-component type, stays null.
				var type = f.GetCustomAttributes(typeof(ObjectTypeAttribute), false).Cast<ObjectTypeAttribute>().Select(a => a.ObjectType).FirstOrDefault();
				if (f.FieldType == typeof(FsmObject) && type != null && typeof(Component).IsAssignableFrom(type))
					f.SetValue(action, new FsmObject { Value = new GameObject(f.Name).AddComponent(type) });
				else if (f.FieldType == typeof(FsmGameObject)) f.SetValue(action, new FsmGameObject { Value = new GameObject(f.Name) });
			}
			return action;
		}

		/// <summary>
		/// Casts the object an FsmObject holds, for reading the UI parts that Ui created.
		/// </summary>
		static T Of<T>(FsmObject o) where T : Object { return (T)o.Value; }

		/// <summary>
		/// Puts the action first so that tests can list the events after it.
		/// </summary>
		static PlayMakerFSM Run(FsmStateAction action, params string[] events) { return Run(events, action); }

		static MainQuest Quest() {
			var go = new GameObject("Main quest");
			var mq = go.AddComponent<MainQuest>();
			// Three sectors worth 2, 4 and 6 starting fate. Sectors past the completed count use
			// the locked entry, whose {0} takes the sector number, as in "Sector 2".
			mq.sectors = new[] { Sector("Inner rim", 2), Sector("Outer rim", 4), Sector("Core", 6) };
			mq.lockedSector = new MainQuest.SectorInfo { name = "Sector {0}", description = "Not yet reached", sprite = new Sprite() };
			Host.MakeAsset(go);
			return mq;
		}

		static MainQuest.SectorInfo Sector(string name, int fate) {
			return new MainQuest.SectorInfo { name = name, startFatePoints = fate, description = name + " text", sprite = new Sprite() };
		}

		static SectorSelection Sectors(int completed) {
			// The button prototype is inactive; a copy is made for each sector under the button
			// group.
			var proto = new GameObject("Sector button", typeof(Button), typeof(Text));
			proto.SetActive(false);
			return Ui(new SectorSelection { mainQuestPrefab = Quest(), completedSectorCount = completed,
				buttonGroup = new GameObject("Sectors").AddComponent<VerticalLayoutGroup>(), buttonProto = proto.GetComponent<Button>(),
				storeSectorNumber = new FsmInt("sector"), storeSectorFatePoints = new FsmInt("sector fate") });
		}

		/// <summary>
		/// Returns the i-th copied button, counting from 0, so index i is sector number i + 1.
		/// </summary>
		static Button SectorButton(SectorSelection s, int i) { return Of<VerticalLayoutGroup>(s.buttonGroup).transform.GetChild(i).GetComponent<Button>(); }

		static GameObject ShipPrefab(string name, bool unlocked, params Perk[] perks) {
			var go = new GameObject(name);
			var ship = go.AddComponent<Ship>();
			ship.displayName = name;
			ship.isUnlockedByDefault = unlocked;
			ship.unlockText = "Win once";
			// The "30" health text is shown colored in the ship details. unlockText is shown in
			// upper case while the ship is locked.
			ship.temporaryMenuData = new Ship.TempMenuData { health = "30" };
			go.AddComponent<ShipSpecificPerks>().perkPrefabs = perks;
			Host.MakeAsset(go);
			return go;
		}

		static MothershipSelection Ships(params GameObject[] ships) {
			return Ui(new MothershipSelection { ships = new FsmArray { Values = ships }, storeShip = new FsmGameObject("mothership"), shipChosenEvent = Ev("ship chosen") });
		}

		static Perk PerkPrefab(string name, int cost, int credits = 0, int fuel = 0) {
			var go = new GameObject(name);
			var p = go.AddComponent<Perk>();
			p.displayName = name; p.repCost = cost; p.addCredits = credits; p.addFuel = fuel;
			// Empty arrays mean a perk adds no crew, modules or replacements unless a test sets
			// them.
			p.extraCrew = new Perk.Pool[0]; p.extraModules = new Perk.Pool[0]; p.moduleReplacements = new Perk.ModuleReplacement[0];
			Host.MakeAsset(go);
			return p;
		}

		// The perk tile prototype: a toggle with its cost text, picture and hover.
		static PerkUIGridElement Tile() {
			var go = new GameObject("Perk tile");
			var t = go.AddComponent<PerkUIGridElement>();
			t.toggle = go.AddComponent<Toggle>();
			t.hoverableUI = go.AddComponent<HoverableUI>();
			t.repCost = new GameObject("Cost").AddComponent<Text>();
			t.image = new GameObject("Picture").AddComponent<Image>();
			t.repCost.transform.SetParent(go.transform); t.image.transform.SetParent(go.transform);
			// The tile prototype is inactive; the grid gets a copy for each perk.
			go.SetActive(false);
			return t;
		}

		static PerksSelection Perks(int fate, params Perk[] perks) {
			return Ui(new PerksSelection { sectorFate = new FsmInt("sector fate") { Value = fate }, chosenMothership = new FsmGameObject("mothership"),
				availablePerkPrefabs = new FsmArray { Values = perks.Select(p => (object)p.gameObject).ToArray() }, storeSelectedPerkPrefabs = new FsmArray("perks"),
				grid = new GameObject("Perk grid").AddComponent<GridLayoutGroup>(), gridItemProto = Tile(), finishedEvent = Ev("perks chosen") });
		}

		static PerkUIGridElement[] Tiles(PerksSelection s) { return Of<GridLayoutGroup>(s.grid).GetComponentsInChildren<PerkUIGridElement>(); }

		void Player() {
			var pd = new GameObject("Player data") { tag = "PlayerData" };
			pd.AddComponent<Ownership>().SetOwner(Owner.Me);
			player = pd.AddComponent<PlayerData>();
			var ship = new GameObject("Mothership") { tag = "IntViewShip" };
			ship.AddComponent<Ownership>().SetOwner(Owner.Me);
			mothership = ship.AddComponent<Ship>();
		}

		static GameObject CrewPrefab() {
			var go = new GameObject("Crewmember") { tag = "Crewmember" };
			go.AddComponent<Crewmember>();
			go.AddComponent<BuyableCrewmember>();
			Host.MakeAsset(go);
			return go;
		}

		[Fact]
		public void ChosenSectorShipAndPerksChangeThePlayer() {
			Player();
			var veteran = PerkPrefab("Veteran crew", 1);
			veteran.extraCrew = new[] { new Perk.Pool { prefabs = new[] { CrewPrefab() } } };
			// One completed sector leaves sectors 1 and 2 open.
			var sectors = Sectors(1);
			var perks = Perks(0, PerkPrefab("Trader", 3, credits: 100, fuel: 5));
			var fsm = FsmBuilder.Add(new GameObject("New game"), "New game")
				.State("Sector", sectors).State("Ship", Ships(ShipPrefab("Scout", true), ShipPrefab("Carrier", true, veteran)))
				.State("Perks", perks).State("Apply", new ApplyPerkEffects { perkPrefabs = new FsmArray("perks") })
				.Transition("Sector", "next", "Ship").Transition("Ship", "ship chosen", "Perks").Transition("Perks", "perks chosen", "Apply")
				.Variable(new FsmInt("sector")).Variable(new FsmInt("sector fate")).Variable(new FsmGameObject("mothership")).Variable(new FsmArray("perks"));
			Host.Step();
			// Button 1 is sector 2, whose 4 starting fate is stored in "sector fate".
			SectorButton(sectors, 1).onClick.Invoke();
			fsm.SendEvent("next");
			// Moves from Scout to Carrier, then chooses it, which fires "ship chosen".
			Of<Button>(((MothershipSelection)fsm.Fsm.GetState("Ship").Actions[0]).nextShipButton).onClick.Invoke();
			Of<Button>(((MothershipSelection)fsm.Fsm.GetState("Ship").Actions[0]).chooseShipButton).onClick.Invoke();
			Assert.Equal(4, fsm.FsmVariables.GetFsmInt("sector fate").Value);
			Assert.Equal("Carrier", fsm.FsmVariables.GetFsmGameObject("mothership").Value.name);
			// With every tile on, Trader at 3 and the Carrier's Veteran crew at 1 together cost 4,
			// the fate of sector 2, so the next button leads on to Apply.
			foreach (var t in Tiles(perks)) t.toggle.isOn = true;
			Of<Button>(perks.nextButton).onClick.Invoke();

			Assert.Equal("Apply", fsm.ActiveStateName);
			Assert.Equal(2, fsm.FsmVariables.GetFsmInt("sector").Value);
			// Trader's 100 credits and 5 fuel reach the player, and the Veteran crew member is
			// placed on the mothership, owned by the player.
			Assert.Equal(100, player.Credits);
			Assert.Equal(5, player.Fuel.Total);
			var crew = mothership.GetComponentInChildren<Crewmember>();
			Assert.Equal(Owner.Me, crew.Ownership.GetOwner());
		}

		[Theory]
		[InlineData(-1, true, false, false)]
		[InlineData(1, false, true, false)]
		public void SavedOverallStatePicksTheGroup(int state, bool inProgress, bool won, bool lost) {
			// A state of -1 saves nothing, which leaves the in-progress group shown; a saved 1
			// shows the won group.
			if (state >= 0) ES2.Save(state, "global.txt?tag=overall state");
			var a = new NewGamePanel { gameInProgressGroup = new GameObject("In progress"), gameWonGroup = new GameObject("Won"), gameLostGroup = new GameObject("Lost") };
			Run(a);
			Assert.Equal(new[] { inProgress, won, lost }, new[] { a.gameInProgressGroup.Value.activeSelf, a.gameWonGroup.Value.activeSelf, a.gameLostGroup.Value.activeSelf });
		}

		[Fact]
		public void LockedSectorCanBeViewedButNotGoneOnFrom() {
			// With no sector completed, only the first is open, and the others take their names
			// from the locked entry.
			var s = Sectors(0);
			Run(s);
			// Running the action stores sector 1 and its 2 fate at once.
			Assert.Equal(1, s.storeSectorNumber.Value);
			Assert.Equal(2, s.storeSectorFatePoints.Value);
			Assert.Equal(new[] { "Inner rim", "Sector 2", "Sector 3" }, Of<VerticalLayoutGroup>(s.buttonGroup).GetComponentsInChildren<Text>().Select(t => t.text));
			Assert.True(Of<Button>(s.nextButton).interactable);
			// A locked sector can still be picked to view it. Its locked name and description
			// show, the locked indicator comes on, next is disabled, and its number is still
			// stored.
			SectorButton(s, 2).onClick.Invoke();
			Assert.Equal("Sector 3", Of<Text>(s.name).text);
			Assert.Equal("Not yet reached", Of<Text>(s.description).text);
			Assert.True(s.lockedIndicator.Value.activeSelf);
			Assert.False(Of<Button>(s.nextButton).interactable);
			Assert.Equal(3, s.storeSectorNumber.Value);
		}

		[Fact]
		public void SectorChosenBeforeIsShownAgainWithItsButtonHighlighted() {
			var gvs = new GameObject("Global visual settings") { tag = "Global visual settings" }.AddComponent<GlobalVisualSettings>();
			gvs.uiColor = new Color(1, 0.5f, 0, 1);
			var s = Sectors(2);
			// A sector number stored from before is selected on entry instead of sector 1.
			s.storeSectorNumber.Value = 3;
			Run(s);
			Assert.Equal("Core", Of<Text>(s.name).text);
			Assert.True(Of<Button>(s.nextButton).interactable);
			// Unselected buttons get the UI color at half strength and half alpha: (1, 0.5, 0, 1)
			// × 0.5 = (0.5, 0.25, 0, 0.5). The selected button gets the full color.
			Assert.Equal(new Color(0.5f, 0.25f, 0, 0.5f), SectorButton(s, 0).GetComponent<Text>().color);
			Assert.Equal(gvs.uiColor, SectorButton(s, 2).GetComponent<Text>().color);
		}

		[Fact]
		public void ShipsAreBrowsedToTheEndsAndOnlyUnlockedOnesChosen() {
			var m = Ships(ShipPrefab("Scout", true), ShipPrefab("Carrier", false));
			var fsm = Run(m, "ship chosen");
			Button prev = Of<Button>(m.prevShipButton), next = Of<Button>(m.nextShipButton), choose = Of<Button>(m.chooseShipButton);
			// Rolling selection is off, so previous is disabled on the first ship.
			Assert.False(prev.interactable);
			Assert.True(choose.interactable);
			// A right arrow press, released on the next frame, moves one ship on as the next
			// button does.
			Host.SetKey(KeyCode.RightArrow, true); Host.Step();
			Host.SetKey(KeyCode.RightArrow, false); Host.Step();
			Assert.Equal("Carrier", m.storeShip.Value.name);
			Assert.Equal("Health: <color=#ffffffff>30</color>", Of<Text>(m.targetHealth).text);
			// At the last ship next is disabled. The Carrier is locked, so choose is disabled too,
			// and the locked indicator and text are shown.
			Assert.False(next.interactable);
			Assert.False(choose.interactable);
			Assert.True(m.shipLockedIndicator.Value.activeSelf);
			Assert.Equal("WIN ONCE", Of<Text>(m.shipLockedText).text);
			next.onClick.Invoke();
			Assert.Equal("Carrier", m.storeShip.Value.name);

			// Unlocking alone does not enable choose; moving away and back refreshes the shown
			// ship.
			Run(new UnlockShip { shipPrefab = m.storeShip.Value });
			prev.onClick.Invoke();
			next.onClick.Invoke();
			Assert.True(choose.interactable);
			choose.onClick.Invoke();
			// Choosing fires shipChosenEvent, bound to "ship chosen", and the machine moves to
			// that state.
			Assert.Equal("ship chosen", fsm.ActiveStateName);
		}

		[Fact]
		public void RollingSelectionWrapsAndAChosenShipIsShownFirst() {
			var ships = new[] { ShipPrefab("Scout", true), ShipPrefab("Carrier", true), ShipPrefab("Miner", true) };
			var m = Ships(ships);
			// With rolling selection on, next from the last ship wraps to the first, and previous
			// wraps back.
			m.rollingSelection = true;
			// A ship stored from before is shown first.
			m.storeShip.Value = ships[2];
			Run(m);
			Assert.Equal("Miner", Of<Text>(m.targetDisplayName).text);
			Assert.True(Of<Button>(m.nextShipButton).interactable);
			Of<Button>(m.nextShipButton).onClick.Invoke();
			Assert.Equal("Scout", m.storeShip.Value.name);
			Of<Button>(m.prevShipButton).onClick.Invoke();
			Assert.Equal("Miner", m.storeShip.Value.name);
		}

		[Fact]
		public void PerksOverTheFateBudgetCannotBeChosen() {
			var cheap = PerkPrefab("Cheap", 2, credits: 10);
			var dear = PerkPrefab("Dear", 4, credits: -5);
			// Fate 3 plus the previous run's 2 gives a budget of 5, so each perk, at 2, 4 and 3,
			// is affordable at first.
			var p = Perks(3, cheap, dear, PerkPrefab("Mid", 3));
			p.prevRunFate = 2;
			var fsm = Run(p, "perks chosen");
			var tiles = Tiles(p);
			Assert.Equal(new[] { true, true, true }, tiles.Select(t => t.toggle.interactable));
			Assert.Equal("5", Of<Text>(p.totalFateText).text);
			Assert.False(p.firstRunFateGo.Value.activeSelf);
			Assert.False(p.perkInfoGroup.Value.activeSelf);

			// After Cheap (2), the 3 left allow Mid (3) but not Dear (4).
			tiles[0].toggle.isOn = true;
			Assert.Equal(new[] { true, false, true }, tiles.Select(t => t.toggle.interactable));
			Assert.Equal("2", Of<Text>(p.selectedPerksTotalCost).text);
			Assert.Equal("+10 credits", Of<Text>(p.selectedItemEffects).text);
			// Setting the toggle in code gets past the disabled tile. The total of 6 exceeds the
			// budget of 5, so next is disabled and its click leaves the machine in its start
			// state.
			tiles[1].toggle.isOn = true;
			Assert.False(Of<Button>(p.nextButton).interactable);
			Of<Button>(p.nextButton).onClick.Invoke();
			Assert.Equal("Run", fsm.ActiveStateName);

			// Hovering a tile shows that perk's name and effects.
			tiles[1].hoverableUI.hover = true;
			Host.Step();
			Assert.Equal("Dear", Of<Text>(p.selectedItemName).text);
			Assert.Equal("-5 credits", Of<Text>(p.selectedItemEffects).text);
			Of<Button>(p.resetButton).onClick.Invoke();
			Assert.Equal(new[] { false, false, false }, tiles.Select(t => t.toggle.isOn));
			// Dear alone costs 4, within the budget of 5, so next fires the finished event and
			// stores only Dear's object.
			tiles[1].toggle.isOn = true;
			Of<Button>(p.nextButton).onClick.Invoke();
			Assert.Equal("perks chosen", fsm.ActiveStateName);
			Assert.Equal(new object[] { dear.gameObject }, p.storeSelectedPerkPrefabs.Values);
		}

		[Fact]
		public void PerksNeedPlayerDataAndSkipEmptyEntries() {
			var perk = PerkPrefab("Trader", 1, credits: 50);
			// With no PlayerData object present, the action fires noPlayerDataEvent.
			var a = new ApplyPerkEffects { perkPrefabs = new FsmArray { Values = new object[] { perk.gameObject } }, noPlayerDataEvent = Ev("no player") };
			Assert.Equal("no player", Run(a, "no player").ActiveStateName);
			Player();
			// The null entry and the object without a Perk are skipped. The one perk adds 50
			// credits with the reason "perk".
			Run(new ApplyPerkEffects { perkPrefabs = new FsmArray { Values = new object[] { null, new GameObject("Not a perk"), perk.gameObject } } });
			Assert.Equal(50, player.Credits);
			Assert.Equal(new[] { "perk" }, player.creditsChangeReasons);
		}

		[Fact]
		public void RandomizedPerkRollsEachResourceFromItsDistribution() {
			Player();
			var perk = PerkPrefab("Gamble", 1, credits: 1000);
			// With the randomizer on, rolled amounts replace the fixed ones. The fixed 1000
			// credits give way to a roll of 0, which changes nothing and records no reason.
			perk.useRandomizer = true;
			perk.randomizerMenuStrings = new[] { "Random credits", "Random metals" };
			// Min equal to max makes a roll that can only return v.
			ProbabilityDistribution Fixed(float v) { return new ProbabilityDistribution { minValue = v, maxValue = v }; }
			perk.randomizerResources = new Perk.Randomizer { credits = Fixed(0), fuel = Fixed(7), organics = Fixed(0), explosives = Fixed(3.5f), exotics = Fixed(0), synthetics = Fixed(0),
				metals = new ProbabilityDistribution { type = ProbabilityDistribution.Type.Buckets, buckets = new[] { new ProbabilityDistribution.Bucket { minValue = 12, maxValue = 12 } } } };
			Run(new ApplyPerkEffects { perkPrefabs = new FsmArray { Values = new object[] { perk.gameObject } } });
			Assert.Equal(0, player.Credits);
			Assert.Empty(player.creditsChangeReasons);
			Assert.Equal(7, player.Fuel.Total);
			// The fixed 3.5 explosives come out as 4.
			Assert.Equal(4, player.Explosives.Total);
			Assert.Equal(12, player.Metals.Total);
			// With the randomizer on, the effects text is the menu strings joined by newlines.
			Assert.Equal("Random credits\nRandom metals", perk.BuildEffects());
		}

		/// <summary>
		/// With a parent the module goes under it; without one it is registered with Host.MakeAsset
		/// to serve as a prefab. Operator and repair spots share one empty array.
		/// </summary>
		static ModuleData Module(string name, ModuleData.Type type, Transform parent = null) {
			var go = new GameObject(name) { tag = "Module" };
			go.AddComponent<PlayMakerFSM>();
			go.AddComponent<Ownership>().SetOwner(Owner.Inherit);
			var m = go.AddComponent<ModuleData>();
			m.type = type;
			m.operatorSpots = m.repairSpots = new CrewAssignmentSpot[0];
			if (parent != null) go.transform.SetParent(parent, false); else Host.MakeAsset(go);
			return m;
		}

		[Fact]
		public void PerkModulesReplaceShipModulesAndGoIntoCargo() {
			Player();
			ModuleData laser = Module("Laser", ModuleData.Type.Weapon), railgun = Module("Railgun", ModuleData.Type.Weapon), tank = Module("Tank", ModuleData.Type.Container);
			// A disabled AddModulesToShip holds the modules still waiting to be added.
			var pending = mothership.gameObject.AddComponent<AddModulesToShip>();
			pending.enabled = false;
			pending.modulePrefabs = new System.Collections.Generic.List<ModuleData> { tank, laser };
			// A slot root holds an Instantiate whose prefab is the laser.
			var root = new GameObject("Weapon slot root") { tag = "Module slot root" };
			root.transform.SetParent(mothership.transform, false);
			var slot = new GameObject("module").AddComponent<Instantiate>();
			slot.transform.SetParent(root.transform, false);
			slot.prefab = laser.gameObject;
			var perk = PerkPrefab("Refit", 1);
			perk.moduleReplacements = new[] { new Perk.ModuleReplacement { oldModulePrefab = laser, newModule = new Perk.Pool { prefabs = new[] { railgun.gameObject } } } };
			// The first pool is empty; the second adds a tank.
			perk.extraModules = new[] { new Perk.Pool(), new Perk.Pool { prefabs = new[] { tank.gameObject } } };
			Host.Step();
			Run(new ApplyPerkEffects { perkPrefabs = new FsmArray { Values = new object[] { perk.gameObject } } });
			// The pending laser is replaced by the railgun in place; the extra tank is not added
			// to the pending list.
			Assert.Equal(new[] { tank, railgun }, pending.modulePrefabs);
			// The slot now holds a railgun clone instead of the laser.
			Assert.Equal(new[] { "Railgun(Clone)" }, slot.GetComponentsInChildren<ModuleData>().Select(m => m.name));
			// With no storage module on the ship, no module ends up packed.
			Assert.Empty(mothership.GetComponentsInChildren<ModuleData>().Where(m => m.IsPackedForStoring));

			// A storage container under the mothership; applying the perk again now packs the
			// extra tank into its storage.
			var cargo = Module("Cargo", ModuleData.Type.StorageContainer, mothership.transform).gameObject.AddComponent<StorageModule>();
			cargo.storage = new GameObject("storage").transform;
			cargo.storage.SetParent(cargo.transform, false);
			Host.Step();
			Run(new ApplyPerkEffects { perkPrefabs = new FsmArray { Values = new object[] { perk.gameObject } } });
			var stored = cargo.GetModulesInStorage().Single();
			Assert.Equal("Tank(Clone)", stored.name);
			Assert.True(stored.IsPackedForStoring);
		}

		[Theory]
		[InlineData(ProbabilityDistribution.Type.RandomRange)]
		[InlineData(ProbabilityDistribution.Type.Buckets)]
		public void RollsStayWithinTheDistributionsRange(ProbabilityDistribution.Type type) {
			// Both distribution types get the same 2 to 5 range: the min and max fields, and two
			// buckets spanning 2–3 and 4–5.
			var d = new ProbabilityDistribution { type = type, minValue = 2, maxValue = 5,
				buckets = new[] { new ProbabilityDistribution.Bucket { minValue = 2, maxValue = 3 }, new ProbabilityDistribution.Bucket { minValue = 4, maxValue = 5, likelyhood = 0.5f } } };
			Assert.Equal(2f, d.MinRandomValue);
			Assert.Equal(5f, d.MaxRandomValue);
			// All 200 rolls stay within 2 to 5.
			for (int i = 0; i < 200; i++) Assert.InRange(d.GetRandomFloat(), 2f, 5f);
			if (type == ProbabilityDistribution.Type.Buckets) {
				// A bucket distribution with no buckets throws ProbabilityDistributionException.
				d.buckets = new ProbabilityDistribution.Bucket[0];
				Assert.Throws<ProbabilityDistributionException>(() => d.GetRandomFloat());
			}
		}
	}
}
