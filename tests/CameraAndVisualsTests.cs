// Job 20, camera and visuals: the camera controller, scene fitting, backgrounds, animations and the components that follow objects.
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.UI;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SOLRETOR.Tests {
	/// <summary>
	/// Each test builds a camera rig or a visual component in code, feeds input through Host, steps
	/// frames and checks positions, sizes and colours. The screen is 1024 by 768 unless a test sets
	/// it otherwise, and the main camera's size starts at 5.
	/// </summary>
	public class CameraAndVisualsTests : GameTest {
		// The sector view as the scene holds it: the controller on the tagged parent, the main camera under it.
		static CameraController Rig(float w = 8, float h = 6) {
			// Puts the mouse at the screen centre, away from the edges where the view scrolls.
			Host.SetMousePosition(new Vector3(512, 384, 0));
			var rig = new GameObject("Sector view camera") { tag = "Sector view camera" };
			var camGo = new GameObject("Camera") { tag = "MainCamera" };
			camGo.transform.SetParent(rig.transform, false);
			var cc = rig.AddComponent<CameraController>();
			cc.targetCamera = camGo.AddComponent<Camera>();
			// Links the camera back to its controller.
			camGo.AddComponent<CameraControllerCamera>().cameraController = cc;
			// Rig(0) leaves the controller with no scene bounds.
			if (w > 0) cc.sceneCharacteristics = Scene(w, h);
			return cc;
		}

		static SceneCharacteristics Scene(float w, float h) {
			var sc = new GameObject("Scene").AddComponent<SceneCharacteristics>();
			sc.width = w;
			sc.height = h;
			return sc;
		}

		/// <summary>
		/// Holds the key down for the given frames, then releases it.
		/// </summary>
		static void Key(KeyCode k, int frames) {
			Host.SetKey(k, true);
			Host.Step(frames);
			Host.SetKey(k, false);
		}

		static void Near(Vector3 expected, Vector3 actual) {
			// Compares within 0.01 units, with both vectors in the message on failure.
			Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", was " + actual);
		}

		[Fact]
		public void CameraPansZoomsAndStaysInsideTheScene() {
			var cc = Rig();
			Host.Step();
			// D for a second at size 5 and key sensitivity 2 would go 10 right; the 8-wide scene stops it at 4.
			Key(KeyCode.D, 60);
			// Up for 12 frames is 0.2 s, giving 0.2 * 2 * 5 = 2 up, inside the half-height of 3.
			Key(KeyCode.UpArrow, 12);
			Near(new Vector3(4, 2, 0), cc.targetPosition);
			// A hundred and twenty frames let the transform ease onto the target.
			Host.Step(120);
			Near(new Vector3(4, 2, 0), cc.transform.position);

			// A wheel step of 2 takes 20 % of the size off, eased in over the frames.
			Host.SetMouseScroll(new Vector2(0, 2));
			Host.Step();
			Assert.Equal(4f, cc.targetZoom, 3);
			// After one frame the real size is only partway to 4.
			Assert.InRange(cc.targetCamera.orthographicSize, 4.01f, 4.99f);
			Host.Step(120);
			Assert.Equal(4f, cc.targetCamera.orthographicSize, 2);
		}

		[Fact]
		public void TrackingFollowsAnObjectAndRestoresTheViewAfter() {
			var cc = Rig();
			// Instant tracking snaps straight to the object, and the tracking stack lets the view
			// from before tracking come back afterwards.
			cc.objectTrackingStack = cc.instantTracking = true;
			cc.objectTrackingFixedZoom = 3;
			var ship = new GameObject("Ship").transform;
			ship.position = new Vector3(2, 1, 0);
			Host.Step();
			cc.SetObjectToTrack(ship, true);
			// The camera is on the ship at once.
			Near(new Vector3(2, 1, 0), cc.transform.position);
			Host.Step();
			Assert.Equal(3f, cc.targetCamera.orthographicSize);
			ship.position = new Vector3(-10, 1, 0);
			Host.Step();
			// The ship at x -10 is followed only to x -4, the left edge of the 8-wide scene.
			Near(new Vector3(-4, 1, 0), cc.transform.position);

			// Tracking off: back to the stored view and zoom, eased.
			cc.SetObjectToTrack(null, false);
			Host.Step(180);
			// The view from before tracking was at the origin with size 5.
			Near(Vector3.zero, cc.transform.position);
			Assert.Equal(5f, cc.targetCamera.orthographicSize, 2);
		}

		[Fact]
		public void MouseDragScreenEdgeAndPixelPerfectKey() {
			var cc = Rig(0);
			Host.Step();
			// Middle-button drag a tenth of the screen right: the view goes 0.1 * 10 * 1.1 * aspect the other way.
			Host.SetMouseButton(2, true);
			Host.Step();
			Host.SetMousePosition(new Vector3(512 + 102.4f, 384, 0));
			Host.Step();
			Host.SetMouseButton(2, false);
			Assert.Equal(-0.1f * 11 * 1024 / 768, cc.targetPosition.x, 3);

			// At the right edge: sensitivity 10 * size 5 per second.
			float x = cc.targetPosition.x;
			Host.SetMousePosition(new Vector3(1020, 384, 0));
			Host.Step(6, 0.1f);
			// The mouse sits 4 pixels from the right edge for six 0.1 s steps: 10 * 5 * 0.6 = 30.
			Assert.Equal(x + 30, cc.targetPosition.x, 3);

			// P up: one screen pixel per 1/100 unit, the position snapped to it.
			Host.SetMousePosition(new Vector3(512, 384, 0));
			Key(KeyCode.P, 1);
			Host.Step();
			// At 100 pixels a unit, 768 pixels show 7.68 units, and half of that is the size 3.84.
			Assert.Equal(3.84f, cc.targetZoom, 4);
			// The position is snapped down to the next 0.01.
			Assert.Equal(Mathf.Floor((x + 30) * 100) / 100, cc.targetPosition.x, 4);
		}

		[Fact]
		public void SceneFittingAndPostProcessingCameraSwap() {
			var cc = Rig(0);
			// An off-centre start, which fitting resets to the origin.
			cc.transform.position = new Vector3(3, 3, 0);
			var scene = Scene(40, 20);
			FsmBuilder.Add(cc.gameObject).State("Fit", new AdjustCameraForScene { sceneCharacteristics = new FsmObject { Value = scene } });
			var bare = new GameObject("Minimap").AddComponent<Camera>();
			// A bare camera with no controller is fitted too.
			FsmBuilder.Add(bare.gameObject).State("Fit", new AdjustCameraForScene { sceneCharacteristics = new FsmObject { Value = scene } });
			// typeof(Camera) puts the camera on the object before the zoom component is added.
			var zoom = new GameObject("Zoomed", typeof(Camera)).AddComponent<SetZoomFromSceneCharacteristics>();
			zoom.sceneCharacteristics = scene;
			zoom.extraZoom = 1;
			zoom.everyFrame = true;
			Host.Step();
			Assert.Equal(Vector3.zero, cc.transform.position);
			// Size 10 is half of the 20-unit height.
			Assert.Equal(10f, cc.targetCamera.orthographicSize);
			Assert.Equal(10f, cc.targetZoom);
			Assert.Equal(10f, bare.orthographicSize);
			// 10 + extraZoom 1.
			Assert.Equal(11f, zoom.GetComponent<Camera>().orthographicSize);
			scene.height = 30;
			Host.Step();
			// everyFrame picks up the new height: 15 + 1.
			Assert.Equal(16f, zoom.GetComponent<Camera>().orthographicSize);

			// Settings choose the camera: its zoom carried over, only it active; out of range means the first.
			var plain = cc.targetCamera;
			var post = new GameObject("Post camera").AddComponent<Camera>();
			// The setting is chosen first. The object is deactivated while CameraPostProcessing is
			// added, so the component wakes only after cameraChoices is filled.
			Settings.PostProcessing = 1;
			cc.gameObject.SetActive(false);
			cc.gameObject.AddComponent<CameraPostProcessing>().cameraChoices = new[] { plain, post };
			cc.gameObject.SetActive(true);
			Host.Step();
			Assert.Same(post, cc.targetCamera);
			Assert.Equal(10f, post.orthographicSize);
			Assert.False(plain.gameObject.activeSelf);
			// Seven is out of range for the two choices, so the first is used.
			Settings.PostProcessing = 7;
			Host.Step();
			Assert.Same(plain, cc.targetCamera);
			Assert.True(plain.gameObject.activeSelf);
			Assert.False(post.gameObject.activeSelf);

			// The internal view bounds itself by the store's scene while the current POI is a store.
			var iv = cc.gameObject.AddComponent<IntviewCamera>();
			iv.intviewSceneCharacteristics = scene;
			iv.storeSceneCharacteristics = Scene(10, 10);
			// The global "POI" points at an object whose "is store" flag decides which scene
			// bounds the internal view.
			var poi = FsmBuilder.Add(new GameObject("POI")).Variable(new FsmBool("is store"));
			FsmBuilder.Global(new FsmGameObject("POI") { Value = poi.gameObject });
			Host.Step();
			Assert.Same(scene, cc.sceneCharacteristics);
			poi.FsmVariables.GetFsmBool("is store").Value = true;
			Host.Step();
			Assert.Same(iv.storeSceneCharacteristics, cc.sceneCharacteristics);
		}

		[Fact]
		public void ViewportFitsItsRectOnOverlayAndCameraCanvases() {
			// A 1024 by 768 canvas is centred at (512, 384), and a 200 by 100 area sits at local
			// (100, 50). The area's centre is at pixel (612, 434), so its lower-left corner is at
			// (512, 384).
			var canvasGo = new GameObject("Canvas", typeof(RectTransform));
			var canvas = canvasGo.AddComponent<Canvas>();
			canvasGo.transform.position = new Vector3(512, 384, 0);
			((RectTransform)canvasGo.transform).sizeDelta = new Vector2(1024, 768);
			var area = new GameObject("Map area", typeof(RectTransform));
			area.transform.SetParent(canvasGo.transform, false);
			((RectTransform)area.transform).sizeDelta = new Vector2(200, 100);
			area.transform.localPosition = new Vector3(100, 50, 0);
			var holder = new GameObject("Holder");
			holder.transform.rotation = Quaternion.Euler(0, 0, 30);
			// The holder is rotated 30 degrees; fitting is expected to reset the camera's world
			// rotation to identity.
			var fit = new GameObject("Map camera").AddComponent<FitViewportToRect>();
			fit.transform.SetParent(holder.transform, false);
			fit.sourceRect = area.AddComponent<CachedComponentProvider>();
			Host.Step();
			var cam = fit.GetComponent<Camera>();
			Assert.Equal(512f, cam.pixelRect.x, 2);
			Assert.Equal(384f, cam.pixelRect.y, 2);
			Assert.Equal(100f, cam.pixelRect.height, 2);
			Assert.True(fit.transform.rotation == Quaternion.identity);

			// On a camera canvas the corners are projected: a UI camera of size 384 centred on the canvas.
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			// With size 384 on a 768-high screen, one world unit is one pixel, and the canvas at
			// the origin maps to the screen centre. The area's left edge therefore lands at 512 +
			// 100 - 100.
			canvas.worldCamera = new GameObject("UI camera").AddComponent<Camera>();
			canvas.worldCamera.orthographicSize = 384;
			canvasGo.transform.position = Vector3.zero;
			Host.Step();
			Assert.Equal(512 + 100 - 100, cam.pixelRect.x, 2);
			Assert.Equal(200f, cam.pixelRect.width, 2);
		}

		[Fact]
		public void BackgroundsFollowTheSceneCamera() {
			var cc = Rig(0);
			// The camera sits at (10, 4) with size 5.
			cc.transform.position = new Vector3(10, 4, 0);
			var parallax = new GameObject("Stars").AddComponent<ParallaxBg>();
			parallax.sceneCamera = SceneCamera.Sector;
			parallax.transform.localPosition = new Vector3(0, 0, 50);
			var fixedBg = new GameObject("Nebula").AddComponent<FixedBg>();
			fixedBg.sceneCamera = SceneCamera.Sector;
			fixedBg.zoom = 2;
			var tilingGo = new GameObject("Tiles");
			var mat = tilingGo.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Tiles"));
			var tiling = tilingGo.AddComponent<TilingBackground>();
			tiling.cam = SceneCamera.Sector;
			var pixel = new GameObject("Icon").AddComponent<MakeSpriteRendererPixelPerfect>();
			pixel.cam = SceneCamera.Sector;
			pixel.pixelsPerUnit = 64;
			pixel.keepUpright = true;
			pixel.transform.rotation = Quaternion.Euler(0, 0, 45);
			Host.Step();
			// Parallax follows half of the camera's position and keeps its depth of 50.
			Assert.Equal(new Vector3(5, 2, 50), parallax.transform.localPosition);
			Assert.Equal(new Vector3(10, 4, 0), fixedBg.transform.localPosition);
			// The fixed background sits on the camera, scaled to size 5 times zoom 2.
			Assert.Equal(10f * Vector3.one, fixedBg.transform.localScale);
			Assert.Equal(new Vector3(10, 4, 10), tiling.transform.position);
			// The tiled quad sits at the camera's x and y at depth 10. It is 2 * 5 = 10 high and
			// 10 * 1024 / 768 wide.
			Near(new Vector3(10 * 1024f / 768, 10, 2), tiling.transform.localScale);
			Assert.Equal("Background", tilingGo.GetComponent<MeshRenderer>().sortingLayerName);
			// 10 units over 768 pixels, times 64 pixels a unit.
			Assert.Equal(10f / 768 * 64, pixel.transform.localScale.x, 5);
			Assert.True(pixel.transform.rotation == Quaternion.identity);

			// The texture scrolls by the camera's move times response / size.
			Vector2 before = mat.mainTextureOffset;
			cc.SetTargetPosition(new Vector3(15, 4, 0), true);
			Host.Step();
			// A 5-unit move * 0.02 / size 5 = 0.02 along x.
			Assert.Equal(before.x + 5 * 0.02f / 5, mat.mainTextureOffset.x, 5);
			Assert.Equal(before.y, mat.mainTextureOffset.y, 5);
		}

		[Fact]
		public void AnimationsChangeTheirValuesOverTime() {
			var go = new GameObject("Blinker");
			var sr = go.AddComponent<SpriteRenderer>();
			var rot = go.AddComponent<AnimateRotation>();
			rot.speed = 90;
			var spinReal = new GameObject("Real spinner").AddComponent<AnimateRotation>();
			spinReal.speed = 90;
			spinReal.realTime = true;
			var alpha = new GameObject("Alpha", typeof(Image)).AddComponent<AnimateSpriteAlpha>();
			alpha.alpha = AnimationCurve.Linear(0, 0, 1, 1);
			var color = go.AddComponent<AnimateSpriteColor>();
			color.red = AnimationCurve.Linear(0, 1, 1, 0);
			var frames = new GameObject("Frames").AddComponent<AnimateSpriteFrames>();
			frames.frames = new Sprite[4];
			for (int i = 0; i < 4; i++) frames.frames[i] = Sprite.Create(null, new Rect(i, 0, 1, 1), Vector2.zero);
			Host.Step(5, 0.1f);
			// Five 0.1 s steps turn 90 * 0.5 = 45 degrees, while the alpha and red curves are
			// expected at time 0.4 (0.4 and 1 - 0.4).
			Assert.Equal(45f, rot.transform.rotation.eulerAngles.z, 2);
			Assert.Equal(0.4f, alpha.GetComponent<Image>().color.a, 4);
			Assert.Equal(0.6f, sr.color.r, 4);
			Assert.Equal(1f, sr.color.a);
			Assert.Same(frames.frames[1], frames.GetComponent<SpriteRenderer>().sprite);
			Host.Step(7, 0.1f);
			Assert.Same(frames.frames[0], frames.GetComponent<SpriteRenderer>().sprite);

			// Paused: only the real-time one turns.
			Time.timeScale = 0;
			Host.Step(10, 0.1f);
			// Twelve steps of 0.1 s at 90 a second give 108, unchanged while paused. The real-time
			// spinner adds 10 * 0.1 * 90 = 90 more: 198.
			Assert.Equal(108f, rot.transform.rotation.eulerAngles.z, 2);
			Assert.Equal(198f, spinReal.transform.rotation.eulerAngles.z, 2);
			Time.timeScale = 1;

			// A one shot plays the curve once and switches itself off.
			alpha.enabled = false;
			// PlayOneShot is started on a disabled component; six 0.25 s steps run 1.5 s, past the
			// curve's end at 1.
			alpha.PlayOneShot();
			Host.Step(6, 0.25f);
			Assert.False(alpha.enabled);
			Assert.Equal(1f, alpha.GetComponent<Image>().color.a);
		}

		[Fact]
		public void UiFollowsWorldObjectsOnScreen() {
			var cc = Rig(0);
			Host.SetScreen(1000, 500);
			var target = new GameObject("Ship").transform;
			target.position = new Vector3(1.0017f, 2, 0);
			var link = new GameObject("Label").AddComponent<LinkUItoGO>();
			link.cam = SceneCamera.Sector;
			link.sourceTransform = target;
			link.screenOffset = new Vector3(10, 0, 7);
			link.pixelPerfect = true;
			var local = new GameObject("Local label").AddComponent<LinkUItoGO>();
			local.cam = SceneCamera.Sector;
			local.sourceTransform = target;
			local.setLocalPosition = true;
			var box = new GameObject("Box").transform;
			box.localScale = 3 * Vector3.one;
			box.rotation = Quaternion.Euler(0, 0, 20);
			var locker = target.gameObject.AddComponent<LockUiToGameObject>();
			locker.cam = SceneCamera.Sector;
			locker.posTransform = box;
			Host.Step();
			// Size 5 on 1000x500: 50 pixels a unit, the centre at (500, 250).
			Assert.Equal(new Vector3(560, 350, 7), link.transform.position);
			// setLocalPosition gives the offset from the screen centre instead.
			Near(new Vector3(50.085f, 100, 0), local.transform.localPosition);
			// The box is moved to the target's pixel, with its scale and rotation reset.
			Near(new Vector3(550.085f, 350, 0), box.position);
			Assert.Equal(Vector3.one, box.localScale);
			Assert.True(box.rotation == Quaternion.identity);
		}

		[Fact]
		public void CopiersOrientersAndStateVisuals() {
			var source = new GameObject("Source").transform;
			source.position = new Vector3(1, 2, 3);
			source.localScale = 2 * Vector3.one;
			var copy = new GameObject("Copy").AddComponent<CopyPosRotScale>();
			copy.source = source.gameObject;
			copy.position = copy.localScale = true;
			var orient = new GameObject("Fighter").AddComponent<OrientToPath>();
			orient.angleOffset = -90;
			var line = new GameObject("Beam").AddComponent<LineRendererEndpoints>();
			line.start = source.gameObject;
			line.end = orient.gameObject;
			Host.Step();
			// Moving from the origin to (-5, 0) heads 180 degrees; with the -90 offset, 90.
			orient.transform.position = new Vector3(-5, 0, 0);
			Host.Step();
			Assert.Equal(new Vector3(1, 2, 3), copy.transform.position);
			Assert.Equal(2 * Vector3.one, copy.transform.localScale);
			Assert.Equal(90f, orient.transform.rotation.eulerAngles.z, 3);
			var lr = line.GetComponent<LineRenderer>();
			// The line's second point is the end object's position.
			Assert.Equal(new Vector3(-5, 0, 0), lr.GetPosition(1));
			line.enabled = false;
			// Disabling the endpoints component also disables its LineRenderer.
			Assert.False(lr.enabled);
			source.gameObject.SetActive(false);
			source.position = Vector3.zero;
			Host.Step();
			// An inactive source is no longer copied.
			Assert.Equal(new Vector3(1, 2, 3), copy.transform.position);

			// The hull's wear shows through the shader value; the UI colour through the graphic.
			var ship = new GameObject("Ship").AddComponent<Ship>();
			ship.MaxHealthAdd = 10;
			var hull = new GameObject("Hull").AddComponent<ShipDamageVisualizer>();
			hull.transform.SetParent(ship.transform, false);
			var hullSprite = hull.gameObject.AddComponent<SpriteRenderer>();
			var vs = new GameObject("Visual settings") { tag = "Global visual settings" }.AddComponent<GlobalVisualSettings>();
			vs.uiColor = Color.green;
			var text = new GameObject("Label").AddComponent<Text>();
			text.color = new Color(1, 1, 1, 0.5f);
			text.gameObject.AddComponent<UIColorOverride>();
			Host.Step();
			// At full health there is no dissolve edge.
			Assert.Equal(0f, hullSprite.material.GetFloat("_DissolveEdgeRange"));
			// The text takes the green UI colour's RGB but keeps its own alpha of 0.5.
			Assert.Equal(new Color(0, 1, 0, 0.5f), text.color);
			ship.Health = 5;
			vs.uiColor = Color.red;
			Host.Step();
			// Half health gives an edge range of 0.25, and the new red is applied on the next
			// step.
			Assert.Equal(0.25f, hullSprite.material.GetFloat("_DissolveEdgeRange"), 4);
			Assert.Equal(new Color(1, 0, 0, 0.5f), text.color);
		}
	}
}
