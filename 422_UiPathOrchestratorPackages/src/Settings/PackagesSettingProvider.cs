using System.Collections.Generic;
using System.Linq;
using Abp.Configuration;

namespace UiPath.Orchestrator.Packages.Settings
{
    /// <summary>
    /// The settings that the standard feeds are made from and read by (of the application, or of a
    /// tenant): the processes and libraries feeds' deployment, their API keys, whether the
    /// tenants share the host's libraries feed and whether the host lets them publish to it (not
    /// unless a setting says so).
    /// </summary>
    public class PackagesSettingProvider : SettingProvider
    {
        private static readonly string[] FeedSettings =
        {
            "InternalDeployment", "DeploymentUrl", "Deployment.Processes.AuthenticationType", "NuGet.Packages.ApiKey",
            "Deployment.Libraries.Internal", "Deployment.Libraries.Url", "Deployment.Libraries.AuthenticationType", "NuGet.Activities.ApiKey",
        };

        public override IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context) =>
            FeedSettings.Select(name => new SettingDefinition(name, null, scopes: SettingScopes.Application | SettingScopes.Tenant))
                .Append(new SettingDefinition("Deployment.Libraries.UseSharedFeed", "false", scopes: SettingScopes.Application | SettingScopes.Tenant))
                .Append(new SettingDefinition("Deployment.Libraries.AllowTenantPublish", "false"));
    }
}
