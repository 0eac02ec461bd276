/*
 * Types text into a WorldSpaceUIText one character at a time, with an optional lifetime.
 * FireAndForget stores the text, turns literal backslash-n sequences into newlines, and calls
 * Restart to reset the shown count, start time and character timer. Update writes the visible
 * prefix while the effect is globally visible and the lifetime has not run out. It reveals one
 * more character per ttyCharTime, in scaled or unscaled time. ForUI is a separate coroutine that
 * types into a UI Text using real time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SOLRETOR.PlaymakerAction;

namespace SOLRETOR
{
	[RequireComponent(typeof(WorldSpaceUIText))]
	public class TtyEffectText : MonoBehaviourExtended
	{
		private int charsShown;
		public string text;
		public Color color;
		public bool animate;

		public float timeToLive;
		public bool timeToLiveIsRealtime;
		float startTime;

		WorldSpaceUIText WorldSpaceUIText { get { return GetCachedComponent<WorldSpaceUIText>(); } }

		public bool IsDone
		{
			get
			{
				// A negative timeToLive never expires.
				if (timeToLive < 0f)
				{
					return false;
				}
				else
				{
					return timeToLiveIsRealtime ? Time.unscaledTime > startTime + timeToLive : Time.time > startTime + timeToLive;
				}
			}
		}

		public void FireAndForget(string text, Color color, float timeToLive, bool timeToLiveIsRealtime, bool animate)
		{
			this.text = text == null ? null : text.Replace("\\n", "\n");
			this.color = color;
			this.timeToLive = timeToLive;
			this.timeToLiveIsRealtime = timeToLiveIsRealtime;
			this.animate = animate;
			this.Restart();
		}

		public void Restart()
		{
			// A null text shows no characters.
			charsShown = animate || text == null ? 0 : text.Length;
			startTime = this.timeToLiveIsRealtime ? Time.unscaledTime : Time.time;
			charTimer = 0f;
		}

		float charTimer;

		void Update()
		{
			if (TtyEffectControls.effectVisible && !string.IsNullOrEmpty(text) && !IsDone)
			{
				// charsShown keeps growing past the text length, so it is clamped here with
				// Mathf.Min.
				WorldSpaceUIText.text = animate ? AnimateText.FixMarkup(text.Substring(0, Mathf.Min(charsShown, text.Length))) : text;
				WorldSpaceUIText.color = color;
			}

			if (animate)
			{
				GlobalVisualSettings vs = GlobalVisualSettings.Instance;
				float charTime = vs != null ? vs.ttyCharTime : 0.05f;

				// At most one character is added per frame, so a character time shorter than a
				// frame is limited to the frame rate.
				if (charTimer >= charTime)
				{
					charsShown++;
					charTimer = 0f;
				}
				charTimer += this.timeToLiveIsRealtime ? Time.unscaledDeltaTime : Time.deltaTime;
			}
		}

		static IEnumerator RealtimeWait(float durationSeconds)
		{
			float start = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup < start + durationSeconds)
			{
				yield return null;
			}
		}

		public static IEnumerator ForUI(UnityEngine.UI.Text uiText, string str, float charTime)
		{
			str = str == null ? null : str.Replace("\\n", "\n");
			if (str == null)
			{
				uiText.text = string.Empty;
			}
			else
			{
				for (int i = 0; i < str.Length; ++i)
				{
					uiText.text = AnimateText.FixMarkup(str.Substring(0, i));
					yield return RealtimeWait(charTime);
				}
				uiText.text = str;
			}
		}
	}
}
