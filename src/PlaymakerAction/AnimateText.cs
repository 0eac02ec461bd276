/*
 * Reveals text like a typewriter. On each frame, DoIt works out how many characters the elapsed
 * time allows and stores that prefix with its markup repaired. It finishes with doneEvent once the
 * whole string is shown. FixMarkup drops a trailing partial tag and appends closing tags for
 * unbalanced b, i, color and size tags.
 */
using HutongGames.PlayMaker;
using System.Text.RegularExpressions;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {

	[ActionCategory("SOLRETOR")]
	[Tooltip("Animates text each frame and it's stored in storeAnimatedText. Once done, this action will Finish")]
	public class AnimateText : FsmStateAction {
		[RequiredField]
		public FsmString text;
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmString storeAnimatedText;
		public FsmEvent doneEvent;
		public bool realTime;

		private float timer;

		public override void OnEnter() {
			timer = 0;
			DoIt();
		}

		public override void OnUpdate() {
			DoIt();
		}

		private void DoIt() {
			GlobalVisualSettings visSettings = GlobalVisualSettings.Instance;
			float charTime = visSettings != null ? visSettings.animationCharTime : 0.05f;
			// With charTime 0.05 and timer 0.12, round(2.4) shows 2 characters. A charTime of zero
			// or less shows everything at once.
			int charsToShow = charTime > 0 ? Mathf.RoundToInt(timer / charTime) : text.Value.Length;
			storeAnimatedText.Value = FixMarkup(text.Value.Substring(0, Mathf.Min(charsToShow, text.Value.Length)));
			if (charsToShow >= text.Value.Length) {
				Finish();
				Fsm.Event(doneEvent);
			}
			timer += realTime ? Time.unscaledDeltaTime : Time.deltaTime;
		}

		// tries to close all open <b>, <color>, <size>, etc. tags
		public static string FixMarkup(string s) {
			if (!s.Contains("<") && !s.Contains("/>")) {
				return s;
			}
			// This strips an unterminated tag at the end of the string, so "Hi <col" becomes "Hi
			// ".
			s = Regex.Replace(s, @"<[^<>]*$|</[^<>]*$", string.Empty);
			string[] tags = new string[] { "b", "i", "color", "size" };
			foreach (var tag in tags) {
				int openTags = Regex.Matches(s, "<" + tag + "[^>]*>").Count;
				int closeTags = Regex.Matches(s, "</" + tag + ">").Count;
				// Closers are appended in the order of the tags array, one for each open tag that
				// has no match.
				for (; openTags > closeTags; ++closeTags) {
					s += "</" + tag + ">";
				}
			}
			return s;
		}
	}
}
