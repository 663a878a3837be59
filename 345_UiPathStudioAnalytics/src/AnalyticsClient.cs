using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Analytics
{
    /// <summary>
    /// The telemetry of code that has no provider handed in: the one the domain's services resolve. Each
    /// domain sets its own resolver (the workflow domain's service host sets its locator).
    /// </summary>
    public static class AnalyticsClient
    {
        public static IServiceResolver Resolver { get; set; }

        /// <summary>Null until a resolver is set.</summary>
        public static ITelemetryProvider Instance => Resolver?.ResolveType<ITelemetryProvider>();
    }
}
