// Job 16, more of hover: the generic parts' outlines and darkening by owner, a module slot's placement marks, and interface hover faked from the cursor hint.
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.UI;
using StandIns;
using UnityEngine;
using Xunit;
using Owner = SOLRETOR.Ownership.Owner;

namespace SOLRETOR.Tests {
	public class HoverMoreTests : GameTest {
		// A part as its prefab holds it: owner, hover, selection (required), a body sprite; its outline beside it (the darkening tints every child sprite).
		static ShowGenericHoverAndSelect Part(string name, Owner owner) {
			var go = new GameObject(name);
			go.AddComponent<Ownership>().SetOwner(owner);
			go.AddComponent<Hoverable>();
			var show = go.AddComponent<ShowGenericHoverAndSelect>();
			var body = new GameObject("body").AddComponent<SpriteRenderer>();
			body.transform.SetParent(go.transform, false);
			show.outlineDrawer = new GameObject(name + " outline").AddComponent<OutlineDrawer>();
			return show;
		}
		static Color Outline(ShowGenericHoverAndSelect s) { return s.outlineDrawer.enabled ? s.outlineDrawer.GetComponent<SpriteRenderer>().color : Color.clear; }
		static Color Body(ShowGenericHoverAndSelect s) { return s.transform.Find("body").GetComponent<SpriteRenderer>().color; }

		[Fact]
		public void GenericPartsOutlineByOwnerAndStateDarkenEnemiesAndShowNothingForNoOwner() {
			var gvs = new GameObject("Visual settings") { tag = "Global visual settings" }.AddComponent<GlobalVisualSettings>();
			var dragging = FsmBuilder.Global(new FsmBool("is dragging"));
			ShowGenericHoverAndSelect mine = Part("mine", Owner.Me), enemy = Part("enemy", Owner.Enemy), none = Part("none", Owner.None);
			Host.Step();
			Assert.Equal(Color.clear, Outline(mine));
			Assert.Equal(Color.clear, Outline(enemy));
			Assert.Equal(gvs.notMineDarkenColor, Body(enemy));
			Assert.Equal(Color.white, Body(mine));

			mine.GetComponent<Selectable>().OnMarkAboutToBeSelected();
			enemy.GetComponent<Selectable>().OnMarkAboutToBeSelected();
			none.GetComponent<Hoverable>().OnHoverEnter();
			none.GetComponent<Selectable>().OnSelect(null);
			Host.Step();
			Assert.Equal(gvs.aboutToBeSelectedOutlineColor, Outline(mine));
			Assert.Equal(Color.clear, Outline(enemy)); // an enemy part is never "about to be selected"
			Assert.Equal(Color.clear, Outline(none));
			Assert.Equal(Color.white, Body(none));

			// Selected wins over hover for the colour, which is taken when the outline shows up.
			mine.GetComponent<Selectable>().OnUnmarkAboutToBeSelected();
			Host.Step();
			mine.GetComponent<Selectable>().OnSelect(null);
			mine.GetComponent<Hoverable>().OnHoverEnter();
			enemy.GetComponent<Hoverable>().OnHoverEnter();
			Host.Step();
			Assert.Equal(gvs.selectedOutlineColor, Outline(mine));
			Assert.Equal(gvs.notMineHoverOutlineColor, Outline(enemy));
			Assert.Equal(Color.white, Body(enemy));

			// A hover during a drag does not count; a selected enemy keeps its outline and colour.
			dragging.Value = true;
			Host.Step();
			Assert.Equal(Color.clear, Outline(enemy));
			Assert.Equal(gvs.notMineDarkenColor, Body(enemy));
			enemy.GetComponent<Selectable>().OnSelect(null);
			Host.Step();
			Assert.Equal(gvs.notMineSelectedOutlineColor, Outline(enemy));
			Assert.Equal(Color.white, Body(enemy));
		}

		static GameObject Module(string name, ModuleData.Type type, Transform parent = null) {
			var go = new GameObject(name) { tag = "Module" };
			go.transform.SetParent(parent, false);
			go.AddComponent<PlayMakerFSM>();
			var m = go.AddComponent<ModuleData>();
			m.type = type;
			m.operatorSpots = new CrewAssignmentSpot[0];
			return go;
		}

		[Fact]
		public void ASlotMarksWhereTheSelectedModuleCanGoNowOrOnceTheShipHasRoom() {
			var selection = FsmBuilder.Global(new FsmArray("g selection"));
			var uiSelected = FsmBuilder.Global(new FsmGameObject("g selected ui go"));
			PlayMakerFSM Manager(string tag) {
				return FsmBuilder.Add(new GameObject(tag) { tag = tag }, "Selection").State("Idle").State("Wait movemodule target")
					.Transition("Idle", "move", "Wait movemodule target").Transition("Wait movemodule target", "done", "Idle");
			}
			PlayMakerFSM mgr = Manager("Selection manager"), uiMgr = Manager("UI selection manager");
			// A ship: its grid of sections, each holding slots (the slot's marks inside it).
			var ship = new GameObject("Ship").AddComponent<Ownership>();
			ship.SetOwner(Owner.Me);
			var grid = new GameObject("Grid").transform;
			grid.SetParent(ship.transform, false);
			Transform section = new GameObject("Section A").transform, other = new GameObject("Section B").transform;
			section.SetParent(grid, false);
			other.SetParent(grid, false);
			var slotGo = new GameObject("Slot");
			slotGo.transform.SetParent(section, false);
			slotGo.AddComponent<ModuleSlot>().acceptedModuleTypes = new[] { ModuleData.Type.Weapon, ModuleData.Type.ShieldGen };
			var slot = slotGo.AddComponent<HoverableModuleSlot>();
			GameObject now = slot.canPlaceHereVisualizer = new GameObject("can place"), later = slot.canPlaceHereLaterVisualizer = new GameObject("can place later");
			now.transform.SetParent(slotGo.transform, false);
			later.transform.SetParent(slotGo.transform, false);
			now.transform.rotation = Quaternion.Euler(0, 0, 90);
			GameObject laser = Module("Laser", ModuleData.Type.Weapon), reactor = Module("Reactor", ModuleData.Type.Reactor);
			System.Func<object[], string> marks = sel => {
				selection.Values = sel;
				Host.Step();
				return now.activeSelf ? "now" : later.activeSelf ? "later" : "-";
			};
			Assert.Equal("-", marks(new object[0])); // both marks start shown in the prefab and hide at Start
			Assert.Equal("-", marks(new object[] { laser }));
			mgr.SendEvent("move");
			Assert.Equal("now", marks(new object[] { laser }));
			Assert.Equal(Quaternion.identity, now.transform.rotation);
			Assert.Equal("-", marks(new object[] { reactor }));
			Assert.Equal("-", marks(new object[] { laser, laser }));
			Assert.Equal("-", marks(new object[] { "Laser" }));

			// A module anywhere in the ship's sections (or in the slot) makes it "later".
			var installed = Module("Shield", ModuleData.Type.ShieldGen, other);
			Assert.Equal("later", marks(new object[] { laser }));
			Object.DestroyImmediate(installed);
			mgr.SendEvent("done");
			Assert.Equal("-", marks(new object[] { laser }));
			uiMgr.SendEvent("move");
			Assert.Equal("now", marks(new object[] { laser }));
			uiMgr.SendEvent("done");
			uiSelected.Value = new GameObject("module icon") { layer = LayerMask.NameToLayer("UI") };
			Module("Shield", ModuleData.Type.ShieldGen, slotGo.transform);
			Assert.Equal("later", marks(new object[] { laser }));
			ship.SetOwner(Owner.Enemy);
			Assert.Equal("-", marks(new object[] { laser }));
		}

		[Fact]
		public void AnInterfaceItemIsHoveredWhileTheCursorHintNamesIt() {
			var early = new GameObject("early").AddComponent<HoverableUI>();
			early.gameObject.AddComponent<SelectableReactsToCursorHint>().cursorHint = "repair";
			Host.Step(); // no "g cursor hint" yet: it never reacts
			var hint = FsmBuilder.Global(new FsmString("g cursor hint"));
			var button = new GameObject("Repair button").AddComponent<HoverableUI>();
			var world = button.gameObject.AddComponent<Hoverable>(); // gets the forwarded hover
			button.gameObject.AddComponent<SelectableReactsToCursorHint>().cursorHint = "repair";
			var blank = new GameObject("blank").AddComponent<HoverableUI>();
			blank.gameObject.AddComponent<SelectableReactsToCursorHint>().cursorHint = ""; // as a scene leaves it unset
			button.hoverText = "Repair\\nthe hovered part";
			var text = new FsmString();
			Run(new string[0], new UIHoverManager { storeGameObject = new FsmGameObject(), storeHoverText = text });
			Assert.False(button.hover);

			hint.Value = "repair";
			Host.Step();
			Assert.True(button.hover && world.hover);
			Assert.False(early.hover || blank.hover);
			Assert.Equal("Repair\nthe hovered part", text.Value);
			// Only a change of the hint sends the events: a pointer that left stays gone.
			button.OnPointerExit(null);
			Host.Step(2);
			Assert.False(button.hover);
			hint.Value = "repair module";
			Host.Step();
			hint.Value = "repair";
			Host.Step();
			Assert.True(button.hover);
			hint.Value = "";
			Host.Step();
			Assert.False(button.hover || world.hover || blank.hover);
			Assert.Equal("", text.Value);
		}
	}
}
