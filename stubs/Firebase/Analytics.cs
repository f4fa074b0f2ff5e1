// Stand-in for Firebase's Firebase.Analytics (see README): logs each call instead of sending it.
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, string parameterName, string parameterValue) =>
            Debug.Log($"[FirebaseAnalytics] LogEvent {name} ({parameterName} = {parameterValue})");

        public static void SetUserProperty(string name, string property) =>
            Debug.Log($"[FirebaseAnalytics] SetUserProperty {name} = {property}");
    }
}
