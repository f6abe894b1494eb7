// Stand-in for Unity Analytics (UnityEngine.Analytics). Plain: CustomEvent only keeps the events
// it was given, for the host and tests to read.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static List<(string name, IDictionary<string, object> data)> Events { get; } =
            new List<(string name, IDictionary<string, object> data)>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Events.Add((customEventName, eventData));
        }

        public static void Clear() { Events.Clear(); }
    }
}
