using System.Collections.Generic;
using Abp.Configuration;

namespace UiPath.Orchestrator.Analytics.Core.Settings
{
    /// <summary>
    /// The settings that the analytics services and watchers read: the reporting server's address and
    /// admin account (of the application, none unless a deployment gives them), and whether a tenant's
    /// processes and queues get their own tables (not unless a setting says so).
    /// </summary>
    public class AnalyticsSettingProvider : SettingProvider
    {
        public override IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context) => new[]
        {
            new SettingDefinition("Insights.Portal.BaseUrl", null),
            new SettingDefinition("Insights.Portal.AdminUser", null),
            new SettingDefinition("Insights.Portal.AdminPassword", null),
            new SettingDefinition("Insights.PerProcessTables", "false", scopes: SettingScopes.Application | SettingScopes.Tenant),
            new SettingDefinition("Insights.PerQueueTables", "false", scopes: SettingScopes.Application | SettingScopes.Tenant),
        };
    }
}
