// Job 18, text effects: typed-out texts over a world object, animated and counted values, formatted times.
using System.Linq;
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SOLRETOR.Tests {
	/// <summary>
	/// Tests texts typed over world objects, animated strings, counted values, formatted times and
	/// the loading dots. Each is run through a small machine or a component and stepped frame by
	/// frame by the host. Scene puts a camera under the tagged starmap view and sets both character
	/// times in the global visual settings to 0.1 s; the frame counts the tests wait on follow from
	/// those values. Canvas adds the tagged root where each label's shown Text is looked up.
	/// </summary>
	public class TextEffectsTests : GameTest {
		/// <summary>
		/// Kept so a test can change the animation character time after Scene has run.
		/// </summary>
		GlobalVisualSettings gvs;
		Transform canvas;

		// The starmap camera (1024x768 screen, size 5 at the origin), the visual settings and the UI canvas.
		void Scene(bool withCanvas = true) {
			var cam = new GameObject("Camera") { tag = "MainCamera" };
			cam.transform.SetParent(new GameObject("Starmap view") { tag = "Starmap view camera" }.transform, false);
			cam.transform.position = new Vector3(0, 0, -10);
			cam.AddComponent<Camera>();
			gvs = new GameObject("Visual settings") { tag = "Global visual settings" }.AddComponent<GlobalVisualSettings>();
			gvs.ttyCharTime = 0.1f;
			gvs.animationCharTime = 0.1f;
			if (withCanvas) Canvas();
		}

		/// <summary>
		/// Separate from Scene, so a test can create the canvas after a label has already fired.
		/// </summary>
		void Canvas() {
			canvas = new GameObject("Canvas", typeof(RectTransform)) { tag = "Canvas root" }.transform;
			canvas.gameObject.AddComponent<Canvas>();
		}

		static TtyEffectText Label(Vector3 at) {
			var go = new GameObject("Label");
			go.transform.position = at;
			return go.AddComponent<TtyEffectText>();
		}

		/// <summary>
		/// LINQ's Single throws unless exactly one Text, inactive ones included, is under the
		/// canvas, so each test uses Shown with only one label.
		/// </summary>
		Text Shown() { return canvas.GetComponentsInChildren<Text>(true).Single(); }

		// A machine whose start state runs the actions; each event leads to a state of its name.

		[Fact]
		public void AFiredTextTypesOutOverTheObjectAndEndsAfterItsTime() {
			Scene();
			var label = Label(new Vector3(1, 2, 0));
			// The text holds a literal backslash and n, and the final shown text has a real
			// newline, so typing turns that pair into a line break.
			var f = Run(new[] { "done" }, new FireTtyEffectText { gameObject = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = label.gameObject },
				text = "Hi <b>there</b>\\nall", color = Color.yellow, timeToLive = 3, clearOnExit = true, finisedEvent = FsmEvent.GetFsmEvent("done"), everyFrame = true });
			var shown = Shown();
			Assert.Equal("WorldSpaceUIText (Label)", shown.name);
			var seen = new System.Collections.Generic.List<string>();
			// Records each distinct shown text over 150 frames, so the list holds the typing
			// stages rather than one entry per frame.
			for (int i = 0; i < 150; i++) {
				Host.Step();
				if (seen.LastOrDefault() != shown.text) seen.Add(shown.text);
			}
			// A tag never shows half typed: at the b tag the text jumps to an empty bold pair, and
			// the letters then go inside it.
			Assert.Equal(new[] { "", "H", "Hi", "Hi ", "Hi <b></b>", "Hi <b>t</b>", "Hi <b>th</b>" }, seen.Take(7));
			Assert.Equal("Hi <b>there</b>\nall", seen.Last());
			Assert.Equal(Color.yellow, shown.color);
			// A label at world (1, 2) lands at 76.8 + 17 and 153.6 + 9 on the canvas, each to 2
			// decimals. The label at (-1, 0) in a later test gives -76.8 + 17.
			Assert.Equal(76.8f + 17, shown.transform.localPosition.x, 2);
			Assert.Equal(153.6f + 9, shown.transform.localPosition.y, 2);
			Assert.Equal("Run", f.ActiveStateName);
			// With a 3 s time to live, the machine is still in Run after 150 frames and done 40
			// frames later. Because clearOnExit is set, the label's text is then empty.
			Host.Step(40);
			Assert.Equal("done", f.ActiveStateName);
			Assert.Equal("", label.text);
		}
		[Theory]
		[InlineData("plain", "plain")]
		[InlineData("<color=red>x<size=3>y", "<color=red>x<size=3>y</color></size>")]
		[InlineData("<i>done</i> <b>half</", "<i>done</i> <b>half</b>")]
		public void FixMarkupClosesOpenTagsAndCutsAHalfTypedOne(string typed, string shown) {
			// An unclosed tag is closed at the end, in the order it was opened. A half-typed
			// closing tag is completed, as in the third case.
			Assert.Equal(shown, AnimateText.FixMarkup(typed));
		}

		[Fact]
		public void AnimatedTextGrowsByTheCharTimeAndTellsWhenDone() {
			Scene();
			var store = new FsmString();
			var f = Run(new[] { "done" }, new AnimateText { text = "<b>Go</b>!", storeAnimatedText = store, doneEvent = FsmEvent.GetFsmEvent("done") });
			Assert.Equal("", store.Value);
			// Counted from the start: 17 frames show the empty bold pair, 53 the whole bold word,
			// and 59 the trailing !, when done also fires.
			Host.Step(17);
			Assert.Equal("<b></b>", store.Value);
			Assert.Equal("Run", f.ActiveStateName);
			Host.Step(36);
			Assert.Equal("<b>Go</b>", store.Value);
			Host.Step(6);
			Assert.Equal("<b>Go</b>!", store.Value);
			Assert.Equal("done", f.ActiveStateName);

			// A zero character time shows the whole text on entering and sends done with no step.
			gvs.animationCharTime = 0;
			f = Run(new[] { "done" }, new AnimateText { text = "all at once", storeAnimatedText = store, doneEvent = FsmEvent.GetFsmEvent("done") });
			Assert.Equal("all at once", store.Value);
			Assert.Equal("done", f.ActiveStateName);
		}

		[Fact]
		public void TypingFollowsTheVisibilityRealTimeAndLifetimeSettings() {
			Scene();
			var label = Label(Vector3.zero);
			Host.Step();
			var shown = Shown();
			label.FireAndForget("Paused\\nstill", Color.white, 1, true, true);
			// With the time scale at 0, this fire still types up to its line break in 45 frames
			// and finishes 20 frames later, so its typing and lifetime follow real time.
			Time.timeScale = 0;
			Host.Step(45);
			Assert.Equal("Paused\n", shown.text);
			Assert.False(label.IsDone);
			Host.Step(20);
			Assert.True(label.IsDone);
			Time.timeScale = 1;

			label.FireAndForget("Whole", Color.red, -1, false, false);
			Host.Step(2); // the label's own update runs before the typing's
			Assert.Equal("Whole", shown.text);
			Assert.Equal(Color.red, shown.color);
			// Effect visibility off makes later fires change nothing. The text stays Whole, and
			// the Hidden fire never finishes even after 600 frames.
			Run(new string[0], new TtyEffectControls { effectVisibility = false });
			label.FireAndForget("Hidden", Color.red, -1, false, false);
			Host.Step(600);
			Assert.Equal("Whole", shown.text);
			Assert.False(label.IsDone);

			var ui = new GameObject("ui").AddComponent<Text>();
			var runner = new GameObject("runner").AddComponent<AnimateLoadingText>(); // any behaviour runs the coroutine
			// ForUI types straight into a given Text as a coroutine at 0.1 s per character. After
			// 8 frames one character shows, and after 38 the whole text with its newline.
			runner.StartCoroutine(TtyEffectText.ForUI(ui, "ab\\nc", 0.1f));
			Host.Step(8);
			Assert.Equal("a", ui.text);
			Host.Step(30);
			Assert.Equal("ab\nc", ui.text);
		}

		[Fact]
		public void TheWorldLabelWaitsForItsCanvasAndHidesWithoutItsCamera() {
			Scene(withCanvas: false);
			var label = Label(new Vector3(-1, 0, 0));
			// The label fires before any canvas exists, and its text appears two steps after the
			// canvas is made.
			label.FireAndForget("Here", Color.green, -1, false, false);
			Host.Step();
			Canvas();
			Host.Step(2);
			var shown = Shown();
			Assert.Equal("Here", shown.text);
			Assert.Equal(-76.8f + 17, shown.transform.localPosition.x, 2);
			// Bound to the sector camera, which this scene lacks, the label's text is deactivated.
			// Back on the starmap it shows again, and disabling the component removes the Text
			// from the canvas.
			label.GetComponent<WorldSpaceUIText>().sceneCamera = SceneCamera.Sector;
			Host.Step();
			Assert.False(shown.gameObject.activeSelf);
			label.GetComponent<WorldSpaceUIText>().sceneCamera = SceneCamera.Starmap;
			Host.Step();
			Assert.True(shown.gameObject.activeSelf);
			label.GetComponent<WorldSpaceUIText>().enabled = false;
			Host.Step();
			Assert.Empty(canvas.GetComponentsInChildren<Text>(true));
		}

		[Theory]
		[InlineData(0f, 100f, 1f, 0f, 28, "50 %", false)]
		[InlineData(0f, 100f, 1f, 0f, 59, "100 %", true)]
		[InlineData(10f, 0f, 0f, 20f, 13, "5 %", false)]
		[InlineData(10f, 0f, 0f, 20f, 28, "0 %", true)]
		[InlineData(5f, 5f, 1f, 0f, 0, "5 %", true)]
		[InlineData(0f, 100f, 0f, 0f, 600, "0 %", false)]
		public void TheCounterRunsByDurationOrSpeed(float from, float to, float duration, float speed, int frames, string shown, bool done) {
			// Going 0 to 100 over 1 s reads 50 % after 28 frames and is done after 59. At speed
			// 20, 10 reaches 5 after 13 frames and 0 by 28. Equal ends are done at once. With
			// neither duration nor speed, the value stays at its start after 600 frames.
			var text = new FsmString();
			var isDone = new FsmBool();
			var f = Run(new[] { "done" }, new ValueCounter { fromValue = from, toValue = to, duration = duration, speed = speed, format = "{0:0} %", storeString = text, storeFloat = new FsmFloat(), storeDone = isDone, finishedEvent = FsmEvent.GetFsmEvent("done") });
			Host.Step(frames); // entering counts one frame, the first frame's update another
			Assert.Equal(shown, text.Value);
			Assert.Equal(done, isDone.Value);
			Assert.Equal(done ? "done" : "Run", f.ActiveStateName);
		}

		[Theory]
		[InlineData(90061, 99999f, "01:01:01 day 1")]
		[InlineData(0, 3725.9f, "01:02:05 day 0")]
		public void TimesAreFormattedInDaysHoursMinutesAndSeconds(int secondsInt, float secondsFloat, string shown) {
			// In the first case the int total is used and the float ignored: 90061 s is 1 day, 1
			// h, 1 min and 1 s. With the int at 0, the float 3725.9 gives 3725 s, which is 1 h, 2
			// min, 5 s on day 0, so the fraction is dropped.
			var store = new FsmString();
			Run(new string[0], new FormatTime { totalSecondsInt = secondsInt, totalSecondsFloat = secondsFloat, storeString = store });
			Assert.Equal(shown, store.Value);
		}

		[Fact]
		public void TheLoadingTextAddsADotASecondAndStartsOver() {
			var t = new GameObject("loading").AddComponent<AnimateLoadingText>();
			t.loadingText = new GameObject("text").AddComponent<Text>();
			Host.Step();
			Assert.Equal("Loading ", t.loadingText.text);
			// Three one-second steps show two dots, and two more seconds bring the text back to
			// none, so the dots count up and start over.
			Host.Step(3, 1f);
			Assert.Equal("Loading ..", t.loadingText.text);
			Host.Step(2, 1f);
			Assert.Equal("Loading ", t.loadingText.text);
		}
	}
}
