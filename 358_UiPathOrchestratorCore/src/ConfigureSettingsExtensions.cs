/*
 * Registers the settings configurators with the dependency-injection container. The options system
 * then runs each one's Configure method when it builds the matching settings object.
 */
using Abp.Dependency;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Authorization;
using UiPath.Orchestrator.Core.DirectoryService;
using UiPath.Orchestrator.Core.IdentityServer;
using UiPath.Orchestrator.Core.Localization;
using UiPath.Orchestrator.Core.Services.Configuration;
using UiPath.Orchestrator.Core.Services.MultiTenancy;

namespace UiPath.Orchestrator.Core
{
    public static class ConfigureSettingsExtensions
    {
        public static IServiceCollection ConfigureSettings(this IServiceCollection services)
        {
            // Seven singleton registrations, one per settings type. Each configurator holds the
            // ISettingsProvider it receives for the container's lifetime. The same collection is
            // returned so further calls can be chained.
            return services.AddSingleton<IConfigureOptions<WindowsAuthSettings>, ConfigureWindowsAuthSettings>()
                .AddSingleton<IConfigureOptions<GlobalAuthenticationSettings>, ConfigureGlobalAuthenticationSettings>()
                .AddSingleton<IConfigureOptions<LocalizationSettings>, ConfigureLocalizationSettings>()
                .AddSingleton<IConfigureOptions<DatabaseSettings>, ConfigureDatabaseSettings>()
                .AddSingleton<IConfigureOptions<MultiTenancySettings>, ConfigureMultiTenancySettings>()
                .AddSingleton<IConfigureOptions<DirectorySettings>, ConfigureDirectorySettings>()
                .AddSingleton<IConfigureOptions<IdentityServerRopcClientSettings>, ConfigureIdentityServerRopcClientSettings>();
        }
    }
}
