/*
 * Checks the application feature flag that gates the legacy SignalR middleware, which returns 404
 * for every request while the flag is off.
 */
using UiPath.Orchestrator.Core.FeatureFlags;

namespace UiPath.Orchestrator.Web.SignalR;

internal static class ApplicationFeatureCheckerExtensions
{
    public static Task<bool> IsAspNetSignalRCompatibilityEnabledAsync(
        this IUiFeatureChecker featureChecker) =>
        featureChecker.IsApplicationFeatureEnabledAsync("Scalability.SignalR.AspNetSignalRCompatibility.Enabled");
}
