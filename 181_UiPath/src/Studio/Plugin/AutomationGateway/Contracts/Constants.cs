/*
 * Prefix that the gateway client puts in front of simple-mode endpoints.
 */
namespace UiPath.Studio.Plugin.AutomationGateway.Contracts
{
    public static class Constants
    {
        public const string SimpleModeEndpointPrefix = "/simple";
    }
}
