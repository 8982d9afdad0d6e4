// Stand-in for UnityEngine.Analytics: CustomEvent records and logs each event.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>Stand-in only: every event sent, in order.</summary>
        public static readonly List<(string name, IDictionary<string, object> data)> Events = new List<(string, IDictionary<string, object>)>();
        static Analytics() { Engine.Resetting += Events.Clear; }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Events.Add((customEventName, eventData));
            Debug.Log("Analytics: " + customEventName + (eventData == null ? "" : " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value))));
            // The result is always Ok here and nothing is checked, while Unity's version can
            // return other results such as TooManyItems.
            return AnalyticsResult.Ok;
        }
    }
}
