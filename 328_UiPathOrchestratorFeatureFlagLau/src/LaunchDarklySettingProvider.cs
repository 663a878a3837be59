using System.Collections.Generic;
using Abp.Configuration;

namespace UiPath.Orchestrator.FeatureFlag.LaunchDarkly
{
    /// <summary>
    /// The setting that the flag client keys its requests by when no tenant is resolvable: the
    /// installation's id (of the application, none unless the installation gives one).
    /// </summary>
    public class LaunchDarklySettingProvider : SettingProvider
    {
        public override IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context) => new[]
        {
            new SettingDefinition("InstallationId", null),
        };
    }
}
