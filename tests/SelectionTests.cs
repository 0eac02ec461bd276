// Job 16, selection and hover: a click or box under a camera built in code selects by layer and owner; hover texts, outlines, cursors and crew commands follow the mouse.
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
	public class SelectionTests : GameTest {
		/// <summary>
		/// Layer numbers used in the masks: the crew helper puts crew on 8 and the module helper
		/// puts modules on 9.
		/// </summary>
		const int CrewLayer = 8, ModuleLayer = 9;
		/// <summary>
		/// Set by Scene; the assertions compare colours against it.
		/// </summary>
		GlobalVisualSettings gvs;

		// Screen 1024x768, orthographic size 5 at the origin: world (x, y) is on screen at 512 + 76.8x, 384 + 76.8y.
		static Vector2 Screen(float x, float y) { return new Vector2(512 + 76.8f * x, 384 + 76.8f * y); }

		/// <summary>
		/// Builds a camera at z = -10 facing the origin, as a child of the object tagged as the
		/// sector view camera, and adds visual settings that are found by their tag.
		/// </summary>
		void Scene() {
			var cam = new GameObject("Camera") { tag = "MainCamera" };
			cam.transform.SetParent(new GameObject("Sector view") { tag = "Sector view camera" }.transform, false);
			cam.transform.position = new Vector3(0, 0, -10);
			cam.AddComponent<Camera>();
			gvs = new GameObject("Visual settings") { tag = "Global visual settings" }.AddComponent<GlobalVisualSettings>();
		}

		// A crewmember as its prefab holds it: collider on the crew layer, owner, selectable, hover text and outline (its machine in the given state).
		Crewmember Crew(string name, float x, Owner owner, string state = "Idle", int hp = 10) {
			// The crew layer puts the crewmember inside the crew masks used below and outside the
			// module ones.
			var go = new GameObject(name) { tag = "Crewmember", layer = CrewLayer };
			go.transform.position = new Vector3(x, 0, 0);
			// The given state is the machine's only state; the hover text reads it, which is how
			// "Sleep" becomes "Sleeping" below.
			FsmBuilder.Add(go, "Crew").State(state);
			// Colliders 0.5 wide keep crew placed one unit apart from overlapping, so a pick at
			// one crewmember's centre hits only that one.
			go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
			go.AddComponent<Ownership>().SetOwner(owner);
			go.AddComponent<HoverableCrew>();
			var show = go.AddComponent<ShowCrewHoverAndSelect>();
			var body = new GameObject("body").AddComponent<SpriteRenderer>();
			body.transform.SetParent(go.transform, false);
			var outline = new GameObject("outline");
			outline.transform.SetParent(go.transform, false);
			show.outlineDrawer = outline.AddComponent<OutlineDrawer>();
			// The outline is drawn from the body sprite.
			show.outlineDrawer.spriteSource = body;
			var c = go.AddComponent<Crewmember>();
			c.type = Crewmember.Type.Regular;
			c.displayName = name;
			c.health = hp;
			return c;
		}

		/// <summary>
		/// Reads the machine's "selection" array as GameObjects, in stored order.
		/// </summary>
		static GameObject[] Selected(PlayMakerFSM f) { return f.FsmVariables.GetFsmArray("selection").Values.Cast<GameObject>().ToArray(); }

		[Fact]
		public void ADraggedBoxSelectsMyCrewAndTheHoveredOneShowsItsText() {
			Scene();
			// Anna, Bert and Raider stand at x 0, 1 and 2; Far, at x 5, stays outside the box
			// dragged below.
			var anna = Crew("Anna", 0, Owner.Me);
			var bert = Crew("Bert", 1, Owner.Me, "Sleep", hp: 7);
			var enemy = Crew("Raider", 2, Owner.Enemy);
			var far = Crew("Far", 5, Owner.Me);
			var sel = new FsmArray("selection");
			var start = new FsmVector2("drag start");
			var end = new FsmVector2("mouse pos");
			var hovered = new FsmGameObject("hovered");
			var text = new FsmString("hover text");
			// Idle waits for a press to turn into a drag. Drag marks what the box covers until
			// release. Select rebuilds the selection from the box and keeps only what is mine.
			// Hover then follows the mouse every frame.
			var mgr = FsmBuilder.Add(new GameObject("Selection manager") { tag = "Selection manager" }, "Selection")
				.Variable(sel).Variable(start).Variable(end).Variable(hovered).Variable(text)
				.State("Idle", new GetMouseButtonUpOrDragStart { storeDragStartPos = start, dragStartEvent = FsmEvent.GetFsmEvent("drag"), mouseButtonUpEvent = FsmEvent.GetFsmEvent("click") })
				.State("Drag", new ManageAboutToSelect { selection = sel, startScreenPos = start, endScreenPos = end, layerMask = new FsmInt[] { CrewLayer } },
					new GetMouseButtonUpOrDragStart { mouseButtonUpEvent = FsmEvent.GetFsmEvent("release") })
				.State("Select", new ClearSelection { selection = sel },
					new AddToSelection { selection = sel, startScreenPos = start, endScreenPos = end, layerMask = new FsmInt[] { CrewLayer } },
					new FilterSelection { selection = sel, removeNulls = true, keepMine = true })
				.State("Hover", new GetGameObjectUnderMouse { priorityLayerMask = new FsmInt[] { CrewLayer }, storeGameObject = hovered, sendHoverEvents = true, everyFrame = true },
					new GetHoverInfo { dataObject = hovered, storeText = text, everyFrame = true })
				.Transition("Idle", "drag", "Drag").Transition("Drag", "release", "Select").Transition("Select", "FINISHED", "Hover");
			// The first step enters Idle.
			Host.Step();

			// The press is at world (-0.5, -0.5), which is screen (473.6, 345.6).
			Host.SetMousePosition(Screen(-0.5f, -0.5f));
			Host.SetMouseButton(0, true);
			Host.Step();
			// end is set directly because no action here stores the mouse position; the box spans
			// world x -0.5 to 2.5 and y -0.5 to 0.5.
			end.Value = Screen(2.5f, 0.5f);
			Host.SetMousePosition(end.Value);
			Host.Step();
			Assert.Equal("Drag", mgr.ActiveStateName);
			Assert.Equal(Screen(-0.5f, -0.5f), start.Value);
			// The mark covers every crewmember in the box, the enemy included; ownership is only
			// filtered when the selection is made.
			Assert.True(anna.GetComponent<Selectable>().aboutToBeSelected && enemy.GetComponent<Selectable>().aboutToBeSelected);
			Assert.False(far.GetComponent<Selectable>().aboutToBeSelected);

			// Releasing ends the drag, and Select finishes straight into Hover.
			Host.SetMouseButton(0, false);
			Host.Step();
			// Screen(1, 0) is Bert's centre.
			Host.SetMousePosition(Screen(1, 0));
			Host.Step(2);

			Assert.Equal("Hover", mgr.ActiveStateName);
			// Anna and Bert come in box order; Raider was dropped by keepMine and lost its mark.
			Assert.Equal(new[] { anna.gameObject, bert.gameObject }, Selected(mgr));
			Assert.True(anna.GetComponent<Selectable>().selected);
			Assert.False(enemy.GetComponent<Selectable>().selected || enemy.GetComponent<Selectable>().aboutToBeSelected);
			Assert.False(far.GetComponent<Selectable>().selected);
			Assert.Same(bert.gameObject, hovered.Value);
			Assert.True(bert.GetComponent<Hoverable>().hover);
			// The text gives the name, the health out of 10 and the state's text, one per line.
			Assert.Equal("Bert\nHP: 7/10\nSleeping", text.Value);
			// The selected Anna is outlined; the enemy and the unselected Far are not.
			Assert.True(anna.GetComponent<ShowCrewHoverAndSelect>().outlineDrawer.enabled);
			Assert.False(enemy.GetComponent<ShowCrewHoverAndSelect>().outlineDrawer.enabled);
			Assert.False(far.GetComponent<ShowCrewHoverAndSelect>().outlineDrawer.enabled);
			// GetComponentInChildren finds the body sprite, which is tinted to darken the enemy.
			Assert.Equal(gvs.notMineDarkenColor, enemy.GetComponentInChildren<SpriteRenderer>().color);
		}
		// A plain selectable object on a layer, owned when an owner is given.
		static GameObject Thing(string name, int layer, Owner? owner = null, float x = 0) {
			var go = new GameObject(name) { layer = layer };
			go.transform.position = new Vector3(x, 0, 0);
			go.AddComponent<BoxCollider2D>();
			// Without an owner the object gets no Ownership component, as with "none".
			if (owner != null) go.AddComponent<Ownership>().SetOwner(owner.Value);
			go.AddComponent<Selectable>();
			return go;
		}

		// A machine whose start state runs the actions; each event leads to a state of its name.

		static string Names(FsmArray a) { return string.Join(",", a.Values.Select(o => o == null ? "null" : ((GameObject)o).name)); }

		/// <summary>
		/// Each case sets one filter (two for keepBoth) over the same four objects plus a null, and
		/// removeNulls drops the null every time.
		/// </summary>
		[Theory]
		[InlineData("removeLayers", "mine,enemy,none", "some")]
		[InlineData("keepLayers", "module", "some")]
		[InlineData("keepNotMine", "enemy", "some")]
		[InlineData("keepBoth", "", "empty")]
		[InlineData("keepOnlyOne", "mine", "some")]
		public void FilterSelectionKeepsByLayerAndOwnerAndDeselectsTheRest(string filter, string kept, string evt) {
			// On the crew layer are mine, enemy and none (which has no owner); on the module layer
			// is module, which is also mine.
			var all = new[] { Thing("mine", CrewLayer, Owner.Me), Thing("enemy", CrewLayer, Owner.Enemy), Thing("module", ModuleLayer, Owner.Me), Thing("none", CrewLayer) };
			var sel = new FsmArray { Values = all.Cast<object>().Concat(new object[] { null }).ToArray() };
			var a = new FilterSelection { selection = sel, removeNulls = true, removeLayerMask = new FsmInt[] { ModuleLayer }, keepLayerMask = new FsmInt[] { ModuleLayer },
				removeLayers = filter == "removeLayers", keepLayers = filter == "keepLayers", keepMine = filter == "keepMine" || filter == "keepBoth",
				keepNotMine = filter == "keepNotMine" || filter == "keepBoth", keepOnlyOne = filter == "keepOnlyOne",
				selectionEmpty = FsmEvent.GetFsmEvent("empty"), selectionNotEmpty = FsmEvent.GetFsmEvent("some") };
			// One step before selecting, so the new components are awake.
			Host.Step();
			foreach (var go in all) go.GetComponent<Selectable>().OnSelect(null);
			// The event names become states, so the active state shows which event the filter
			// sent.
			var f = Run(new[] { "empty", "some" }, a);
			// removeLayers drops the module layer and keepLayers keeps only it. keepNotMine keeps
			// enemy but not the ownerless none. Both ownership filters together leave nothing, and
			// keepOnlyOne keeps the first object, mine.
			Assert.Equal(kept, Names(sel));
			Assert.Equal(evt, f.ActiveStateName);
			// For keepBoth, "".Split(',') gives a single empty name, so every object must end up
			// deselected.
			foreach (var go in all) Assert.Equal(kept.Split(',').Contains(go.name), go.GetComponent<Selectable>().selected);
		}

		[Fact]
		public void ReplaceSelectionSwapsTheSelectedAndSelectionContainsCountsByLayerAndOwner() {
			GameObject mine = Thing("mine", CrewLayer, Owner.Me), enemy = Thing("enemy", CrewLayer, Owner.Enemy), none = Thing("none", CrewLayer), module = Thing("module", ModuleLayer, Owner.Me);
			Host.Step();
			foreach (var go in new[] { mine, enemy, none }) go.GetComponent<Selectable>().OnSelect(null);
			var sel = new FsmArray { Values = new object[] { mine, enemy, none } };
			// The listed objects become the selection in the given order; mine stays selected and
			// the objects left out are deselected.
			Run(new string[0], new ReplaceSelection { selection = sel, selectMultiple = new FsmArray { Values = new object[] { module, mine } } });
			Assert.Equal("module,mine", Names(sel));
			Assert.True(module.GetComponent<Selectable>().selected && mine.GetComponent<Selectable>().selected);
			Assert.False(enemy.GetComponent<Selectable>().selected || none.GetComponent<Selectable>().selected);
			// selectOne replaces the whole selection with a single object.
			Run(new string[0], new ReplaceSelection { selection = sel, selectOne = enemy });
			Assert.Equal("enemy", Names(sel));
			Assert.False(mine.GetComponent<Selectable>().selected);

			sel.Values = new object[] { mine, enemy, none, module, null };
			// Returns the count followed by the name of the state the sent event led to, for
			// example "3yes".
			System.Func<bool, bool, string> count = (m, n) => {
				var c = new FsmInt();
				var f = Run(new[] { "yes", "no" }, new SelectionContains { selection = sel, layerMask = CrewLayer, mineCheck = m, notMineCheck = n, storeCount = c, yesEvent = FsmEvent.GetFsmEvent("yes"), noEvent = FsmEvent.GetFsmEvent("no") });
				return c.Value + f.ActiveStateName;
			};
			// Only the crew layer counts: mine, enemy and none make 3, while the module and the
			// null add nothing.
			Assert.Equal("3yes", count(false, false));
			// The mine check counts only mine, so 1.
			Assert.Equal("1yes", count(true, false));
			// The not-mine check counts only enemy; none, which has no owner, passes neither
			// check.
			Assert.Equal("1yes", count(false, true));
			// Both checks together count mine and enemy, so 2.
			Assert.Equal("2yes", count(true, true));
			sel.Values = new object[] { module };
			// Nothing on the crew layer gives 0 and the no event.
			Assert.Equal("0no", count(false, false));
		}

		[Fact]
		public void TheMouseHoversTheFirstLayerOfThePriorityAndPicksThroughTheTopmostCamera() {
			Scene();
			// Both objects sit at the origin with default one-unit colliders, so world (0.2, 0) is
			// over both.
			var module = Thing("module", ModuleLayer, Owner.Me).AddComponent<HoverableModule>();
			var crew = Thing("crew", CrewLayer, Owner.Me).AddComponent<HoverableCrew>();
			var store = new FsmGameObject();
			Host.SetMousePosition(Screen(0.2f, 0));
			// The crew layer comes first in the priority.
			var f = Run(new string[0], new GetGameObjectUnderMouse { priorityLayerMask = new FsmInt[] { CrewLayer, ModuleLayer }, storeGameObject = store, sendHoverEvents = true, everyFrame = true });
			Host.Step();
			Assert.Same(crew.gameObject, store.Value);
			// Every object under the mouse gets the unchecked hover; only the picked one also gets
			// the checked hover.
			Assert.True(crew.hover && crew.hoverUnchecked);
			Assert.True(!module.hover && module.hoverUnchecked);
			// World (3, 0) is over neither object, so the stored object empties and all hover
			// flags are cleared.
			Host.SetMousePosition(Screen(3, 0));
			Host.Step();
			Assert.Null(store.Value);
			Assert.False(crew.hover || crew.hoverUnchecked || module.hoverUnchecked);

			Host.SetMousePosition(Screen(0.2f, 0));
			store = new FsmGameObject();
			// Without everyFrame there is a single pick on entering; with modules first in the
			// priority, the module wins.
			Run(new string[0], new GetGameObjectUnderMouse { priorityLayerMask = new FsmInt[] { ModuleLayer, CrewLayer }, storeGameObject = store });
			Assert.Same(module.gameObject, store.Value);
			// A box thin on one axis is a point; a second, higher camera that does not render the crew layer hides it.
			var hits = AddToSelection.GetCollider2DsByScreenRect(Screen(0.2f, 0), Screen(3, 0), new[] { CrewLayer }, true);
			Assert.Equal(new[] { crew.gameObject }, hits.Select(c => c.gameObject));
			// A second camera tagged as main, above the first by depth and rendering only the
			// module layer.
			var top = new GameObject("UI camera") { tag = "MainCamera" }.AddComponent<Camera>();
			top.transform.position = new Vector3(0, 0, -10);
			top.depth = 1;
			top.cullingMask = 1 << ModuleLayer;
			Host.Step();
			// With topmost set, only the new camera is used, and it does not render the crew
			// layer, so nothing is found.
			Assert.Empty(AddToSelection.GetCollider2DsByScreenRect(Screen(0.2f, 0), Screen(0.2f, 0), new[] { CrewLayer }, true));
			Host.Step(); // the topmost pick cut the frame's shared camera list down to one
			// With topmost off, every camera is used again and the sector camera finds the
			// crewmember.
			Assert.Single(AddToSelection.GetCollider2DsByScreenRect(Screen(0.2f, 0), Screen(0.2f, 0), new[] { CrewLayer }, false));
		}

		[Fact]
		public void AClickOrAShortMoveIsAClickAndAPullOfThreePixelsADrag() {
			var start = new FsmVector2();
			var a = new GetMouseButtonUpOrDragStart { storeDragStartPos = start, dragStartEvent = FsmEvent.GetFsmEvent("drag"), mouseButtonUpEvent = FsmEvent.GetFsmEvent("click") };
			Host.SetMousePosition(new Vector2(100, 100));
			Host.SetMouseButton(0, true);
			// The press is at (100, 100), and the machine starts in its Run state.
			var f = Run(new[] { "drag", "click" }, a);
			Host.Step();
			// A move of 2 pixels still counts as a possible click.
			Host.SetMousePosition(new Vector2(102, 100));
			Host.Step();
			Assert.Equal("Run", f.ActiveStateName);
			Host.SetMouseButton(0, false);
			Host.Step();
			// Releasing after the short move sends click.
			Assert.Equal("click", f.ActiveStateName);

			// The mouse is still at (102, 100), where this second press starts.
			f = Run(new[] { "drag", "click" }, a);
			Host.SetMouseButton(0, true);
			Host.Step();
			// A 3-pixel pull upward makes a drag.
			Host.SetMousePosition(new Vector2(102, 103));
			Host.Step();
			Assert.Equal("drag", f.ActiveStateName);
			// The stored start is the point of the press, not the point where the drag was
			// noticed.
			Assert.Equal(new Vector2(102, 100), start.Value);
		}

		// A canvas tagged as the game's root, with a panel over the screen's lower-left 100x100 pixels.
		static void UiPanel() {
			var canvas = new GameObject("Canvas", typeof(RectTransform)) { tag = "Canvas root" };
			canvas.AddComponent<Canvas>();
			canvas.AddComponent<GraphicRaycaster>();
			var img = new GameObject("Panel", typeof(RectTransform)).AddComponent<Image>();
			img.transform.SetParent(canvas.transform, false);
			img.rectTransform.sizeDelta = new Vector2(100, 100);
			// A centre at (50, 50) and a size of 100 cover screen pixels 0 to 100 on both axes.
			img.rectTransform.position = new Vector3(50, 50, 0);
		}

		/// <summary>
		/// Builds an owned module on the module layer, tagged Module, with health out of 10, no
		/// operator spots and one repair spot.
		/// </summary>
		ModuleData Module(string name, float x, int health, Owner owner = Owner.Me) {
			var go = Thing(name, ModuleLayer, owner, x);
			go.tag = "Module";
			go.AddComponent<PlayMakerFSM>();
			var m = go.AddComponent<ModuleData>();
			m.displayName = name;
			m.health = health;
			m.maxHealth = 10;
			m.operatorSpots = new CrewAssignmentSpot[0];
			m.repairSpots = new[] { new GameObject("spot").AddComponent<CrewAssignmentSpot>() };
			return m;
		}

		[Fact]
		public void ACrewCommandIsChosenFromWhatIsUnderTheMouseUnlessTheInterfaceIsThere() {
			Scene();
			UiPanel();
			// An own module at 4 of 10 health, an own whole module at 10 of 10, and an enemy
			// module at 4 of 10, at x 0, 2 and 4.
			Module("hurt", 0, 4);
			Module("whole", 2, 10);
			Module("enemy hurt", 4, 4, Owner.Enemy);
			var chosen = new FsmBool("chosen");
			var cursor = new FsmEnum("cursor") { Value = UISkin.Cursor.Default };
			var target = new FsmGameObject("target");
			var tip = new FsmString("tip");
			var mouse = new FsmVector2("mouse");
			// The interface blocker runs before the chooser in each frame.
			var f = FsmBuilder.Add(new GameObject("Commands"), "Commands").Variable(chosen).Variable(cursor).Variable(target).Variable(tip).Variable(mouse)
				.State("Choose", new ActionChooserUiBlock { storeCursor = cursor, syncCmdChosen = chosen, uiCursor = UISkin.Cursor.Default, everyFrame = true },
					new CrewActionChooserItem { storeCursor = cursor, syncCmdChosen = chosen, storeGameObject = target, mouseScreenPos = mouse, useOnlyTopmostCam = true,
						cmdCursor = UISkin.Cursor.Repair, cmdTooltip = "Repair", cmdEvent = FsmEvent.GetFsmEvent("repair"), cmdLayerMask = new FsmInt[] { ModuleLayer },
						eventMouseButton = CrewActionChooserItem.MouseButton.Right, postCheck = CrewActionChooserItem.PostCheck.IsRepairableNow,
						postCheckOwnership = Owner.Me, storeCmdTooltip = tip, everyFrame = true })
				.State("Repair").Transition("Choose", "repair", "Repair");
			// Resets the outputs, moves the mouse, steps once and reports chosen, the cursor, the
			// target's name (or -) and the tooltip.
			System.Func<Vector2, string> at = p => {
				chosen.Value = false; cursor.Value = UISkin.Cursor.Default; target.Value = null; tip.Value = "";
				Host.SetMousePosition(mouse.Value = p);
				Host.Step();
				return chosen.Value + " " + cursor.Value + " " + (target.Value == null ? "-" : target.Value.name) + " " + tip.Value;
			};
			// The hurt own module passes the repair check: a command is chosen, with the repair
			// cursor, the target and the tooltip.
			Assert.Equal("True Repair hurt Repair", at(Screen(0, 0)));
			// A module at full health fails IsRepairableNow.
			Assert.Equal("False Default - ", at(Screen(2, 0)));
			// The enemy module fails the Owner.Me check.
			Assert.Equal("False Default - ", at(Screen(4, 0)));
			// Over the panel, the blocker marks a command as chosen with the default cursor, so
			// the chooser sets no target.
			Assert.Equal("True Default - ", at(new Vector2(50, 50)));
			// There has been no right-button click yet, so no repair event was sent.
			Assert.Equal("Choose", f.ActiveStateName);
			Host.SetMouseButton(1, true);
			at(Screen(0, 0));
			Host.SetMouseButton(1, false);
			at(Screen(0, 0));
			// After a right press and release over the hurt module, the repair event has moved the
			// machine on.
			Assert.Equal("Repair", f.ActiveStateName);
		}

		[Fact]
		public void TheCursorFollowsTheTopPriorityGraphicsUnderTheMouse() {
			Scene();
			var mgr = new GameObject("Cursor").AddComponent<CursorGraphicsManager>();
			// The manager picks through the sector camera.
			mgr.cam = SceneCamera.Sector;
			System.Func<string, Texture2D> tex = n => new Texture2D(32, 32) { name = n };
			// Each texture has its own name, so the cursor set on the host can be told apart by
			// name.
			mgr.references = new CursorGraphicsManager.References { main = tex("main"), select = tex("select"), selectDown = tex("select down"), attack = tex("attack"), cantDoIt = tex("cant") };
			// low sits at the origin with the default priority; high sits at x 0.3 with priority
			// 1.
			var low = Thing("low", CrewLayer).AddComponent<CursorGraphics>();
			low.cursor = CursorType.Select;
			var high = Thing("high", CrewLayer, x: 0.3f).AddComponent<CursorGraphics>();
			high.cursor = CursorType.Attack;
			high.priority = 1;
			// World x -0.3 lies inside low's collider (-0.5 to 0.5) but to the left of high's
			// (-0.2 to 0.8).
			Host.SetMousePosition(Screen(-0.3f, 0));
			Host.Step();
			Assert.Equal("select", Host.CursorTexture.name);
			Host.SetMouseButton(0, true);
			Host.Step();
			// Holding the button swaps the select cursor for its pressed texture.
			Assert.Equal("select down", Host.CursorTexture.name);
			Host.SetMousePosition(Screen(0.1f, 0));
			Host.Step();
			// At x 0.1 both objects are under the mouse, and the higher priority wins.
			Assert.Equal("attack", Host.CursorTexture.name);
			high.cursor = CursorType.CantDoIt;
			Host.Step();
			// A changed cursor type shows on the next frame.
			Assert.Equal("cant", Host.CursorTexture.name);
			Host.SetMousePosition(Screen(3, 0));
			Host.Step();
			// Over nothing, the main cursor is shown.
			Assert.Equal("main", Host.CursorTexture.name);

			// The manager is disabled so it does not overwrite the cursor set below.
			mgr.enabled = false;
			var skin = new GameObject("UI skin").AddComponent<UISkin>();
			var cursors = new UISkin.Cursors { repair = new Texture2D(33, 33) { name = "repair" }, repairHotspot = UISkin.CursorHotspot.Center };
			// cursors is private, so it is set through reflection.
			typeof(UISkin).GetField("cursors", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(skin, cursors);
			Run(new string[0], new SetCursor { cursor = UISkin.Cursor.Repair });
			Assert.Equal("repair", Host.CursorTexture.name);
		}

		[Fact]
		public void HoveredInterfaceAndPartsShowTheirTextAndOutlineColours() {
			Scene();
			var module = Module("Laser", 0, 4).gameObject.AddComponent<HoverableModule>();
			var ui = new GameObject("module icon").AddComponent<HoverableUIModule>();
			ui.SetDataSource(module);
			var plain = new GameObject("plain label").AddComponent<HoverableUI>();
			// The escaped backslash gives a literal backslash followed by n in the string; the
			// text shown below turns it into a line break.
			plain.hoverText = "Line one\\nline two";
			var go = new FsmGameObject();
			var text = new FsmString();
			Run(new string[0], new UIHoverManager { storeGameObject = go, storeHoverText = text });
			// Nothing is hovered yet, so the text is empty.
			Assert.Equal("", text.Value);
			ui.OnPointerEnter(null);
			Host.Step();
			Assert.Same(ui.gameObject, go.Value);
			// The icon shows its module's text, and the broken module's warning comes wrapped in a
			// red colour tag.
			Assert.Equal("Laser\nHP: 4/10\n<color=red>Broken, but no repairers</color>", text.Value);
			ui.OnPointerExit(null);
			plain.OnPointerEnter(null);
			Host.Step();
			Assert.Equal("Line one\nline two", text.Value);
			Assert.True(plain.hover);

			// Builds a ship part on the module layer with the given owner, and gives it an outline
			// on a separate object.
			System.Func<Owner, ShipPartHoverAndSelect> part = o => {
				var p = Thing("part", ModuleLayer, o);
				p.AddComponent<Hoverable>();
				var s = p.AddComponent<ShipPartHoverAndSelect>();
				s.outlineDrawer = new GameObject("outline").AddComponent<OutlineDrawer>();
				return s;
			};
			ShipPartHoverAndSelect mine = part(Owner.Me), enemy = part(Owner.Enemy);
			Host.Step();
			Assert.False(mine.outlineDrawer.enabled || enemy.outlineDrawer.enabled);
			mine.GetComponent<Selectable>().OnMarkAboutToBeSelected();
			enemy.GetComponent<Selectable>().OnMarkAboutToBeSelected();
			enemy.GetComponent<Hoverable>().OnHoverEnter();
			Host.Step();
			// The owned part uses the about-to-be-selected colour; the hovered enemy part shows
			// the not-mine hover colour.
			Assert.Equal(gvs.aboutToBeSelectedOutlineColor, mine.outlineDrawer.GetComponent<SpriteRenderer>().color);
			Assert.Equal(gvs.notMineHoverOutlineColor, enemy.outlineDrawer.GetComponent<SpriteRenderer>().color);
			mine.GetComponent<Selectable>().OnUnmarkAboutToBeSelected();
			Host.Step();
			Assert.False(mine.outlineDrawer.enabled);
			// Unmarking turns off the outline's sprite renderer as well as the drawer.
			Assert.False(mine.outlineDrawer.GetComponent<SpriteRenderer>().enabled);
		}
	}
}
