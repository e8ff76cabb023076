// Stand-in for UnityEngine.Analytics.Analytics: sends nothing; keeps each custom event it is given, for the host or a test to read.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok = 0,
		NotInitialized = 1,
		AnalyticsDisabled = 2,
		TooManyItems = 3,
		SizeLimitReached = 4,
		TooManyRequests = 5,
		InvalidData = 6,
		UnsupportedPlatform = 7
	}

	public static class Analytics
	{
		private static readonly List<(string name, IDictionary<string, object> data)> s_sentEvents = new List<(string name, IDictionary<string, object> data)>();

		static Analytics()
		{
			Engine.onReset += s_sentEvents.Clear;
		}

		// Host API (not Unity's): the events sent so far, oldest first, each with a copy of its data; Engine.Reset empties it.
		public static List<(string name, IDictionary<string, object> data)> sentEvents
		{
			get { return s_sentEvents; }
		}

		public static AnalyticsResult CustomEvent(string _customEventName, IDictionary<string, object> _eventData)
		{
			IDictionary<string, object> data = _eventData != null ? new Dictionary<string, object>(_eventData) : new Dictionary<string, object>();
			s_sentEvents.Add((_customEventName, data));
			return AnalyticsResult.Ok;
		}
	}
}
