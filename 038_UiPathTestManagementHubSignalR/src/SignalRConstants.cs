/*
 * Shared names for the SignalR feature: the log tag, the browser hub route and run-status strings.
 */
using UiPath.TestManagementHub.Common.FeatureFlags;

namespace UiPath.TestManagementHub.SignalR;

public static class SignalRConstants
{
    /// <summary>
    /// nameof gives the text "SignalR", which the hub and dispatcher log messages use as their
    /// feature tag.
    /// </summary>
    public const string FeatureName = nameof(Feature.SignalR);

    public static class HubEndpoints
    {
        public const string Browser = "/testmanager_/signalr/browser";
    }

    public static class Status
    {
        public const string Finished = nameof(Finished);
        public const string Running = nameof(Running);
        public const string Started = nameof(Started);
    }
}
