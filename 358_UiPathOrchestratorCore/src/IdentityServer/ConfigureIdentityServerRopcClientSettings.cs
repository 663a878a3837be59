/*
 * Options setup hook that fills IdentityServerRopcClientSettings from the settings provider when
 * the options system builds them, by delegating to FromConfig.
 */
namespace UiPath.Orchestrator.Core.IdentityServer
{
    using Microsoft.Extensions.Options;

    using UiPath.Orchestrator.Configuration;

    public class ConfigureIdentityServerRopcClientSettings : IConfigureOptions<IdentityServerRopcClientSettings>
    {
        private readonly ISettingsProvider _settingsProvider;

        public ConfigureIdentityServerRopcClientSettings(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public void Configure(IdentityServerRopcClientSettings options)
        {
            // Passing options makes FromConfig fill this instance in place instead of creating a
            // new one.
            IdentityServerRopcClientSettings.FromConfig(_settingsProvider, options);
        }
    }
}
