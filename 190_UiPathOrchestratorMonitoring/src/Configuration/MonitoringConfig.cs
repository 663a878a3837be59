/*
 * Holds the monitoring module's on/off flag. The loader sets the flag from the
 * "Monitoring.ModuleEnabled" setting, and the extension method returns the instance kept in the
 * ABP startup configuration.
 */
using Abp.Configuration.Startup;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Monitoring.Configuration
{
    public sealed class MonitoringConfig
    {
        public bool Enabled { get; set; }

        public MonitoringConfig() { }
    }

    public static class MonitoringConfigExtensions
    {
        public static MonitoringConfig Monitoring(this IModuleConfigurations moduleConfigurations)
        {
            // Fetches the shared instance by type from the ABP configuration rather than creating
            // a new one.
            return moduleConfigurations.AbpConfiguration.Get<MonitoringConfig>();
        }
    }

    internal static class MonitoringConfigLoader
    {
        public static void Configure(MonitoringConfig cfg, ISettingsProvider settingsProvider)
        {
            // True is passed as the second argument, which the call uses when the setting yields
            // no value.
            cfg.Enabled = settingsProvider.GetBool("Monitoring.ModuleEnabled", true);
        }
    }
}
