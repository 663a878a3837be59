/*
 * Builds MultiTenancySettings from ISettingsProvider, including a freshly created
 * TenantResolverSettings that records which tenant resolution sources are switched on.
 */
using Abp.Dependency;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Core.Settings;

namespace UiPath.Orchestrator.Core
{
    public class ConfigureMultiTenancySettings : IConfigureOptions<MultiTenancySettings>
    {
        private readonly ISettingsProvider _settingsProvider;

        public ConfigureMultiTenancySettings(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public void Configure(MultiTenancySettings options)
        {
            options.AllowHostToAccessTenantApi = _settingsProvider.AllowHostToAccessTenantApi();

            // A new TenantResolverSettings object is assigned on every call, replacing any earlier
            // one. The DNS and HTTP-header resolvers default to off, while the global-id header
            // flag comes from a provider extension method.
            options.TenantResolver = new TenantResolverSettings
            {
                DnsEnabled = _settingsProvider.GetBool("MultiTenancy.TenantResolvers.DnsEnabled", false),
                HttpHeadersEnabled = _settingsProvider.GetBool("MultiTenancy.TenantResolvers.HttpHeadersEnabled", false),
                HttpGlobalIdHeaderEnabled = _settingsProvider.HttpGlobalIdHeaderEnabled()
            };
        }
    }
}
