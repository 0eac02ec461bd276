// Stand-in for the engine's UnityEngine.Analytics: CustomEvent records the event in Host.AnalyticsEvents.
using System.Collections.Generic;

namespace UnityEngine.Analytics {
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

	public static class Analytics {
		public static AnalyticsResult SetUserId(string userId) { StandIns.Host.AnalyticsUserId = userId; return AnalyticsResult.Ok; }
		/// <summary>
		/// This stub only records the event and always answers Ok, unlike Unity.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			StandIns.Host.AnalyticsEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
			return AnalyticsResult.Ok;
		}
	}
}
