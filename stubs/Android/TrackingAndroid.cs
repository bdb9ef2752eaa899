// Stand-in for the Android analytics tracker (not rebuilt here): it keeps every event it is told, with its parameters.
using System.Collections.Generic;

namespace WELLEVIO
{
    public static class TrackingAndroid
    {
        public class TrackedEvent
        {
            public string Name;
            public Dictionary<string, object> Parameters = new Dictionary<string, object>();
        }

        public static readonly List<TrackedEvent> Events = new List<TrackedEvent>();

        /// <summary>The event's name, then its parameters as key, value, key, value...</summary>
        public static void Track(string name, params object[] keysAndValues)
        {
            var e = new TrackedEvent { Name = name };
            for (int i = 0; i < keysAndValues.Length; i += 2)
                e.Parameters[(string)keysAndValues[i]] = keysAndValues[i + 1];
            Events.Add(e);
        }
    }
}
