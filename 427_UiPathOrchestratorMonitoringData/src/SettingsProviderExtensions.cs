/*
 * Chooses the pagination maximum for monitoring queries from the settings provider.
 */
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Settings;

namespace UiPath.Orchestrator.Monitoring.DataAccess.Query
{
    public static class SettingsProviderExtensions
    {
        public static int MonitoringPaginationMaxTop(this ISettingsProvider provider)
        {
            if (!provider.PaginationLimitsEnabled())
            {
                // With limits disabled, a fixed cap of 1000 applies rather than the configured
                // maximum.
                return 1000;
            }

            return provider.PaginationMaxTop();
        }
    }
}
