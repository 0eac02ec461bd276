// Job 16, more of selection and hover: the mouse-action manager, the drag box on the canvas, interface selection and the parts' hover visuals.
using System.Reflection;
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.UI;
using StandIns;
using UnityEngine;
using Xunit;
using Owner = SOLRETOR.Ownership.Owner;

namespace SOLRETOR.Tests {
	public class SelectionMoreTests : GameTest {
		/// <summary>
		/// Builds an interactable with a default box collider, so a pick at its position hits it,
		/// on the given layer and with the given priority.
		/// </summary>
		static MouseInteractable Interactable(string name, int layer, int priority) {
			var go = new GameObject(name) { layer = layer };
			go.AddComponent<BoxCollider2D>();
			var i = go.AddComponent<MouseInteractable>();
			i.priority = priority;
			return i;
		}

		[Fact]
		public void TheManagerTakesTheActionOfTheInteractablesUnderTheMouseInPriorityOrder() {
			// At 1024x768 the screen centre (512, 384) looks at the world origin, where both
			// layer-8 interactables sit, at 76.8 pixels per world unit.
			Host.SetScreen(1024, 768);
			var cam = new GameObject("Camera") { tag = "MainCamera" };
			cam.transform.SetParent(new GameObject("Sector view") { tag = "Sector view camera" }.transform, false);
			cam.transform.position = new Vector3(0, 0, -10);
			cam.AddComponent<Camera>();
			var mgr = new GameObject("Mouse actions").AddComponent<SelectionManager>();
			// Only bit 8 is set, so the manager looks at layer 8 and never sees the layer-9
			// object.
			mgr.layerMask = 1 << 8;
			mgr.debug = true;
			// High has the lower priority number, and it comes first in the hovered list checked
			// below.
			var low = Interactable("Low", 8, 2);
			var high = Interactable("High", 8, 1);
			// Under (900, 100) only an interactable on a layer the manager does not look at.
			Interactable("Other layer", 9, 0).transform.position = new Vector3(388 / 76.8f, -284 / 76.8f, 0);
			// Logged collects what is written to the log during these steps; with debug on, the
			// manager logs its cursor action.
			var log = Logged(() => {
				Host.SetMousePosition(new Vector2(900, 100));
				Host.Step();
				// Taking High's first listed action succeeds both times, yet High appears only
				// once in the selection shown below.
				Assert.True(high.DoAction(null, high.ListActions(null)[0]));
				Assert.True(high.DoAction(null, high.ListActions(null)[0]));
				// An action that Low never listed is refused.
				Assert.False(low.DoAction(null, new MouseAction { fsmEvent = "attack" }));
				// The screen centre lies over the world origin, where High and Low are.
				Host.SetMousePosition(new Vector2(512, 384));
				Host.Step();
			});
			// The cursor's action: "cant" over nothing it looks at, then the interactables' "select".
			Assert.Equal(new[] { "mouse action: cant: ", "mouse action: select: select" }, log.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries));
			// Only its debug overlay shows the selection (High once) and the hovered ones in priority order.
			var shown = (string)typeof(SelectionManager).GetField("debugText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mgr);
			Assert.StartsWith("Selection (1): High; \nHovered items (2): High; Low; \n", shown);
		}

		[Fact]
		public void TheDraggedBoxIsDrawnOnTheCanvasAndAnInterfaceSelectionReachesTheManager() {
			Host.SetScreen(1024, 768);
			// The canvas is found by this tag, and the drawn box becomes its child.
			var canvas = new GameObject("Canvas", typeof(RectTransform)) { tag = "Canvas root" };
			canvas.AddComponent<Canvas>();
			var box = new GameObject("Selection box", typeof(RectTransform)) { tag = "Selection box" };
			Host.MakeAsset(box);
			// The skin's selectionBox is the template that the drawing action copies under the
			// name "Selection box (auto)".
			new GameObject("UI skin").AddComponent<UISkin>().selectionBox = (RectTransform)box.transform;
			// A drag from (300, 200) to (100, 500), which runs leftward and upward.
			var start = new FsmVector2("drag start") { Value = new Vector2(300, 200) };
			var end = new FsmVector2("mouse pos") { Value = new Vector2(100, 500) };
			var uiGo = new FsmGameObject("ui selected go");
			var mgr = FsmBuilder.Add(new GameObject("Selection manager") { tag = "Selection manager" }, "Selection").Variable(start).Variable(end).Variable(uiGo)
				.State("Idle").State("Drag", new DrawSelectionBox { startScreenPos = start, endScreenPos = end }).State("UI")
				.Transition("Idle", "drag", "Drag").Transition("Drag", "release", "Idle").Transition("Idle", "on ui select", "UI").Transition("UI", "on ui deselect", "Idle");
			var button = new GameObject("Button").AddComponent<SelectableUI>();
			Host.Step();
			// Entering Drag draws the box in the same call, before any step.
			mgr.SendEvent("drag");
			var drawn = (RectTransform)canvas.transform.Find("Selection box (auto)");
			// localPosition is the box's lower-left corner, with min x 100 and min y 200, measured
			// from the screen centre (512, 384).
			Assert.Equal(new Vector3(100 - 512, 200 - 384, 0), drawn.localPosition); // a drag to the left starts at its end
			// The size is the absolute difference: |100 - 300| = 200 wide and |500 - 200| = 300
			// high.
			Assert.Equal(new Vector2(200, 300), drawn.sizeDelta);
			end.Value = new Vector2(700, 150);
			// The box follows the end each frame: an end of (700, 150) gives the corner (300, 150)
			// and the size (400, 50).
			Host.Step();
			Assert.Equal(new Vector3(300 - 512, 150 - 384, 0), drawn.localPosition);
			Assert.Equal(new Vector2(400, 50), drawn.sizeDelta);
			mgr.SendEvent("release");
			Host.Step();
			// Leaving Drag destroys the box. Unity's overloaded == reports a destroyed object as
			// null, which Assert.Null would not see.
			Assert.True(drawn == null);

			// Selecting the button sends "on ui select" to the manager found by its tag and stores
			// the button in "ui selected go".
			button.OnSelect(null);
			Assert.True(button.selected && mgr.ActiveStateName == "UI");
			Assert.Same(button.gameObject, uiGo.Value);
			button.OnDeselect(null);
			// Deselecting clears the flag and sends "on ui deselect", which returns the manager to
			// Idle.
			Assert.False(button.selected || mgr.ActiveStateName == "UI");
		}

		/// <summary>
		/// Adds a child sprite whose name and tag are both the given tag, so the visuals can find
		/// it by tag.
		/// </summary>
		static SpriteRenderer Sprite(GameObject parent, string tag) {
			var sr = new GameObject(tag) { tag = tag }.AddComponent<SpriteRenderer>();
			sr.transform.SetParent(parent.transform, false);
			return sr;
		}
		static OutlineDrawer Outline(GameObject parent) { return Sprite(parent, "Untagged").gameObject.AddComponent<OutlineDrawer>(); }
		/// <summary>
		/// A disabled outline reads as clear, so a single colour check also covers whether the
		/// outline is drawn.
		/// </summary>
		static Color Color(OutlineDrawer o) { return o.enabled ? o.GetComponent<SpriteRenderer>().color : UnityEngine.Color.clear; }

		[Fact]
		public void AShipItsModuleItsSlotAndAStarShowInteriorsOutlinesAndMarkersByHoverAndSelection() {
			var gvs = new GameObject("Visual settings") { tag = "Global visual settings" }.AddComponent<GlobalVisualSettings>();
			// Registers the global is-dragging flag that the star reads further down.
			FsmBuilder.Global(new FsmBool("is dragging"));
			// An enemy ship as its prefab holds it: interior and exterior sprites, an outline, a module and an empty slot inside.
			var shipGo = new GameObject("Ship");
			// The ship is kept inactive while its parts are added, so its components first wake
			// with the whole hierarchy in place when it is activated below.
			shipGo.SetActive(false);
			shipGo.AddComponent<Ownership>().SetOwner(Owner.Enemy);
			var shipHover = shipGo.AddComponent<HoverableShip>();
			shipGo.AddComponent<Ship>();
			var ship = shipGo.AddComponent<ShowShipHoverAndSelect>();
			ship.outlineDrawer = Outline(shipGo);
			SpriteRenderer inside = Sprite(shipGo, "Ship interior"), outside = Sprite(shipGo, "Ship exterior");
			var modGo = new GameObject("Laser");
			modGo.transform.SetParent(shipGo.transform, false);
			modGo.AddComponent<PlayMakerFSM>();
			// Owner.Inherit lets the module take the ship's enemy owner.
			modGo.AddComponent<Ownership>().SetOwner(Owner.Inherit);
			var modHover = modGo.AddComponent<HoverableModule>();
			modGo.AddComponent<ModuleData>().operatorSpots = new CrewAssignmentSpot[0];
			var module = modGo.AddComponent<ShowModuleHoverAndSelect>();
			module.outlineDrawer = Outline(modGo);
			var modInside = Sprite(modGo, "Ship interior");
			var slotGo = new GameObject("Slot");
			slotGo.transform.SetParent(shipGo.transform, false);
			slotGo.AddComponent<ShowModuleSlotHoverAndSelect>();
			var slotInside = Sprite(slotGo, "Ship interior");
			var star = new GameObject("Star").AddComponent<ShowStarHoverAndSelect>();
			var ring = star.selectedVisualizer = new GameObject("ring");
			shipGo.SetActive(true);
			Host.Step();
			// Before any hover the ship shows only its exterior: the interiors, the outline and
			// the star's ring are all hidden.
			Assert.False(inside.enabled || modInside.enabled || slotInside.enabled || ring.activeSelf || ship.outlineDrawer.enabled);
			Assert.True(outside.enabled);

			// An unchecked hover on the ship and an about-to-be-selected mark on the module
			// together open every interior.
			shipHover.OnHoverUncheckedEnter();
			modGo.GetComponent<Selectable>().OnMarkAboutToBeSelected();
			Host.Step();
			Assert.True(inside.enabled && modInside.enabled && slotInside.enabled && !outside.enabled);
			Assert.Equal(UnityEngine.Color.white, Color(ship.outlineDrawer)); // hovered, but not by a checked hover
			Assert.Equal(UnityEngine.Color.white, Color(module.outlineDrawer)); // an enemy part has no about-to-be-selected colour
			// A checked hover on the ship replaces the unchecked one, and the module loses its
			// mark.
			shipHover.OnHoverEnter();
			modGo.GetComponent<Selectable>().OnUnmarkAboutToBeSelected();
			Host.Step();
			Assert.Equal(gvs.notMineHoverOutlineColor, Color(ship.outlineDrawer));
			Assert.False(module.outlineDrawer.enabled);
			// The hover moves from the ship to the module.
			modHover.OnHoverEnter();
			shipHover.OnHoverExit();
			Host.Step();
			Assert.Equal(gvs.notMineHoverOutlineColor, Color(module.outlineDrawer));
			// A hovered module shows only its own interior; the ship's interior and the empty slot
			// close again.
			Assert.True(modInside.enabled && !inside.enabled && !slotInside.enabled);
			shipGo.GetComponent<Selectable>().OnSelect(null);
			Host.Step();
			Assert.Equal(gvs.notMineSelectedOutlineColor, Color(ship.outlineDrawer));
			Assert.True(inside.enabled && slotInside.enabled); // a selected ship shows its inside

			star.GetComponent<Hoverable>().OnHoverEnter();
			Host.Step();
			Assert.True(ring.activeSelf);
			// While a drag is going on, a hover alone no longer shows the star's ring.
			FsmVariables.GlobalVariables.GetFsmBool("is dragging").Value = true;
			Host.Step();
			Assert.False(ring.activeSelf);
			// Selecting the star shows the ring even while the drag flag is still set.
			star.GetComponent<Selectable>().OnSelect(null);
			Host.Step();
			Assert.True(ring.activeSelf);
		}
	}
}
