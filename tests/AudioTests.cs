// Job 21, audio: UI sounds through the shared UI audio player, music fades, looping sections, mixer values and pitch by time scale.
using System.Linq;
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.UI;
using StandIns;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace SOLRETOR.Tests {
	public class AudioTests : GameTest {
		/// <summary>
		/// A silent mono clip at 44100 samples a second, so 10 s gives 441000 samples; the tests
		/// use only its name and length.
		/// </summary>
		static AudioClip Clip(string name, float seconds = 1) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }

		/// <summary>
		/// Tags the player "UI audio player" and sets default click and hover clips; every UI sound
		/// is asserted on the AudioSource it returns.
		/// </summary>
		static AudioSource UiPlayer() {
			var p = new GameObject("UI audio player") { tag = "UI audio player" }.AddComponent<UIAudioPlayer>();
			p.defaultButtonClick = Clip("click");
			p.defaultButtonHover = Clip("hover");
			return p.GetComponent<AudioSource>();
		}

		/// <summary>
		/// Clip names in play order, with null for a play that had no clip, so such plays still
		/// show as entries.
		/// </summary>
		static string[] Played(AudioSource s) { return s.played.Select(p => p.clip == null ? null : p.clip.name).ToArray(); }

		// What the event system's input module sends a button under the pointer.
		static void Hover(GameObject go) { ExecuteEvents.Execute<IPointerEnterHandler>(go, new PointerEventData(null), (h, d) => h.OnPointerEnter((PointerEventData)d)); }
		/// <summary>
		/// PointerEventData.button defaults to Left (value 0), so Button takes this as a left
		/// click; the event system is null.
		/// </summary>
		static void Click(GameObject go) { ExecuteEvents.Execute<IPointerClickHandler>(go, new PointerEventData(null), (h, d) => h.OnPointerClick((PointerEventData)d)); }

		[Fact]
		public void UiSoundsPlayThroughTheSharedPlayer() {
			var source = UiPlayer();
			var button = new GameObject("Button", typeof(Button));
			// Only hover is overridden, so hover plays "special hover" while the click falls back
			// to the player's default "click".
			button.AddComponent<ButtonSfx>().hover = Clip("special hover");
			Hover(button);
			Click(button);
			FsmBuilder.Add(new GameObject("Panel")).State("Open", new UIAudioPlay { audioClip = new FsmObject { Value = Clip("open") } });
			Host.Step();
			var popup = new GameObject("Popup");
			// Starting inactive keeps AddComponent from enabling the component, so the popup sound
			// can only come from SetActive(true) below.
			popup.SetActive(false);
			popup.AddComponent<UIAudioPlayOnEnable>().audioClip = Clip("popup");
			popup.SetActive(true);
			Assert.Equal(new[] { "special hover", "click", "open", "popup" }, Played(source));
			Assert.Equal("popup", source.clip.name);
			Assert.True(source.isPlaying);
		}

		[Fact]
		public void DisabledButtonsMissingClipsAndNoPlayerStaySilent() {
			var button = new GameObject("Button", typeof(Button));
			button.AddComponent<ButtonSfx>();
			Click(button);   // no player yet: nothing happens
			var source = UiPlayer();
			button.GetComponent<Button>().interactable = false;
			Hover(button);
			Click(button);
			// Enabled at once but given no clip, so it must play nothing.
			new GameObject("Silent").AddComponent<UIAudioPlayOnEnable>();
			Assert.Empty(source.played);
			button.GetComponent<Button>().interactable = true;
			Hover(button);
			// ButtonSfx has no hover clip of its own here, so the player's default "hover" is
			// used.
			Assert.Equal(new[] { "hover" }, Played(source));
		}

		[Fact]
		public void MusicFadesOutThenInWithTheGameMusic() {
			var go = new GameObject("Music");
			var source = go.AddComponent<AudioSource>();
			var music = go.AddComponent<MusicPlayer>();
			music.menuMusic = Clip("menu");
			// 120 s outlasts the 4.4 s (44 steps of 0.1 s) this test runs, so the clip cannot end
			// during it.
			music.gameMusic = Clip("game", 120);
			Host.Step(6, 0.1f);
			// Half of the two seconds fading out.
			Assert.Equal(0.5f, source.volume, 2);
			Assert.Empty(source.played);
			// After 1.4 s in all, the game music has started and is still fading in, so its volume
			// lies between 0 and 0.5.
			Host.Step(8, 0.1f);
			Assert.Equal(new[] { "game" }, Played(source));
			Assert.InRange(source.volume, 0f, 0.5f);
			// 3 s more: the fade in has reached full volume and the game clip was not started
			// again.
			Host.Step(30, 0.1f);
			Assert.Equal(1f, source.volume);
			Assert.Equal(new[] { "game" }, Played(source));
		}

		[Fact]
		public void LoopingAudioJumpsBackToItsLoopStart() {
			var withStart = new GameObject("Engine hum").AddComponent<AudioSource>();
			FsmBuilder.Add(withStart.gameObject).State("Play", new PlayLoopingAudio {
				volume = 0.7f, audioClip = new FsmObject { Value = Clip("hum", 10) }, loopBeginTime = 2f, loopEndTime = 5f
			});
			var fromZero = new GameObject("Alarm").AddComponent<AudioSource>();
			// With no loopBeginTime it goes back towards 0 at 1 s, so its time stays within 0..1;
			// with no volume given, its volume ends at 1.
			FsmBuilder.Add(fromZero.gameObject).State("Play", new PlayLoopingAudio { audioClip = new FsmObject { Value = Clip("alarm", 10) }, loopEndTime = 1f });
			// No AudioSource on this object: the action still finishes, so FINISHED takes the FSM
			// to Done.
			var none = FsmBuilder.Add(new GameObject("No source")).State("Play", new PlayLoopingAudio { loopEndTime = 1f }).State("Done").Transition("Play", "FINISHED", "Done");
			Host.Step(30, 0.25f);
			// Played 7.25 s: past 5 it went back to 2, so it is at 4.
			Assert.Equal(4f, withStart.time, 3);
			Assert.True(withStart.isPlaying);
			Assert.False(withStart.loop);
			Assert.Equal(0.7f, withStart.volume);
			Assert.Equal("hum", withStart.clip.name);
			Assert.InRange(fromZero.time, 0f, 1f);
			Assert.Equal(1f, fromZero.volume);
			Assert.Equal("Done", none.ActiveStateName);
		}

		[Fact]
		public void MixerValuesAndPitchFollowTheGame() {
			var mixer = new AudioMixer();
			var vol = new FsmFloat("vol") { Value = -10 };
			FsmBuilder.Add(new GameObject("Mixer")).Variable(vol)
				.State("Set", new SetMixerFloat { mixer = new FsmObject { Value = mixer }, name = "musicVol", value = new FsmFloat("vol"), everyFrame = true });
			var timeAware = new GameObject("Ambience").AddComponent<TimeAwareAudio>();
			// Only this one follows the time scale with its pitch; muteOnly keeps pitch 1 and is
			// muted only when paused.
			timeAware.changePitch = true;
			var muteOnly = new GameObject("Hum").AddComponent<TimeAwareAudio>();
			var anim = new GameObject("Door anim").AddComponent<AudioPlayAnimEvents>();
			var uiAnim = new GameObject("UI anim").AddComponent<AudioPlayAnimEvents>();
			// An animator on unscaled time keeps its audio at pitch 1 when the time scale is 0.5.
			uiAnim.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
			Host.Step();
			float v;
			Assert.True(mixer.GetFloat("musicVol", out v));
			Assert.Equal(-10f, v);
			vol.Value = -3;
			Time.timeScale = 0.5f;
			Host.Step();
			mixer.GetFloat("musicVol", out v);
			Assert.Equal(-3f, v);
			Assert.Equal(0.5f, timeAware.GetComponent<AudioSource>().pitch);
			Assert.Equal(1f, muteOnly.GetComponent<AudioSource>().pitch);
			Assert.False(muteOnly.GetComponent<AudioSource>().mute);
			Assert.Equal(0.5f, anim.GetComponent<AudioSource>().pitch);
			Assert.Equal(1f, uiAnim.GetComponent<AudioSource>().pitch);

			// Paused: muted; an animation event's one shot plays at the time scale's pitch at once.
			Time.timeScale = 0;
			Host.Step();
			Assert.True(timeAware.GetComponent<AudioSource>().mute);
			Assert.True(muteOnly.GetComponent<AudioSource>().mute);
			Time.timeScale = 2;
			// No step runs between setting the time scale to 2 and the one shot, so the call
			// itself must set the pitch to 2.
			anim.AudioPlayOneShot(Clip("creak"));
			var s = anim.GetComponent<AudioSource>();
			Assert.Equal(2f, s.pitch);
			Assert.True(s.played.Single().oneShot);
		}
	}
}
