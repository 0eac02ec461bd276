/*
 * Links four speed buttons and two hotkeys to Time.timeScale and keeps the buttons showing the
 * current speed. Each click handler sets timeScale and lastTimeScale together and then refreshes
 * the visuals. Update detects timeScale changes made elsewhere and routes them through the
 * matching handler, which snaps slow or fast values to the configured presets. The static
 * ControlsDisabled flag blocks the hotkeys and, when it changes, sets whether the buttons can be
 * pressed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI 
{
	public class TimePanelControls : MonoBehaviour
	{
		public string timeToggleHotkey = "TimeToggle";
		public string fastForwardHotkey = "TimeFF";

		public GameObject visualizePause;
		public GameObject visualizeSlowMotion;
		public GameObject visualizePlay;
		public GameObject visualizeFastForward;

		public Button pauseButton;
		public Button slowMotionButton;
		public Button playButton;
		public Button fastForwardButton;

		public float slowMotionTimeScale = 0.33f;
		public float fastForwardTimeScale = 3f;

		Sprite pauseNormalSprite;
		Sprite pausePressedSprite;
		Sprite slowMotionNormalSprite;
		Sprite slowMotionPressedSprite;
		Sprite playNormalSprite;
		Sprite playPressedSprite;
		Sprite fastForwardNormalSprite;
		Sprite fastForwardPressedSprite;

		float lastTimeScale;
		bool lastControlsDisabled;

		void OnEnable()
		{
			pauseButton.onClick.AddListener(PauseClicked);
			slowMotionButton.onClick.AddListener(SlowMotionClicked);
			playButton.onClick.AddListener(PlayClicked);
			fastForwardButton.onClick.AddListener(FastForwardClicked);

			// The unpressed sprite is captured on first enable; the pressed sprite from the
			// button's sprite state is then shown as a persistent highlight for the current speed.
			if (pauseNormalSprite == null) pauseNormalSprite = pauseButton.GetComponent<Image>().sprite;
			pausePressedSprite = pauseButton.spriteState.pressedSprite;

			if (slowMotionNormalSprite == null) slowMotionNormalSprite = slowMotionButton.GetComponent<Image>().sprite;
			slowMotionPressedSprite = slowMotionButton.spriteState.pressedSprite;

			if (playNormalSprite == null) playNormalSprite = playButton.GetComponent<Image>().sprite;
			playPressedSprite = playButton.spriteState.pressedSprite;

			if (fastForwardNormalSprite == null) fastForwardNormalSprite = fastForwardButton.GetComponent<Image>().sprite;
			fastForwardPressedSprite = fastForwardButton.spriteState.pressedSprite;

			lastTimeScale = Time.timeScale; // prevent showing "play" button but actually running at some other (non-real-time) speed when loading a game.
			UpdateVisuals();
		}

		void OnDisable()
		{
			pauseButton.onClick.RemoveListener(PauseClicked);
			slowMotionButton.onClick.RemoveListener(SlowMotionClicked);
			playButton.onClick.RemoveListener(PlayClicked);
			fastForwardButton.onClick.RemoveListener(FastForwardClicked);
		}

		public static bool ControlsDisabled { get; set; }

		/// <summary>
		/// Exact float comparisons: only 0 counts as paused and only exactly 1 as normal speed;
		/// anything between them counts as slow motion.
		/// </summary>
		bool IsPaused { get { return Time.timeScale == 0f; } }
		bool IsNormalSpeed { get { return Time.timeScale == 1f; } }
		bool IsSlowMotion { get { return Time.timeScale > 0f && Time.timeScale < 1f; } }
		bool IsFastForward { get { return Time.timeScale > 1f; } }

		void Update()
		{
			// Outside changes are snapped to a preset; a script setting 0.5 ends at
			// slowMotionTimeScale (0.33 by default), and 2 ends at fastForwardTimeScale (3 by
			// default).
			if (lastTimeScale != Time.timeScale)
			{
				// the timeScale was changed by a script, update UI visualize
				if (IsPaused)
				{
					PauseClicked();
				}
				else if (IsNormalSpeed)
				{
					PlayClicked();
				}
				else if (IsSlowMotion)
				{
					SlowMotionClicked();
				}
				else if (IsFastForward)
				{
					FastForwardClicked();
				}
				lastTimeScale = Time.timeScale;
			}


			bool controlsDisabled = ControlsDisabled;
			// GetButtonUp fires on release. The toggle goes from normal speed to slow motion, and
			// from any other speed, including pause and fast forward, back to normal speed.
			if(!controlsDisabled){
				// check hotkeys
				if (Input.GetButtonUp(timeToggleHotkey))
				{
					if (IsNormalSpeed)
					{
						SlowMotionClicked();
					}
					else
					{
						PlayClicked();
					}
				}
				// The fast-forward hotkey only selects fast forward; pressing it again does not
				// toggle back.
				if (Input.GetButtonUp(fastForwardHotkey))
				{
					FastForwardClicked();
				}
			}
			// Buttons are updated only when the flag changes; since lastControlsDisabled starts
			// false, a flag that is already true takes effect on the first frame.
			if (lastControlsDisabled != controlsDisabled)
			{
				pauseButton.interactable = !controlsDisabled;
				slowMotionButton.interactable = !controlsDisabled;
				playButton.interactable = !controlsDisabled;
				fastForwardButton.interactable = !controlsDisabled;
				lastControlsDisabled = controlsDisabled;
			}
		}

		/// <summary>
		/// Each button shows its pressed sprite and its indicator only while its speed band is
		/// current; for any non-negative timeScale exactly one of the four bands matches.
		/// </summary>
		void UpdateVisuals()
		{
			pauseButton.GetComponent<Image>().sprite = IsPaused ? pausePressedSprite : pauseNormalSprite;
			visualizePause.SetActive(IsPaused);

			slowMotionButton.GetComponent<Image>().sprite = IsSlowMotion ? slowMotionPressedSprite : slowMotionNormalSprite;
			visualizeSlowMotion.SetActive(IsSlowMotion);

			playButton.GetComponent<Image>().sprite = IsNormalSpeed ? playPressedSprite : playNormalSprite;
			visualizePlay.SetActive(IsNormalSpeed);

			fastForwardButton.GetComponent<Image>().sprite = IsFastForward ? fastForwardPressedSprite : fastForwardNormalSprite;
			visualizeFastForward.SetActive(IsFastForward);
		}

		void PauseClicked()
		{
			// Setting lastTimeScale along with timeScale stops Update from treating this change as
			// an outside one.
			lastTimeScale = Time.timeScale = 0f;
			UpdateVisuals();
		}

		void SlowMotionClicked()
		{
			lastTimeScale = Time.timeScale = slowMotionTimeScale;
			UpdateVisuals();
		}

		void PlayClicked()
		{
			lastTimeScale = Time.timeScale = 1f;
			UpdateVisuals();
		}

		void FastForwardClicked()
		{
			lastTimeScale = Time.timeScale = fastForwardTimeScale;
			UpdateVisuals();
		}
	}
}
