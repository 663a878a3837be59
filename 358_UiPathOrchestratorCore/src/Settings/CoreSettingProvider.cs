using System.Collections.Generic;
using Abp.Configuration;

namespace UiPath.Orchestrator.Core.Settings
{
    /// <summary>
    /// The settings that the core reads through the setting manager: whether a tenant's users get
    /// personal workspaces (not unless a setting says so).
    /// </summary>
    public class CoreSettingProvider : SettingProvider
    {
        public override IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context) => new[]
        {
            new SettingDefinition("Features.PersonalWorkspace.Enabled", "false", scopes: SettingScopes.Application | SettingScopes.Tenant),
        };
    }
}
