// Stand-ins for the analytics SDKs (Firebase.Analytics and Umeng). No server: each event is recorded in
// LoggedEvents, where the host and tests read it, and written to the log.
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>The events logged since the start, as "name" or "name parameter=value".</summary>
        public static readonly List<string> LoggedEvents = new List<string>();

        public static void LogEvent(string name)
        {
            Record(name);
        }

        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            Record(name + " " + parameterName + "=" + parameterValue);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Record(name + " " + parameterName + "=" + parameterValue);
        }

        private static void Record(string entry)
        {
            LoggedEvents.Add(entry);
            Debug.Log("[Firebase] " + entry);
        }
    }
}

namespace Umeng
{
    public class Analytics
    {
        /// <summary>The events logged since the start, as "name" or "name label".</summary>
        public static readonly List<string> LoggedEvents = new List<string>();

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Record("Start " + channelId);
        }

        public static void Event(string eventId)
        {
            Record(eventId);
        }

        public static void Event(string eventId, string label)
        {
            Record(eventId + " " + label);
        }

        protected static void Record(string entry)
        {
            LoggedEvents.Add(entry);
            Debug.Log("[Umeng] " + entry);
        }
    }

    public class GA : Analytics
    {
        public static void StartLevel(string level)
        {
            Record("StartLevel " + level);
        }
    }
}
