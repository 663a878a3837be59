using System.Collections.Generic;
using Abp.Configuration;

namespace UiPath.Orchestrator.Logs.Elasticsearch
{
    /// <summary>
    /// The setting that the dashboard manager protects its sign-on hint under: the identifier of the
    /// encryption key (of the application, or of a tenant; none unless one is stored).
    /// </summary>
    public class KibanaSettingProvider : SettingProvider
    {
        public override IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context) => new[]
        {
            new SettingDefinition("MultiTenancy.EncryptionKeyIdentifier", null, scopes: SettingScopes.Application | SettingScopes.Tenant),
        };
    }
}
