// Job 13, the shop: a station built in code sells resources, hull repair, modules and crew to the docked player ship; scrapping pays back.
using System.Linq;
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.Space;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SOLRETOR.Tests {
	/// <summary>
	/// Each test docks a player ship with Dock and builds a Shop with MakeShop. It then adds only
	/// the panel machines it needs and drives them through Host.Step, events and button clicks.
	/// </summary>
	public class ShopTests : GameTest {
		/// <summary>
		/// Used as the buyer in every shop action and as the owner of the player's data, ship and
		/// modules.
		/// </summary>
		const Ownership.Owner Me = Ownership.Owner.Me;
		PlayerData player;
		Ship ship;
		ContainerModule tank;
		/// <summary>
		/// sld, costInfo and amount are reassigned by whichever panel helper ran last. A test that
		/// builds several panels must copy the fuel panel's values out before building the next
		/// one.
		/// </summary>
		Slider sld;
		Text costInfo;
		FsmInt amount;

		// The globals the shop's parts read and write, as the project's globals asset holds them.
		public ShopTests() {
			// Select writes this global selection array, and the module and crew panels read it.
			FsmBuilder.Global(new FsmArray("g selection"));
			FsmBuilder.Global(new FsmGameObject("cmd target GO"));
		}

		/// <summary>
		/// Creates a new object named after the component type and returns the added component.
		/// </summary>
		static T Ui<T>() where T : Component { return new GameObject(typeof(T).Name).AddComponent<T>(); }

		static GameObject Child(string name, Transform parent, string tag = "Untagged") {
			var go = new GameObject(name) { tag = tag };
			// A null parent leaves the object at the scene root, which is how the prefab helpers
			// build their objects.
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		// A module as a prefab or scene holds it: its machine, full health, empty spot lists, owned by the player.
		static ModuleData Module(string name, Transform parent, ModuleData.Type type) {
			var go = Child(name, parent, "Module");
			go.AddComponent<PlayMakerFSM>();
			var m = go.AddComponent<ModuleData>();
			m.type = type;
			m.displayName = name;
			m.health = m.maxHealth = 20;
			// Both spot lists share one empty array.
			m.operatorSpots = m.repairSpots = new CrewAssignmentSpot[0];
			m.Ownership.SetOwner(Me);
			return m;
		}

		static ModuleData ModulePrefab(string name, int cost) {
			var m = Module(name, null, ModuleData.Type.Other);
			m.gameObject.AddComponent<BuyableModule>().costCreditsInShop = cost;
			// MakeAsset turns the object into a prefab that can sit in the shop's module pool.
			Host.MakeAsset(m.gameObject);
			return m;
		}

		static Crewmember CrewPrefab(string name, int cost) {
			var go = Child(name, null, "Crewmember");
			// Hiring sets this machine variable to the ship's "walk to" object;
			// HiredCrewBoardsAtTheDock reads it back.
			FsmBuilder.Add(go, "Crew").Variable(new FsmGameObject("initial move to target"));
			var c = go.AddComponent<Crewmember>();
			c.type = Crewmember.Type.Regular;
			c.displayName = name;
			c.bodySpriteRenderer = Child("body", go.transform).AddComponent<SpriteRenderer>();
			go.AddComponent<BuyableCrewmember>().costCreditsInShop = cost;
			Host.MakeAsset(go);
			return c;
		}

		// The player's data and docked ship, with a dock, a crew walk-to spot and a tank (fuel 200, organics and metals 100).
		void Dock(int credits, int fuel = 50, int hull = 10) {
			// The ship and player data are found by their tags. With hull at 10 and MaxHealthAdd
			// 10, the repair tests see a maximum of 10, so a hull of 4 leaves 6 HP to repair.
			player = new GameObject("Player data") { tag = "PlayerData" }.AddComponent<PlayerData>();
			player.Ownership.SetOwner(Me);
			player.Credits = credits;
			ship = new GameObject("Mothership") { tag = "IntViewShip" }.AddComponent<Ship>();
			ship.Ownership.SetOwner(Me);
			ship.Health = hull;
			ship.MaxHealthAdd = 10;
			// The shop finds these by tag: hired crew is parented to "dock" and sent to "walk to".
			Child("dock", ship.transform, "Mothership dock");
			Child("walk to", ship.transform, "Mothership crew default move to");
			tank = Module("Tank", ship.transform, ModuleData.Type.Container).gameObject.AddComponent<ContainerModule>();
			// Tank room is MaxFuel − Fuel, so 150 with the default fuel of 50.
			tank.MaxFuel = 200;
			tank.Fuel = fuel;
			tank.MaxOrganics = tank.MaxMetals = 100;
		}

		/// <summary>
		/// A w × h storage grid. A 1 × 1 hold takes a single module, which
		/// AFullStorageRefusesAModule fills in advance.
		/// </summary>
		StorageModule Hold(int w, int h) {
			var m = Module("Hold", ship.transform, ModuleData.Type.StorageContainer);
			var s = m.gameObject.AddComponent<StorageModule>();
			s.storage = Child("slots", m.transform).transform;
			s.gridWidth = w;
			s.gridHeight = h;
			return s;
		}

		/// <summary>
		/// Empty pools and two containers that receive the stocked items. The station flags stay
		/// off until a test sets them.
		/// </summary>
		static Shop MakeShop() {
			var shop = new GameObject("Station").AddComponent<Shop>();
			shop.crew = new Crewmember[0];
			shop.modules = new ModuleData[0];
			shop.buyableCrewContainer = Child("crew for sale", shop.transform).transform;
			shop.buyableModulesContainer = Child("modules for sale", shop.transform).transform;
			return shop;
		}

		// The fuel panel: the slider previews the amount, "confirm" pays it, "back" reopens the preview.
		PlayMakerFSM FuelPanel(Shop shop) {
			// A slider minimum of −1 makes negative positions sell and positive ones buy. Preview
			// stores the signed amount and Pay pays it and sends "paid"; the tests read the amount
			// through the machine variable of the same name.
			sld = Ui<Slider>();
			sld.minValue = -1;
			amount = new FsmInt("amount");
			// "back" is a global transition, so it returns to Preview from Done as well.
			return FsmBuilder.Add(shop.gameObject, "Resources")
				.State("Preview", new ShopResourceManager {
					buyer = Me, resource = ResourceTransactionMaker.Resource.Fuel, slider = sld, everyFrame = true,
					shipTankFillImage = Ui<Image>(), shipTankFillText = Ui<Text>(), shopTankFillImage = Ui<Image>(), shopTankFillText = Ui<Text>(),
					transactionCostInfo = costInfo = Ui<Text>(), shopResourceBuyCost = Ui<Text>(), shopResourceSellCost = Ui<Text>(),
					storeTransactionAmount = new FsmInt("amount") })
				.State("Pay", new ShopResourceDoTransaction {
					buyer = Me, resource = ResourceTransactionMaker.Resource.Fuel, transactionAmount = new FsmInt("amount"),
					completed = FsmEvent.GetFsmEvent("paid") })
				.State("Done")
				.Transition("Preview", "confirm", "Pay").Transition("Pay", "paid", "Done").GlobalTransition("back", "Preview")
				.Variable(amount);
		}

		PlayMakerFSM RepairPanel(Shop shop, out Button confirm, out GameObject warning, out Text cost) {
			sld = Ui<Slider>();
			amount = new FsmInt("repair");
			// Preview enables confirm and hides the warning only when the credits cover the
			// repair. Pay sends "refused" when they don't.
			return FsmBuilder.Add(shop.gameObject, "Repair")
				.State("Preview", new ShopRepairManager {
					buyer = Me, slider = sld, healthFillImage = Ui<Image>(), transactionCostInfo = cost = Ui<Text>(),
					transactionAmountInfo = costInfo = Ui<Text>(), warningIcon = warning = new GameObject("warning"),
					confirmButton = confirm = Ui<Button>(), storeRepairAmount = new FsmInt("repair"), everyFrame = true })
				.State("Pay", new ShopRepairDoTransaction {
					buyer = Me, repairAmount = new FsmInt("repair"), completed = FsmEvent.GetFsmEvent("paid"), failed = FsmEvent.GetFsmEvent("refused") })
				.State("Done").State("Refused")
				.Transition("Preview", "confirm", "Pay").Transition("Pay", "paid", "Done").Transition("Pay", "refused", "Refused")
				.Variable(amount);
		}

		// The module or crew tab: a grid of cells, the price, a warning and the buy button for the selected item.
		Button ItemsPanel(Shop shop, bool crew, out GameObject warning, out Text price, out Transform grid) {
			var cell = new GameObject("cell");
			if (crew) {
				var c = cell.AddComponent<CrewUIGridElement>();
				c.avatarBody = Child("body", cell.transform).AddComponent<Image>();
				c.avatarHead = Child("head", cell.transform).AddComponent<Image>();
			} else {
				var m = cell.AddComponent<ModuleUIGridElement>();
				m.image = Child("image", cell.transform).AddComponent<Image>();
				m.text = Child("text", cell.transform).AddComponent<Text>();
			}
			// The cell becomes the template for the grid's entries; the tests read its
			// ModuleUIGridElement back from the grid's children.
			Host.MakeAsset(cell);
			var buy = Ui<Button>();
			warning = new GameObject("warning");
			price = Ui<Text>();
			grid = new GameObject("grid").transform;
			// The crew tab uses ShopCrewManager with a hire button. The module tab uses
			// ShopItemManager, whose credit-change reason is "module bought".
			FsmBuilder.Add(shop.gameObject, crew ? "Crew" : "Modules").State("Open", crew
				? (FsmStateAction)new ShopCrewManager { buyer = Me, uiGridElement = cell, uiGrid = grid.gameObject, costWarning = warning, costValue = price, hireButton = buy }
				: new ShopItemManager { buyer = Me, uiGridElement = cell, uiGrid = grid.gameObject, costWarning = warning, costValue = price, buyButton = buy, buyResourceText = "module bought" });
			return buy;
		}

		static void Select(GameObject go) {
			// Replaces the whole selection with this one object.
			FsmVariables.GlobalVariables.GetFsmArray("g selection").Values = new object[] { go };
		}

		[Fact]
		public void ShopStocksItsPoolsAndShowsTheTabsItsStationOffers() {
			Dock(0);
			var pipe = Child("pipe", ship.transform, "Ship fuel connector");
			// The ship's fuel connector; the foreground's fuel arm is expected to move to this
			// position.
			pipe.transform.position = new Vector3(2, 3, 0);
			var shop = MakeShop();
			shop.repairStation = shop.crewStation = shop.moduleStation = true;
			shop.organicsStation = false;
			var crate = Module("Crate", null, ModuleData.Type.StorageContainer);
			crate.gameObject.AddComponent<StorageModule>();
			Host.MakeAsset(crate.gameObject);
			// The crate carries a StorageModule, so it must not be stocked.
			shop.modules = new[] { ModulePrefab("Laser", 100), ModulePrefab("Shield", 150), crate };
			// Taking 5 from this three-module pool still stocks each non-storage module once.
			shop.modulePoolTakeMin = shop.modulePoolTakeMax = 5;
			// A fee of 25 prices the modules at 100 + 25 = 125 and 150 + 25 = 175.
			shop.moduleCommissionFeeMin = shop.moduleCommissionFeeMax = 25;
			// 50% damage of 20 health leaves 10.
			shop.moduleDamagePercentMin = shop.moduleDamagePercentMax = 50;
			shop.crew = new[] { CrewPrefab("Ann", 80), CrewPrefab("Bob", 90) };
			var tabs = new[] { "any", "fuel", "organics", "exotics", "repair", "crew", "modules" }.Select(n => new GameObject(n)).ToArray();
			var organicsTab = tabs[2].AddComponent<Button>();
			var fg = new GameObject("foreground");
			// The foreground stays inactive while the activator is configured and is switched on
			// just before the first step.
			fg.SetActive(false);
			var shopFg = fg.AddComponent<ShopForeground>();
			shopFg.organicsGO = Child("tanks", fg.transform);
			shopFg.moduleGO = Child("crane", fg.transform);
			shopFg.fuelConnector = Child("fuel arm", fg.transform).transform;
			var panel = new FsmInt("panel");
			FsmBuilder.Add(shop.gameObject, "Tabs").State("Show", new ShopGameObjectActivator {
				anyResource = tabs[0], fuel = tabs[1], organics = tabs[2], exotics = tabs[3], repair = tabs[4], crew = tabs[5],
				modules = tabs[6], shopFg = fg, storeDefaultPanelIndex = new FsmInt("panel") }).Variable(panel);
			fg.SetActive(true);
			Host.Step();

			// Pools: every module once (the pool caps the count), the storage crate never; priced with the fee, half broken, packed, unowned.
			var modules = shop.buyableModulesContainer.Cast<Transform>().Select(t => t.GetComponent<BuyableModule>()).ToArray();
			Assert.Equal(new[] { "Laser", "Shield" }, modules.Select(b => b.GetComponent<ModuleData>().displayName).OrderBy(n => n));
			Assert.Equal(new[] { 125, 175 }, modules.Select(b => b.CostCredits).OrderBy(c => c));
			Assert.All(modules, b => {
				var m = b.GetComponent<ModuleData>();
				Assert.Equal(10, m.Health);
				Assert.True(m.IsPackedForStoring);
				Assert.Equal(Ownership.Owner.None, m.Ownership.GetOwner());
				Assert.True(shop.IsSellingModule(b));
			});
			// Take 0..0 hires the whole pool: inactive, unowned, no fee.
			var crew = shop.buyableCrewContainer.Cast<Transform>().Select(t => t.GetComponent<BuyableCrewmember>()).ToArray();
			Assert.Equal(new[] { 80, 90 }, crew.Select(c => c.CostCredits).OrderBy(c => c));
			Assert.All(crew, c => Assert.False(c.gameObject.activeSelf));
			Assert.All(crew, c => Assert.Equal(Ownership.Owner.None, c.GetComponent<Crewmember>().Ownership.GetOwner()));

			// Tabs: hidden when the station lacks them, a button tab only greyed out; the module tab opens first.
			Assert.Equal(new[] { true, true, true, false, true, true, true }, tabs.Select(t => t.activeSelf));
			Assert.False(organicsTab.interactable);
			Assert.Equal(3, panel.Value);
			Assert.False(shopFg.organicsGO.activeSelf);
			Assert.True(shopFg.moduleGO.activeSelf);
			Assert.Equal(new Vector3(2, 3, 0), shopFg.fuelConnector.position);
		}

		[Fact]
		public void FuelIsBoughtAndSoldAtTheShopsPrices() {
			Dock(300);
			var shop = MakeShop();
			var fsm = FuelPanel(shop);
			Host.Step();
			sld.value = 0.5f;
			Host.Step();
			// Room for 150 in the tank: half the slider is 75 at 3 credits.
			Assert.Equal(75, amount.Value);
			Assert.Equal("Buy 75 fuel\nfor 225 credits", costInfo.text);
			fsm.SendEvent("confirm");
			Assert.Equal("Done", fsm.ActiveStateName);
			// Credits 300 − 225 = 75; the shop's stock goes 500 − 75 = 425; the tank goes 50 + 75
			// = 125.
			Assert.Equal(new[] { 125, 75, 425 }, new[] { player.Fuel.Total, player.Credits, shop.fuelAvailable });
			Assert.Contains("buy", player.creditsChangeReasons);

			fsm.SendEvent("back");
			sld.value = -1;
			Host.Step();
			// Selling pays 2 credits a unit: 125 × 2 = 250, so credits become 75 + 250 = 325 and
			// the shop holds 425 + 125 = 550.
			Assert.Equal("Sell 125 fuel\nfor 250 credits", costInfo.text);
			fsm.SendEvent("confirm");
			Assert.Equal(new[] { 0, 325, 550 }, new[] { player.Fuel.Total, player.Credits, shop.fuelAvailable });
			// With nothing left to sell, the stored sell is walked down on re-entry and a second confirm pays nothing.
			fsm.SendEvent("back");
			fsm.SendEvent("confirm");
			Assert.Equal(new[] { 0, 325, 550 }, new[] { player.Fuel.Total, player.Credits, shop.fuelAvailable });

			// Re-entering the panel restores a stored buy the credits still pay; one they no longer pay is walked down.
			fsm.SendEvent("back");
			// The empty tank has 200 room, so 0.2 × 200 = 40.
			sld.value = 0.2f;
			Host.Step();
			fsm.SendEvent("back");
			Assert.Equal(40, amount.Value);
			player.Credits = 100;
			fsm.SendEvent("back");
			// 100 credits at 3 each buy 33 units for 99 credits.
			Assert.Equal(33, amount.Value);
		}

		[Fact]
		public void RepairRestoresHullForItsPrice() {
			Dock(300, hull: 4);
			var shop = MakeShop();
			shop.repairStation = true;
			Button confirm; GameObject warning; Text cost;
			var fsm = RepairPanel(shop, out confirm, out warning, out cost);
			Host.Step();
			// Hull 4 to a maximum of 10 is +6 HP. At 2 credits each that costs 12, leaving 300 −
			// 12 = 288.
			Assert.Equal(10, sld.maxValue);
			sld.value = 10;
			Host.Step();
			Assert.Equal("+6 HP", costInfo.text);
			Assert.Equal("12", cost.text);
			Assert.True(confirm.interactable);
			Assert.False(warning.activeSelf);
			fsm.SendEvent("confirm");
			Assert.Equal("Done", fsm.ActiveStateName);
			Assert.Equal(10, ship.Health);
			Assert.Equal(288, player.Credits);
			Assert.Contains("repair", player.creditsChangeReasons);
		}

		[Fact]
		public void ABoughtModuleGoesIntoTheShipsStorage() {
			Dock(300);
			var hold = Hold(3, 3);
			var shop = MakeShop();
			shop.moduleStation = true;
			shop.modules = new[] { ModulePrefab("Laser", 100) };
			shop.moduleCommissionFeeMin = shop.moduleCommissionFeeMax = 20;
			GameObject warning; Text price; Transform grid;
			var buy = ItemsPanel(shop, false, out warning, out price, out grid);
			Host.Step();
			// Each grid entry shows its module's display name.
			Assert.Equal("Laser", grid.GetChild(0).GetComponent<ModuleUIGridElement>().text.text);
			var laser = shop.buyableModulesContainer.GetChild(0).gameObject;
			Select(laser);
			Host.Step();
			// Base 100 plus the fee of 20 is 120, and 300 − 120 = 180 afterwards.
			Assert.Equal("120", price.text);
			Assert.True(buy.interactable);
			buy.onClick.Invoke();
			Host.Step();
			Assert.Equal(180, player.Credits);
			Assert.Contains("module bought", player.creditsChangeReasons);
			// The bought module moves into the hold's slot transform, becomes the player's, and
			// drops out of the shop's stock.
			Assert.Same(hold.storage, laser.transform.parent);
			Assert.Equal(new[] { laser.GetComponent<ModuleData>() }, hold.GetModulesInStorage());
			Assert.Equal(Me, laser.GetComponent<Ownership>().GetOwner());
			Assert.False(shop.IsSellingModule(laser.GetComponent<BuyableModule>()));
		}

		[Fact]
		public void HiredCrewBoardsAtTheDock() {
			Dock(300);
			var shop = MakeShop();
			shop.crewStation = true;
			shop.crew = new[] { CrewPrefab("Ann", 80) };
			GameObject warning; Text price; Transform grid;
			var hire = ItemsPanel(shop, true, out warning, out price, out grid);
			Host.Step();
			// One grid cell per crewmember in stock.
			Assert.Equal(1, grid.childCount);
			var ann = shop.buyableCrewContainer.GetChild(0).gameObject;
			Select(ann);
			Host.Step();
			Assert.Equal("80", price.text);
			hire.onClick.Invoke();
			Host.Step();
			Assert.Equal(220, player.Credits);
			Assert.Contains("crew hire", player.creditsChangeReasons);
			// Hiring activates the stock object, parents it to the dock, gives it to the player
			// and counts it in CrewCount.
			Assert.True(ann.activeSelf);
			Assert.Equal("dock", ann.transform.parent.name);
			Assert.Equal(Me, ann.GetComponent<Crewmember>().Ownership.GetOwner());
			Assert.Equal("walk to", ann.GetComponent<PlayMakerFSM>().FsmVariables.FindFsmGameObject("initial move to target").Value.name);
			Assert.Equal(1, player.CrewCount);
		}

		[Fact]
		public void ScrappingAModulePaysItsResourcesAndEmptiesItsContainer() {
			Dock(0, fuel: 10);
			var wreck = Module("Old tank", ship.transform, ModuleData.Type.Container);
			wreck.scrapGetFuel = 5;
			wreck.scrapGetMetals = 3;
			var inside = wreck.gameObject.AddComponent<ContainerModule>();
			inside.MaxOrganics = 50;
			inside.Organics = 20;
			var fsm = FsmBuilder.Add(new GameObject("Scrapper"), "Scrap")
				.State("Scrap", new DoScrap { goToScrap = wreck.gameObject, resourcesGoTo = Me, successEvent = FsmEvent.GetFsmEvent("scrapped") })
				.State("Scrapped").Transition("Scrap", "scrapped", "Scrapped");
			Host.Step();
			Assert.Equal("Scrapped", fsm.ActiveStateName);
			// Tank fuel 10 + 5 = 15 and metals 3. The scrapped container's 20 organics move into
			// the tank and leave it empty.
			Assert.Equal(new[] { 15, 20, 3, 0 }, new[] { tank.Fuel, tank.Organics, tank.Metals, inside.Organics });
			Assert.False(wreck.enabled);
			// The module is disabled at once; after 200 steps its object is destroyed.
			Host.Step(200);
			Assert.True(wreck == null);
		}

		[Fact]
		public void BuysThePlayerCannotPayAreRefused() {
			Dock(100, hull: 4);
			var shop = MakeShop();
			shop.repairStation = shop.moduleStation = shop.crewStation = true;
			shop.healthPointPrice = 20;
			// The laser at 150 and Ann at 120 both exceed the player's 100 credits.
			shop.modules = new[] { ModulePrefab("Laser", 150) };
			shop.moduleCommissionFeeMax = 0;
			shop.crew = new[] { CrewPrefab("Ann", 120) };
			var fuel = FuelPanel(shop);
			// Keep the fuel panel's slider and text, because RepairPanel reassigns sld and
			// costInfo.
			var slider = sld;
			var fuelCost = costInfo;
			Button confirm; GameObject repairWarning; Text repairCost;
			var repair = RepairPanel(shop, out confirm, out repairWarning, out repairCost);
			GameObject moduleWarning, crewWarning; Text price; Transform grid;
			var buy = ItemsPanel(shop, false, out moduleWarning, out price, out grid);
			var hire = ItemsPanel(shop, true, out crewWarning, out price, out grid);
			Host.Step();
			// Fuel slider at full; repair slider at its maximum of 10.
			slider.value = 1;
			sld.value = 10;
			var laser = shop.buyableModulesContainer.GetChild(0).gameObject;
			var ann = shop.buyableCrewContainer.GetChild(0).gameObject;

			// Fuel: the full slider (150) is walked back to what 100 credits buy.
			Select(laser);
			Host.Step();
			Assert.Equal("Buy 33 fuel\nfor 99 credits", fuelCost.text);
			// Repair: 6 HP for 120 is shown as refused, and refused when confirmed anyway.
			Assert.False(confirm.interactable);
			Assert.True(repairWarning.activeSelf);
			repair.SendEvent("confirm");
			Assert.Equal("Refused", repair.ActiveStateName);
			Assert.Equal(4, ship.Health);
			// Module and crew: the button is off and a click still buys nothing.
			Assert.False(buy.interactable);
			Assert.True(moduleWarning.activeSelf);
			buy.onClick.Invoke();
			Select(ann);
			Host.Step();
			Assert.False(hire.interactable);
			Assert.True(crewWarning.activeSelf);
			// Neither click spends credits or takes an item out of stock.
			hire.onClick.Invoke();
			Host.Step();
			Assert.Equal(100, player.Credits);
			Assert.True(shop.IsSellingModule(laser.GetComponent<Buyable>()));
			Assert.True(shop.IsSellingCrew(ann.GetComponent<Buyable>()));
		}

		[Fact]
		public void AFullStorageRefusesAModule() {
			Dock(300);
			var hold = Hold(1, 1);
			// Fills the only cell of the 1 × 1 hold.
			hold.AddToStorage(Module("Spare", null, ModuleData.Type.Other).gameObject);
			var shop = MakeShop();
			shop.moduleStation = true;
			shop.modules = new[] { ModulePrefab("Laser", 50) };
			GameObject warning; Text price; Transform grid;
			var buy = ItemsPanel(shop, false, out warning, out price, out grid);
			Host.Step();
			var laser = shop.buyableModulesContainer.GetChild(0).gameObject;
			Select(laser);
			Host.Step();
			Assert.False(buy.interactable);
			Assert.True(warning.activeSelf);
			buy.onClick.Invoke();
			Host.Step();
			Assert.Equal(300, player.Credits);
			// The laser stays in the shop's container.
			Assert.Same(shop.buyableModulesContainer, laser.transform.parent);
		}

		[Fact]
		public void TheShopSellsOnlyWhatItStocksAndHasRoomFor() {
			Dock(1000);
			var shop = MakeShop();
			// 40 in stock out of a capacity of 60 leaves room for 20 units bought from the player.
			shop.fuelAvailable = 40;
			shop.fuelCapacity = 60;
			shop.moduleStation = true;
			shop.modules = new[] { ModulePrefab("Laser", 50) };
			shop.moduleCommissionFeeMax = 0;
			Hold(3, 3);
			FuelPanel(shop);
			GameObject warning; Text price; Transform grid;
			var buy = ItemsPanel(shop, false, out warning, out price, out grid);
			Host.Step();
			// Fuel: buying stops at the shop's 40, selling at its 20 free units.
			sld.value = 1;
			Host.Step();
			Assert.Equal(40, amount.Value);
			sld.value = -1;
			Host.Step();
			Assert.Equal(-20, amount.Value);
			// A sold module leaves the stock: selecting it again buys nothing more.
			var laser = shop.buyableModulesContainer.GetChild(0).gameObject;
			Select(laser);
			Host.Step();
			buy.onClick.Invoke();
			Host.Step();
			buy.onClick.Invoke();
			Host.Step();
			// Only the first click buys: 1000 − 50 = 950, and the container is empty afterwards.
			Assert.Equal(950, player.Credits);
			Assert.Equal(0, shop.buyableModulesContainer.childCount);
		}
	}
}
