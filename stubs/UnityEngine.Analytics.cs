// Stand-in for Unity Analytics: no event is sent anywhere; each is logged.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        public static void Custom(string customEventName, IDictionary<string, object> eventData) => Debug.Log("Analytics event: " + customEventName);
    }
}
