// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics and ...Experimental.AnalyticsEvent): events are recorded, not sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok = 0 }

	public class AnalyticsRecord
	{
		public string name;
		public IDictionary<string, object> parameters;
		public override string ToString() { return name; }
	}

	public static class Analytics
	{
		// Every event sent, in order; tests read it.
		public static readonly List<AnalyticsRecord> RecordedEvents = new List<AnalyticsRecord>();

		public static AnalyticsResult CustomEvent(string customEventName) { return CustomEvent(customEventName, null); }
		/// <summary>
		/// Unity's Analytics sends the event to its service and can return results other than Ok;
		/// this stub only records a copy of the data, checks no limits and always returns Ok.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			RecordedEvents.Add(new AnalyticsRecord { name = customEventName, parameters = eventData != null ? new Dictionary<string, object>(eventData) : new Dictionary<string, object>() });
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityEngine.Analytics.Experimental
{
	// The standard events, recorded under Unity's names with their standard parameters merged into the event data.
	public static class AnalyticsEvent
	{
		static AnalyticsResult Send(string name, IDictionary<string, object> eventData, params object[] standard)
		{
			var data = new Dictionary<string, object>();
			for (int i = 0; i + 1 < standard.Length; i += 2) data[(string)standard[i]] = standard[i + 1];
			if (eventData != null) foreach (var kv in eventData) data[kv.Key] = kv.Value;
			return Analytics.CustomEvent(name, data);
		}

		public static AnalyticsResult ScreenVisit(string screenName, IDictionary<string, object> eventData = null) { return Send("screen_visit", eventData, "screen_name", screenName); }
		public static AnalyticsResult LevelStart(int levelIndex, string levelName, IDictionary<string, object> eventData = null) { return Send("level_start", eventData, "level_index", levelIndex, "level_name", levelName); }
		public static AnalyticsResult LevelComplete(int levelIndex, string levelName, IDictionary<string, object> eventData = null) { return Send("level_complete", eventData, "level_index", levelIndex, "level_name", levelName); }
		public static AnalyticsResult LevelFail(int levelIndex, IDictionary<string, object> eventData = null) { return Send("level_fail", eventData, "level_index", levelIndex); }
		public static AnalyticsResult LevelQuit(int levelIndex, IDictionary<string, object> eventData = null) { return Send("level_quit", eventData, "level_index", levelIndex); }
		public static AnalyticsResult LevelSkip(int levelIndex, IDictionary<string, object> eventData = null) { return Send("level_skip", eventData, "level_index", levelIndex); }
	}
}
