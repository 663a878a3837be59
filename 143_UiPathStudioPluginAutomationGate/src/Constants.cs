/*
 * Holds the shared path prefix string for simple mode endpoints.
 */
namespace UiPath.Studio.Plugin.AutomationGateway.Contracts
{
    public static class Constants
    {
        public const string SimpleModeEndpointPrefix = "/simple";
    }
}
