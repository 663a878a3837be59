/*
 * Adds an extension on ABP module configurations that returns the realtime monitoring settings
 * object held by the startup configuration.
 */
using Abp.Configuration.Startup;

namespace UiPath.Orchestrator.Monitoring.Realtime.Configuration
{
    public static class MonitoringConfigExtensions
    {
        public static RealtimeMonitoringConfig RealtimeMonitoring(this IModuleConfigurations moduleConfigurations)
        {
            return moduleConfigurations.AbpConfiguration.Get<RealtimeMonitoringConfig>();
        }
    }
}
