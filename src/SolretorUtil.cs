// The game's small helpers: next-frame calls, seeded shuffles, array comparison, analytics logging and two extensions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;

namespace SOLRETOR {
	public static class SolretorUtil {
		/// <summary>Calls action(arg) on the next frame, e.g. Link after Load once the FSM has started.</summary>
		public static void RunNextFrame<T>(this MonoBehaviour mb, Action<T> action, T arg) {
			// An inactive object runs no coroutine (crew for hire is loaded inactive): a runner object waits instead.
			if (!mb.gameObject.activeInHierarchy) {
				if (runner == null) runner = new GameObject("RunNextFrame").AddComponent<NextFrameRunner>();
				mb = runner;
			}
			mb.StartCoroutine(NextFrame(action, arg));
		}

		static NextFrameRunner runner;
		class NextFrameRunner : MonoBehaviour { }

		static IEnumerator NextFrame<T>(Action<T> action, T arg) {
			yield return null;
			action(arg);
		}

		/// <summary>Fisher-Yates in place with UnityEngine.Random, so the same seed gives the same order.</summary>
		public static void Shuffle<T>(IList<T> list) {
			for (int i = list.Count - 1; i > 0; i--) {
				int j = UnityEngine.Random.Range(0, i + 1);
				T tmp = list[i];
				list[i] = list[j];
				list[j] = tmp;
			}
		}

		/// <summary>True when both hold equal elements in the same order; a null a equals only a null b.</summary>
		public static bool ArrayContentsEqual(object[] a, object[] b) {
			if (a == null || b == null) return a == b;
			if (a.Length != b.Length) return false;
			for (int i = 0; i < a.Length; i++)
				if (!Equals(a[i], b[i])) return false;
			return true;
		}

		/// <summary>Logs an analytics event that the caller has sent, with its values and the answer it got.</summary>
		public static void LogAnalyticsEvent(string eventName, Dictionary<string, object> eventValues, AnalyticsResult result) {
			string values = string.Join(", ", eventValues.Select(kv => kv.Key + "=" + kv.Value).ToArray());
			string msg = "Analytics event " + eventName + " (" + values + "): " + result;
			if (result == AnalyticsResult.Ok)
				Debug.Log(msg);
			else
				Debug.LogWarning(msg);
		}

		public static void ForEach<T>(this T[] array, Action<T> action) {
			foreach (T item in array)
				action(item);
		}

		/// <summary>Restores the local position, rotation and scale that writer.Write(transform, tag) saved.</summary>
		public static void ReadComponent(this ES2Reader reader, string tag, GameObject go) {
			reader.ReadTransform(tag, go.transform);
		}
	}
}
