// More of job 20's visuals: UI colour overrides, state darkening and crew icons, camera-sized quads and beams, rect copies, space edges, repel, delayed destroys, the fighter fly-in.
using HutongGames.PlayMaker;
using SOLRETOR.Battle;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.UI;
using StandIns;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Owner = SOLRETOR.Ownership.Owner;

namespace SOLRETOR.Tests {
	public class VisualsMoreTests : GameTest {
		// A camera tagged "MainCamera" under a view parent tagged as the scene holds it.
		static Camera ViewCamera(string viewTag, float size) {
			var view = new GameObject(viewTag) { tag = viewTag };
			var cam = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			cam.transform.SetParent(view.transform, false);
			cam.orthographicSize = size;
			return cam;
		}

		static ModuleData Module(GameObject ship, ModuleData.Type type) {
			var go = new GameObject(type.ToString()) { tag = "Module" };
			go.transform.SetParent(ship.transform, false);
			FsmBuilder.Add(go, "Module");
			go.AddComponent<Ownership>().SetOwner(Owner.Inherit);
			var m = go.AddComponent<ModuleData>();
			m.type = type;
			m.health = m.maxHealth = 10;
			m.operatorSpots = m.repairSpots = new CrewAssignmentSpot[0];
			return m;
		}

		[Fact]
		public void UiColourTintsGraphicsAndWorldRenderersKeepingTheirAlpha() {
			var vs = new GameObject("Visual settings") { tag = "Global visual settings" }.AddComponent<GlobalVisualSettings>();
			vs.uiColor = Color.green;
			var button = new GameObject("Button", typeof(RectTransform)).AddComponent<Button>();
			var label = new GameObject("Label", typeof(RectTransform)).AddComponent<Text>();
			label.transform.SetParent(button.transform, false);
			label.color = new Color(1, 1, 1, 0.8f);
			label.gameObject.AddComponent<SelectableAwareUIColorOverride>();
			var marker = new GameObject("Marker").AddComponent<MeshRenderer>();
			var shared = marker.sharedMaterial = new Material(Shader.Find("Sprites")) { color = new Color(1, 1, 1, 0.5f) };
			marker.gameObject.AddComponent<UIColorOverrideForWorld>();
			Host.Step();
			Assert.Equal(new Color(0, 1, 0, 0.8f), label.color);
			Assert.Equal(new Color(0, 1, 0, 0.5f), marker.material.color);
			Assert.Equal(new Color(1, 1, 1, 0.5f), shared.color); // the renderer's own copy was tinted

			// Not interactable: the alpha from Start halved.
			button.interactable = false;
			Host.Step();
			Assert.Equal(new Color(0, 1, 0, 0.4f), label.color);

			// A fade on the world marker survives a colour change; only RGB follows.
			marker.material.color = new Color(0, 1, 0, 0.2f);
			vs.uiColor = Color.red;
			button.interactable = true;
			Host.Step();
			Assert.Equal(new Color(1, 0, 0, 0.8f), label.color);
			Assert.Equal(new Color(1, 0, 0, 0.2f), marker.material.color);
		}

		[Fact]
		public void SelectedOwnReactorDarkensTheFloorAndCrewIconsShowWoundsAndHunger() {
			var ship = new GameObject("Ship") { tag = "IntViewShip" };
			ship.AddComponent<Ownership>().SetOwner(Owner.Me);
			ship.AddComponent<Ship>();
			var reactor = Module(ship, ModuleData.Type.Reactor);
			var engine = Module(ship, ModuleData.Type.Engine);
			var floor = new GameObject("Floor").AddComponent<SpriteRenderer>();
			floor.color = Color.cyan;
			floor.gameObject.AddComponent<DarkenWhenPowerManagement>();
			var enemyFloor = new GameObject("Enemy floor").AddComponent<SpriteRenderer>();
			enemyFloor.gameObject.AddComponent<DarkenWhenPowerManagement>().requireReactorOwner = Owner.Enemy;
			var dark = new Color(0.3f, 0.3f, 0.3f);
			var events = new GameObject("EventSystem").AddComponent<EventSystem>();
			Host.Step();
			Assert.Equal(Color.cyan, floor.color);
			events.SetSelectedGameObject(reactor.gameObject);
			Host.Step();
			Assert.Equal(dark, floor.color);
			Assert.Equal(Color.white, enemyFloor.color);
			events.SetSelectedGameObject(engine.gameObject);
			Host.Step();
			Assert.Equal(Color.cyan, floor.color);
			events.SetSelectedGameObject(reactor.gameObject);
			reactor.PackForStoring();
			Host.Step();
			Assert.Equal(Color.cyan, floor.color);

			// The icons sit upright under a turned crewmember; wounded below max health, unhappy while starving.
			var crew = new GameObject("Crew") { tag = "Crewmember" };
			crew.AddComponent<Ownership>().SetOwner(Owner.Enemy);
			var eats = crew.AddComponent<ResourceConsumer>();
			eats.organicsConsumptionSpeed = 100; // no player data to eat from
			eats.enabled = false;
			var cm = crew.AddComponent<Crewmember>();
			crew.transform.rotation = Quaternion.Euler(0, 0, 90);
			var icons = new GameObject("Icons").AddComponent<CrewStatusVisualizers>();
			icons.transform.SetParent(crew.transform, false);
			icons.wounded = new GameObject("Wounded");
			icons.unhappy = new GameObject("Unhappy");
			Host.Step();
			Assert.True(icons.transform.rotation == Quaternion.identity);
			Assert.False(icons.wounded.activeSelf);
			Assert.False(icons.unhappy.activeSelf);
			cm.health = 7;
			eats.enabled = true;
			Host.Step();
			Assert.True(icons.wounded.activeSelf);
			Assert.True(icons.unhappy.activeSelf);
		}

		[Fact]
		public void QuadsBeamsAndRectsFollowTheirCamerasAndSources() {
			Host.SetScreen(1620, 1080);
			var sector = ViewCamera("Sector view camera", 5);
			var intview = ViewCamera("Internal view camera", 8);
			var quad = new GameObject("Scanlines").AddComponent<MeshRenderer>();
			quad.transform.SetParent(sector.transform, false);
			quad.sharedMaterial = new Material(Shader.Find("Scanlines"));
			quad.sharedMaterial.mainTexture = new Texture2D(4, 270);
			quad.gameObject.AddComponent<KeepScanlineSize>();
			var beam = new GameObject("Beam").AddComponent<LineRenderer>();
			var corr = beam.gameObject.AddComponent<BeamSizeCorrector>();
			corr.lineRenderer = beam;
			corr.factor = 0.1f;
			corr.linearity = 1;
			var sectorBeam = new GameObject("Sector beam").AddComponent<LineRenderer>();
			var sectorCorr = sectorBeam.gameObject.AddComponent<BeamSizeCorrector>();
			sectorCorr.lineRenderer = sectorBeam;
			sectorCorr.cam = SceneCamera.Sector;
			Host.Step();
			Assert.Equal(new Vector3(15, 10, 2), quad.transform.localScale);
			Assert.Equal(new Vector2(4, 4), quad.material.mainTextureScale);
			Assert.Equal(0.9f, beam.widthMultiplier, 4);
			Assert.Equal(5f, sectorBeam.widthMultiplier);

			// Zoom and screen height change: the quad and texture follow; a beam is set again only when its zoom changes.
			Host.SetScreen(810, 540);
			sector.orthographicSize = 10;
			sectorBeam.widthMultiplier = 3;
			beam.widthMultiplier = 3;
			Host.Step();
			Assert.Equal(new Vector3(30, 20, 2), quad.transform.localScale);
			Assert.Equal(new Vector2(2, 2), quad.material.mainTextureScale);
			Assert.Equal(10f, sectorBeam.widthMultiplier);
			Assert.Equal(3f, beam.widthMultiplier);

			// A rect copies the source's position and width (not height), follows a new source, keeps still while it is inactive.
			var a = new GameObject("Source A", typeof(RectTransform)).GetComponent<RectTransform>();
			a.sizeDelta = new Vector2(120, 40);
			a.localPosition = new Vector3(10, 20, 0);
			var b = new GameObject("Source B", typeof(RectTransform)).GetComponent<RectTransform>();
			b.sizeDelta = new Vector2(60, 30);
			b.localPosition = new Vector3(-5, 0, 0);
			var copy = new GameObject("Copy", typeof(RectTransform)).AddComponent<CopyTransformRect>();
			var t = (RectTransform)copy.transform;
			copy.source = a.gameObject;
			copy.position = copy.width = true;
			Host.Step();
			Assert.Equal(new Vector3(10, 20, 0), t.localPosition);
			Assert.Equal(new Vector2(120, 100), t.rect.size);
			copy.source = b.gameObject;
			Host.Step();
			Assert.Equal(new Vector3(-5, 0, 0), t.localPosition);
			Assert.Equal(60f, t.rect.width);
			b.gameObject.SetActive(false);
			b.sizeDelta = new Vector2(300, 30);
			Host.Step();
			Assert.Equal(60f, t.rect.width);
		}

		[Fact]
		public void SpaceEdgesRepelAndDelayedDestroys() {
			var rig = new GameObject("Sector view camera") { tag = "Sector view camera" };
			var cc = rig.AddComponent<CameraController>();
			cc.targetCamera = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			cc.targetCamera.transform.SetParent(rig.transform, false);
			cc.sceneCharacteristics = new GameObject("Scene").AddComponent<SceneCharacteristics>();
			cc.sceneCharacteristics.width = 20;
			cc.sceneCharacteristics.height = 10;
			var edges = new GameObject("Edges").AddComponent<SpaceBoundary>();
			edges.cameraController = cc;
			edges.createOnStart = true;
			edges.hardEdgeContainer = new GameObject("Hard");
			edges.softEdgeContainer = new GameObject("Soft");
			var old = new GameObject("Old edge").AddComponent<BoxCollider2D>();
			old.transform.SetParent(edges.softEdgeContainer.transform, false);

			// A ship in the middle of the scene, touching a rock on layer 8 to its right.
			var ship = new GameObject("Ship");
			ship.transform.position = new Vector3(10, 5, 0);
			var body = ship.AddComponent<Rigidbody2D>();
			body.gravityScale = 0;
			ship.AddComponent<CircleCollider2D>().isTrigger = true;
			var repel = ship.AddComponent<SoftRepel2D>();
			repel.references.rigidbody2d = body;
			var rock = new GameObject("Rock") { layer = 8 };
			rock.transform.position = new Vector3(10.5f, 5, 0);
			rock.AddComponent<CircleCollider2D>();

			var debris = new GameObject("Debris");
			debris.AddComponent<DestroyDelayed>();
			var flash = new GameObject("Flash");
			flash.AddComponent<DestroyDelayed>().realtime = true;
			Host.Step(3);
			var hard = edges.hardEdgeContainer.GetComponents<BoxCollider2D>();
			var soft = edges.softEdgeContainer.GetComponents<BoxCollider2D>();
			Assert.True(old == null);
			Assert.Equal(4, hard.Length);
			Assert.Equal(4, soft.Length);
			Assert.All(hard, c => Assert.False(c.isTrigger));
			Assert.All(soft, c => Assert.True(c.isTrigger));
			// Top (at negative y), bottom, left, right; top and bottom long enough to cover the corners.
			Assert.Equal(new[] { new Vector2(10, -15), new Vector2(10, 25), new Vector2(-15, 5), new Vector2(35, 5) }, System.Array.ConvertAll(hard, c => c.offset));
			Assert.Equal(new[] { new Vector2(60, 10), new Vector2(60, 10), new Vector2(10, 50), new Vector2(10, 50) }, System.Array.ConvertAll(hard, c => c.size));
			Assert.Equal(new Vector2(10, -10.5f), soft[0].offset);
			Assert.Equal(new Vector2(60, 19), soft[0].size);

			// Pushed away from the rock with the constant force from the second touching frame on; a mask without layer 8 stops it.
			Assert.Equal(-10f / 60, body.velocity.x, 4);
			Assert.Equal(0f, body.velocity.y, 4);
			repel.repelByLayers = ~(1 << 8);
			Host.Step(2);
			Assert.Equal(-20f / 60, body.velocity.x, 4); // the force of the last touching frame still applies

			// Paused: only the real-time destroy goes at its second.
			Time.timeScale = 0;
			Host.Step(60);
			Assert.True(flash == null);
			Assert.False(debris == null);
			Time.timeScale = 1;
			Host.Step(60);
			Assert.True(debris == null);
		}

		[Fact]
		public void FighterFliesInFromTheLeftAfterItsDelay() {
			Transform[] fighters = new Transform[3];
			PlayMakerFSM[] machines = new PlayMakerFSM[3];
			for (int i = 0; i < 3; i++) {
				fighters[i] = new GameObject("Fighter").transform;
				fighters[i].position = new Vector3(200, 10, 0);
				var cam = new GameObject("Fighter camera");
				cam.transform.SetParent(fighters[i], false);
				float time = i == 2 ? 0 : 1;
				var fly = new AnimateFlyIn { delay = new FsmFloat { Value = i == 2 ? 0 : 0.5f }, randomMinTime = new FsmFloat { Value = time },
					randomMaxTime = new FsmFloat { Value = time }, fighterCamera = new FsmGameObject { Value = cam }, doneEvent = Ev("done"), realTime = i > 0 };
				machines[i] = FsmBuilder.Add(fighters[i].gameObject, "Fly in").State("Fly", fly).State("Done").Transition("Fly", "done", "Done");
			}
			// Paused from the start: only the real-time one moves.
			Time.timeScale = 0;
			Host.Step(4, 0.25f);
			Assert.Equal(new Vector3(200, 10, 0), fighters[0].position);
			Assert.Equal("Done", machines[2].ActiveStateName); // no duration: at its place at once
			Assert.Equal(new Vector3(200, 10, 0), fighters[2].position);
			// The real-time one: 110 units to the left at the end of the delay, a quarter of the way a quarter second later.
			Assert.Equal(new Vector3(117.5f, 10, 0), fighters[1].position);
			Assert.Equal("Fly", machines[1].ActiveStateName);
			Host.Step(5, 0.25f);
			Assert.Equal(new Vector3(200, 10, 0), fighters[1].position);
			Assert.Equal("Done", machines[1].ActiveStateName);
			Assert.Equal("Fly", machines[0].ActiveStateName);
			Time.timeScale = 1;
			Host.Step(8, 0.25f);
			Assert.Equal("Done", machines[0].ActiveStateName);
		}
	}
}
