// Job 17, HUD and info panels: the player panel, module and crew info, status and time controls show the values of a ship built in code.
using System.Linq;
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.UI;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Owner = SOLRETOR.Ownership.Owner;

namespace SOLRETOR.Tests {
	/// <summary>
	/// Each test builds its scene in code with the helpers below and runs frames with Host.Step so
	/// the components refresh. It then checks the texts, bars, hovers and FSM variables those
	/// components fill in. The player and ship fields are set only by MakeShip. Module parents its
	/// object under ship.transform and throws on a null ship, so MakeShip has to run first.
	/// </summary>
	public class HudTests : GameTest {
		PlayerData player;
		Ship ship;

		/// <summary>
		/// Builds two objects, the player data and the ship, each owned by Owner.Me and tagged so
		/// components can find them. Health defaults to 7. The first test expects it shown against
		/// a max of 10: "7 / 10", a 0.7 bar fill and seven full hull pieces out of ten.
		/// </summary>
		void MakeShip(int health = 7) {
			var pd = new GameObject("Player data") { tag = "PlayerData" };
			pd.AddComponent<Ownership>().SetOwner(Owner.Me);
			player = pd.AddComponent<PlayerData>();
			var go = new GameObject("Ship") { tag = "IntViewShip" };
			go.AddComponent<Ownership>().SetOwner(Owner.Me);
			ship = go.AddComponent<Ship>();
			ship.Health = health;
			go.AddComponent<PowerDistributor>();
			// The shield sits under the ship with no generator module behind it. The panel is
			// expected to show it as "0 / 0" with the "No shield modules" hover until a ShieldGen
			// module is added.
			ship.shield = new GameObject("Shield").AddComponent<Shield>();
			ship.shield.transform.SetParent(go.transform, false);
		}

		/// <summary>
		/// Builds a module under the ship that takes its owner from its parent (Owner.Inherit),
		/// with health and max health both 10 and ops empty operator spots. Repair spots are an
		/// empty array rather than null. The operator spot count feeds the info and status texts:
		/// one spot gives "1 operators" and, while nobody fills it, the status "Lacks: crew".
		/// </summary>
		ModuleData Module(string name, ModuleData.Type type, int ops = 0) {
			var go = new GameObject(name) { tag = "Module" };
			go.transform.SetParent(ship.transform, false);
			go.AddComponent<PlayMakerFSM>();
			go.AddComponent<Ownership>().SetOwner(Owner.Inherit);
			var m = go.AddComponent<ModuleData>();
			m.type = type;
			m.displayName = name;
			m.health = m.maxHealth = 10;
			// Each operator spot is a new object of its own, not parented to the module; ops 0
			// gives an empty array.
			m.operatorSpots = Enumerable.Range(0, ops).Select(i => new GameObject("op spot").AddComponent<CrewAssignmentSpot>()).ToArray();
			m.repairSpots = new CrewAssignmentSpot[0];
			return m;
		}

		/// <summary>
		/// Builds a reactor with one operator spot. A fuel consumption speed of 0.5 appears in the
		/// info needs as "-30.0 fuel/minute" (0.5 × 60), and the power capacity of 3 appears as
		/// "Power capacity: 3".
		/// </summary>
		ModuleData Reactor() {
			var m = Module("Reactor", ModuleData.Type.Reactor, ops: 1);
			m.gameObject.AddComponent<ResourceConsumer>().fuelConsumptionSpeed = 0.5f;
			m.gameObject.AddComponent<ReactorModule>().powerCapacity = 3;
			return m;
		}

		/// <summary>
		/// Makes a loose crew member with the given owner. The panel counts only the player's own,
		/// so two Owner.Me and one Owner.Enemy show as "2".
		/// </summary>
		static Crewmember Crew(Owner owner) {
			var go = new GameObject("Crew") { tag = "Crewmember" };
			go.AddComponent<Ownership>().SetOwner(owner);
			var c = go.AddComponent<Crewmember>();
			c.type = Crewmember.Type.Regular;
			return c;
		}

		/// <summary>
		/// Creating the object with a RectTransform makes it a UI element. SetParent with
		/// worldPositionStays false keeps its local layout values.
		/// </summary>
		static Text Text(string name, Transform parent = null) {
			var t = new GameObject(name, typeof(RectTransform)).AddComponent<Text>();
			if (parent != null) t.transform.SetParent(parent, false);
			return t;
		}

		// The panel as the HUD prefab holds it, under a canvas: texts, bars, rising-text spots and the hull pieces (a template slot, then pieces of an empty and a full look).
		PlayerPanelUI Panel() {
			var canvas = new GameObject("Canvas", typeof(RectTransform)) { tag = "Canvas root" }.transform;
			canvas.gameObject.AddComponent<Canvas>();
			var p = new GameObject("Player panel", typeof(RectTransform)) { tag = "Player panel" }.AddComponent<PlayerPanelUI>();
			p.transform.SetParent(canvas, false);
			p.showFor = Owner.Me;
			p.crew = Text("crew", p.transform); p.credits = Text("credits", p.transform); p.repPoints = Text("rep", p.transform);
			p.health = Text("health", p.transform); p.shield = Text("shield", p.transform); p.power = Text("power", p.transform);
			p.fuel = Text("fuel", p.transform); p.organics = Text("organics", p.transform); p.explosives = Text("explosives", p.transform);
			p.exotics = Text("exotics", p.transform); p.synthetics = Text("synthetics", p.transform); p.metals = Text("metals", p.transform);
			p.healthBar = new GameObject("hull bar", typeof(RectTransform)).AddComponent<Image>();
			p.creditsChangeShowPos = new GameObject("credits change", typeof(RectTransform));
			p.creditsChangeShowPos.transform.SetParent(p.transform, false);
			// The hull and crew change spots are the same object as the credits one, so every
			// rising text lands under creditsChangeShowPos, which the first test checks.
			p.healthChangeShowPos = p.crewChangeShowPos = p.creditsChangeShowPos;
			p.shieldDetailsHover = new GameObject("shield hover").AddComponent<HoverableUI>();
			p.healthPiecesContainer = new GameObject("hull pieces", typeof(RectTransform)).transform;
			// This template is child 0 of the container, so the piece count is childCount − 1 and
			// FullPieces starts at index 1.
			new GameObject("template").transform.SetParent(p.healthPiecesContainer, false);
			p.healthPiecePrototype = new GameObject("piece").transform;
			// Each piece holds child 0 "empty" and child 1 "full". The full child starts inactive;
			// FullPieces reads its active flag to count filled pieces.
			new GameObject("empty").transform.SetParent(p.healthPiecePrototype, false);
			var full = new GameObject("full");
			full.transform.SetParent(p.healthPiecePrototype, false);
			full.SetActive(false);
			p.healthPiecePrototype.gameObject.SetActive(false);
			return p;
		}

		/// <summary>
		/// Counts the pieces after the template whose "full" child is active; with 10 pieces and
		/// health 7 the result is 7.
		/// </summary>
		static int FullPieces(PlayerPanelUI p) {
			return Enumerable.Range(1, p.healthPiecesContainer.childCount - 1).Count(i => p.healthPiecesContainer.GetChild(i).GetChild(1).gameObject.activeSelf);
		}

		// A machine whose start state runs the actions; each event leads to a state of its name.

		[Fact]
		public void ThePlayerPanelShowsTheShipAndAModuleInfoTellsAReactor() {
			MakeShip();
			player.Credits = 100;
			Crew(Owner.Me); Crew(Owner.Me); Crew(Owner.Enemy);
			var reactor = Reactor();
			var panel = Panel();
			Host.Step();
			Assert.Equal("2", panel.crew.text);
			Assert.Equal("100", panel.credits.text);
			Assert.Equal("10", panel.repPoints.text);
			Assert.Equal("7 / 10", panel.health.text);
			Assert.Equal(0.7f, panel.healthBar.fillAmount, 3);
			Assert.Equal("0 / 0", panel.shield.text);
			Assert.Equal("No shield modules", panel.shieldDetailsHover.hoverText);
			Assert.Equal(10, panel.healthPiecesContainer.childCount - 1);
			Assert.Equal(7, FullPieces(panel));
			// The first fill sets the shown values without treating them as a change, so no rising
			// text appears yet.
			Assert.Empty(Object.FindObjectsOfType<RisingText>());

			// Two identical reasons for the single +30 change are expected to come out once, as "
			// sold". The reason list is emptied after it is shown.
			player.creditsChangeReasons.Add("sold");
			player.creditsChangeReasons.Add("sold");
			player.Credits = 130;
			Host.Step();
			Assert.Equal("130", panel.credits.text);
			var rising = Object.FindObjectsOfType<RisingText>().Single();
			Assert.Same(panel.creditsChangeShowPos.transform, rising.transform.parent);
			// 130 − 100 = 30 is written with a plus sign and in green because the credits went up.
			Assert.Equal(" <size=10>+30 sold</size>", rising.GetComponent<Text>().text);
			Assert.Equal(Color.green, rising.GetComponent<Text>().color);
			Assert.Empty(player.creditsChangeReasons);
			// After 30 frames the text has risen past local y 1 and faded below 0.6 alpha. After
			// 35 more frames, 65 in all, it is gone.
			Host.Step(30);
			Assert.True(rising.transform.localPosition.y > 1);
			Assert.True(rising.GetComponent<Text>().color.a < 0.6f);
			Host.Step(35);
			Assert.Empty(Object.FindObjectsOfType<RisingText>());

			var name = new FsmString("name");
			var effects = new FsmString("effects");
			var needs = new FsmString("needs");
			var hp = new FsmString("hp");
			// The module info action writes into the four FSM strings bound as machine variables,
			// reading the reactor object named in the FsmOwnerDefault.
			var f = FsmBuilder.Add(new GameObject("Module info"), "Info").Variable(name).Variable(effects).Variable(needs).Variable(hp)
				.State("Show", new GetModuleInfo { gameObject = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = reactor.gameObject },
					storeDisplayName = name, storeEffectsString = effects, storeRequirementsString = needs, storeHealthString = hp });
			Host.Step();
			Assert.Equal("Reactor", name.Value);
			Assert.Equal("Power capacity: 3", effects.Value);
			Assert.Equal("1 operators\n-30.0 fuel/minute", needs.Value);
			Assert.Equal("10/10", hp.Value);
		}
		/// <summary>
		/// Each row builds one module kind and checks both strings. "oneLine" falls to the default
		/// engine branch and is the only row that asks for the single-line form: items joined with
		/// ", ", and every item after the first starting in lower case.
		/// </summary>
		[Theory]
		[InlineData("medbay", "Heals crewmembers\n2 crew spots\nCrew HP regen per second: 0.3", "1 HP takes 3 organics")]
		[InlineData("engine", "Required for moving\nMax HP: +5\nStarmap speed: +1.5", "2 power (priority 1)\n1 operators")]
		[InlineData("tank", "Max fuel: +50\nMax metals: +20", "none")]
		[InlineData("plain", "none", "none")]
		[InlineData("oneLine", "Required for moving, max HP: +5, starmap speed: +1.5", "2 power (priority 1), 1 operators")]
		public void ModuleInfoListsTheEffectsAndNeedsOfEachKind(string kind, string effects, string needs) {
			MakeShip();
			ModuleData m;
			switch (kind) {
				// 4 seconds per HP is 0.25 HP a second, which the effects text shows at one
				// decimal as 0.3. The two spots appear as crew spots, and the needs list no
				// operators.
				case "medbay":
					m = Module("Medbay", ModuleData.Type.Medbay, ops: 2);
					var med = m.gameObject.AddComponent<MedbayModule>();
					med.secondsPerHp = 4; med.organicsPerHp = 3;
					break;
				case "tank":
					m = Module("Tank", ModuleData.Type.Container);
					var c = m.gameObject.AddComponent<ContainerModule>();
					c.MaxFuel = 50; c.MaxMetals = 20;
					break;
				// With no kind-specific component, both the effects and the needs read "none".
				case "plain": m = Module("Box", ModuleData.Type.Other); break;
				default:
					// The Engine type gives "Required for moving". maxHealthAdd and
					// starmapSpeedAdd become the +5 and +1.5 effects; powerConsumed and
					// powerPriority become the "2 power (priority 1)" need.
					m = Module("Engine", ModuleData.Type.Engine, ops: 1);
					m.powerConsumed = 2; m.powerPriority = 1; m.maxHealthAdd = 5; m.starmapSpeedAdd = 1.5f;
					break;
			}
			// Both builders are static and take the module directly, so no frame step is needed.
			Assert.Equal(effects, GetModuleInfo.BuildEffectString(m, kind == "oneLine"));
			Assert.Equal(needs, GetModuleInfo.BuildRequirementsString(m, kind == "oneLine"));
		}

		[Fact]
		public void ModuleStatusTellsWhetherItWorksAndAMissingModuleIsReported() {
			MakeShip();
			var reactor = Reactor();
			var tank = Module("Tank", ModuleData.Type.Container).gameObject.AddComponent<ContainerModule>();
			tank.MaxFuel = 10; tank.Fuel = 5;
			// With this global set, every status below reports can-scrap as False.
			FsmBuilder.Global(new FsmBool("g scrap disabled") { Value = true });
			// Runs GetModuleStatus on the given object in a machine whose "on", "off" and "none"
			// events each lead to a state of that name. It returns the state reached, then the
			// healthy flag, the can-scrap flag and the status text with rich-text tags removed and
			// trimmed. After "none" it returns only the state name.
			System.Func<GameObject, string> status = go => {
				var working = new FsmBool(); var scrap = new FsmBool(); var text = new FsmString();
				var f = Run(new[] { "on", "off", "none" }, new GetModuleStatus { gameObject = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = go },
					storeHealthy = working, storeCanScrap = scrap, storeStatusString = text,
					operationalEvent = FsmEvent.GetFsmEvent("on"), notOperationalEvent = FsmEvent.GetFsmEvent("off"), noModuleDataEvent = FsmEvent.GetFsmEvent("none") });
				return f.ActiveStateName + (f.ActiveStateName == "none" ? "" : " " + working.Value + " " + scrap.Value + " " + System.Text.RegularExpressions.Regex.Replace(text.Value, "<[^>]+>", "").Trim());
			};
			// The reactor has full health but nobody on its single operator spot, so it is healthy
			// yet not operational.
			Assert.Equal("off True False Lacks: crew", status(reactor.gameObject));
			var op = new GameObject("Operator").AddComponent<Crewmember>();
			// The operator's object is inactive; being assigned to the spot is still enough to
			// make the reactor operational.
			op.gameObject.SetActive(false);
			reactor.operatorSpots[0].assignedCrewmember = op;
			Assert.Equal("on True False Ready/operational", status(reactor.gameObject));
			// At 4 of 10 HP the reactor counts as broken and not healthy.
			reactor.health = 4;
			Assert.StartsWith("off False False Broken", status(reactor.gameObject));
			// The player data object has no ModuleData, so the no-module event fires.
			Assert.Equal("none", status(player.gameObject));
		}

		[Fact]
		public void ThePanelTellsHullLossesWithPiecesAndRedNumbersAndListsTheShieldGenerators() {
			MakeShip(health: 5);
			// A generator adding 2 max shield is listed in the shield hover by its name and bonus.
			var gen = Module("Shield gen", ModuleData.Type.ShieldGen);
			gen.maxShieldAdd = 2;
			var panel = Panel();
			// With a lost-piece prefab and container set, each hull piece lost spawns one copy:
			// going from 5 to 3 gives two.
			panel.healthPieceLostPrefab = new GameObject("lost").transform;
			panel.healthPieceLostContainer = new GameObject("lost pieces").transform;
			Host.Step();
			Assert.Equal("Shield gen (max shield +2)", panel.shieldDetailsHover.hoverText);
			Assert.Empty(Object.FindObjectsOfType<RisingText>());
			ship.Health = 3;
			Host.Step();
			Assert.Equal("3 / 10", panel.health.text);
			Assert.Equal(3, FullPieces(panel));
			Assert.Equal(2, panel.healthPieceLostContainer.childCount);
			var rising = Object.FindObjectsOfType<RisingText>().Single().GetComponent<Text>();
			// The change is 3 − 5 = −2, shown in red because the hull went down.
			Assert.Equal(" <size=10>-2</size>", rising.text);
			Assert.Equal(Color.red, rising.color);
			// After MaxHealthAdd is set to 6, the panel shows a max of 6 and rebuilds the
			// container to six pieces plus the template.
			ship.MaxHealthAdd = 6;
			Host.Step(2);
			Assert.Equal("3 / 6", panel.health.text);
			Assert.Equal(6, panel.healthPiecesContainer.childCount - 1);
		}

		[Fact]
		public void TimeControlsSetTheScaleFromButtonsHotkeysAndScripts() {
			// Gives each button an Image with its own sprite and a separate pressed sprite. The
			// selected speed's button shows its pressed sprite, so the test can tell which one is
			// marked.
			System.Func<string, Button> button = n => {
				var b = new GameObject(n).AddComponent<Button>();
				b.gameObject.AddComponent<Image>().sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
				b.spriteState = new SpriteState { pressedSprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero) };
				return b;
			};
			var go = new GameObject("Time panel");
			// The object stays inactive while its fields are wired, so Awake and OnEnable run only
			// after every button and visual is set.
			go.SetActive(false);
			var t = go.AddComponent<TimePanelControls>();
			t.pauseButton = button("pause"); t.slowMotionButton = button("slow"); t.playButton = button("play"); t.fastForwardButton = button("ff");
			t.visualizePause = new GameObject("paused"); t.visualizeSlowMotion = new GameObject("slow"); t.visualizePlay = new GameObject("playing"); t.visualizeFastForward = new GameObject("fast");
			go.SetActive(true);
			Host.Step();
			Assert.True(t.visualizePlay.activeSelf);
			Assert.Same(t.playButton.spriteState.pressedSprite, t.playButton.GetComponent<Image>().sprite);
			t.pauseButton.onClick.Invoke();
			Assert.Equal(0f, Time.timeScale);
			Assert.True(t.visualizePause.activeSelf && !t.visualizePlay.activeSelf);
			Assert.NotSame(t.playButton.spriteState.pressedSprite, t.playButton.GetComponent<Image>().sprite);
			t.fastForwardButton.onClick.Invoke();
			Assert.Equal(3f, Time.timeScale);
			// A press held over one frame and released on the next counts as one use of the
			// hotkey. From fast forward, the first use gives 1 and the second gives 0.33.
			Host.SetButton("TimeToggle", true);
			Host.Step();
			Host.SetButton("TimeToggle", false);
			Host.Step();
			Assert.Equal(1f, Time.timeScale);
			Host.SetButton("TimeToggle", true);
			Host.Step();
			Host.SetButton("TimeToggle", false);
			Host.Step();
			Assert.Equal(0.33f, Time.timeScale);
			// A scale set from elsewhere is not kept: after one frame the control restores 0.33
			// and shows the slow motion visual.
			Time.timeScale = 0.5f;
			Host.Step();
			Assert.Equal(0.33f, Time.timeScale);
			Assert.True(t.visualizeSlowMotion.activeSelf);
			// ControlsDisabled is static; on the next frame it makes the buttons non-interactable.
			TimePanelControls.ControlsDisabled = true;
			Host.Step();
			Assert.False(t.playButton.interactable);
		}

		[Fact]
		public void StatsBarsCrewInfoAndTheLogShowWhatTheyWatch() {
			MakeShip();
			var tank = Module("Tank", ModuleData.Type.Container).gameObject.AddComponent<ContainerModule>();
			tank.MaxFuel = 10; tank.Fuel = 4;
			// Twelve texts give a production and a consumption text for each of six resources, in
			// the order fuel, organics, explosives, exotics, synthetics, metals. The six hovers
			// follow the same order.
			var texts = Enumerable.Range(0, 12).Select(i => (FsmObject)Text("stat " + i)).ToArray();
			var hovers = Enumerable.Range(0, 6).Select(i => (FsmObject)new GameObject("hover " + i).AddComponent<HoverableUI>()).ToArray();
			((HoverableUI)hovers[0].Value).hover = true;
			((HoverableUI)hovers[5].Value).hover = true;
			// Only the hovered entries, fuel and metals, get hover text; the unhovered organics
			// one is expected to stay empty.
			Run(new string[0], new FillPlayerStatsUI { owner = Owner.Me, fuelProdText = texts[0], fuelConsText = texts[1], fuelHover = hovers[0], organicsProdText = texts[2], organicsConsText = texts[3], organicsHover = hovers[1],
				explosivesProdText = texts[4], explosivesConsText = texts[5], explosivesHover = hovers[2], exoticsProdText = texts[6], exoticsConsText = texts[7], exoticsHover = hovers[3],
				syntheticsProdText = texts[8], syntheticsConsText = texts[9], syntheticsHover = hovers[4], metalsProdText = texts[10], metalsConsText = texts[11], metalsHover = hovers[5] });
			// Nothing produces or consumes fuel, so both texts show zero with their sign.
			Assert.Equal("+0", ((Text)texts[0].Value).text);
			Assert.Equal("-0", ((Text)texts[1].Value).text);
			Assert.Equal("Modules storing fuel:\nTank 4/10", ((HoverableUI)hovers[0].Value).hoverText);
			// The tank's metals capacity is left unset, so no module can store metals.
			Assert.Equal("No module can store metals", ((HoverableUI)hovers[5].Value).hoverText);
			Assert.Equal("", ((HoverableUI)hovers[1].Value).hoverText);

			var bar = new GameObject("bar").AddComponent<ModuleBarVisualizer>();
			bar.transform.SetParent(tank.transform, false);
			bar.stat = ModuleBarVisualizer.Stat.Health;
			bar.sprite = new GameObject("sprite").transform;
			// The bar follows the module's health stat; at 6 of 10 HP the test expects an x scale
			// of 6.4.
			tank.GetComponent<ModuleData>().health = 6;
			Host.Step();
			Assert.Equal(6.4f, bar.sprite.localScale.x, 3);

			var crew = Crew(Owner.Me);
			crew.displayName = "Anna"; crew.health = 8;
			crew.bodySpriteRenderer = new GameObject("body").AddComponent<SpriteRenderer>();
			var name = new FsmString(); var hp = new FsmString(); var skills = new FsmString();
			Run(new string[0], new GetCrewmemberInfo { gameObject = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = crew.gameObject },
				storeDisplayName = name, storeHealthStr = hp, storeSkills = skills });
			Assert.Equal("Anna 8/10", name.Value + " " + hp.Value);

			// The log panel is found by its tag, so the static AddLine and LogChange calls below
			// write into its text.
			var log = new GameObject("Log") { tag = "Starmap log panel" }.AddComponent<StarmapLogPanelUI>();
			log.text = Text("log text");
			StarmapLogPanelUI.AddLine(StarmapLogPanelUI.MsgType.Normal, "Arrived");
			// The first call has an empty format for a decrease, so nothing is logged and false is
			// returned. The second fills {2} with the change 3 − 5 = −2 and logs a bold green
			// line.
			Assert.False(StarmapLogPanelUI.LogChange("Fuel +{2}", "", 5, 3, false));
			Assert.True(StarmapLogPanelUI.LogChange("", "Fuel {2}", 5, 3, true));
			// Each line starts with "# " and ends with a newline; the normal message is white.
			Assert.Equal("# <color=#ffffff>Arrived</color>\n<b># <color=#00ff00>Fuel -2</color></b>\n", log.text.text);
		}
	}
}
