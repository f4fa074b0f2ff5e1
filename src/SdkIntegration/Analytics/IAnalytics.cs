/*
 * Declares one analytics call: setting a named user property's value.
 */
namespace SdkIntegration.Analytics
{
    public interface IAnalytics
    {
        void SetUserProperty(string name, string property);
    }
}
