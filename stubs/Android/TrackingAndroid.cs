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

        public static void Track(string name)
        {
            Add(name);
        }

        public static void Track(string name, string key, bool value)
        {
            Add(name, key, value);
        }

        public static void Track(string name, string key, string value)
        {
            Add(name, key, value);
        }

        public static void Track(string name, string key, int value)
        {
            Add(name, key, value);
        }

        public static void Track(string name, string keyA, int valueA, string keyB, string valueB)
        {
            Add(name, keyA, valueA, keyB, valueB);
        }

        public static void Track(string name, string keyA, int valueA, string keyB, string valueB, string keyC, int valueC, string keyD, int valueD, string keyE, int valueE, string keyF, int valueF)
        {
            Add(name, keyA, valueA, keyB, valueB, keyC, valueC, keyD, valueD, keyE, valueE, keyF, valueF);
        }

        private static void Add(string name, params object[] keysAndValues)
        {
            var e = new TrackedEvent { Name = name };
            for (int i = 0; i < keysAndValues.Length; i += 2)
                e.Parameters[(string)keysAndValues[i]] = keysAndValues[i + 1];
            Events.Add(e);
        }
    }
}
