using Firebase.Analytics;

namespace SdkIntegration.Analytics
{
    /// <summary>
    /// Hands each user property to Firebase Analytics.
    /// </summary>
    public class MockFirebaseAnalyticsProxy : IAnalytics
    {
        public void SetUserProperty(string name, string property)
        {
            FirebaseAnalytics.SetUserProperty(name, property);
        }
    }
}
