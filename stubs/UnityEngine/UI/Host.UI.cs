// Host API part for the UI stand-ins: recorded analytics and the reset of UI statics.
using System.Collections.Generic;

namespace StandIns {
	public static partial class Host {
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> AnalyticsEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();
		public static string AnalyticsUserId;

		static partial void ResetUI() {
			AnalyticsEvents.Clear();
			AnalyticsUserId = null;
			UnityEngine.EventSystems.EventSystem.systems.Clear();
		}
	}
}
