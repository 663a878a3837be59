/*
 * Copies the ClientApplications section of the legacy configuration into an ASP.NET Core
 * configuration builder as an in-memory source. For each client application it writes two flat
 * keys, the display name and the JWT expiry, under "ClientApplications:" followed by the keys from
 * ConfigurationHelper. These keys form the section that ConfigureIdentityProviderSettings later
 * reads through IConfiguration.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Memory;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Security.IdentityProvider.Model;
using System;
using System.Collections.Generic;
namespace UiPath.Orchestrator.Security.IdentityProvider
{
    public static class ConfigurationExtensions
    {
        public static IConfigurationBuilder AddInternalIdentityProviderConfigSection(
            this IConfigurationBuilder builder,
            string configFile = null)
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }

            // The section factory takes an optional config file path. When no ClientApplications
            // section is found, the builder is returned with nothing added.
            ClientApplications clientApplications = (ClientApplications)ConfigurationSectionHelper.GetSectionFactory(configFile)(IdentityProviderConstants.Configuration.ClientApplicationsSection);

            if (clientApplications == null)
            {
                return builder;
            }

            var initialData = GetInitialData(clientApplications);
            builder.Add(new MemoryConfigurationSource() { InitialData = initialData });

            return builder;
        }

        /// <summary>
        /// The keys are produced lazily by an iterator and are enumerated when the memory source is
        /// built. For a client id g the keys are "ClientApplications:g.DisplayName" and
        /// "ClientApplications:g.JwtExpirationInSeconds".
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> GetInitialData(ClientApplications clientApplications)
        {
            foreach (var instance in clientApplications.Instances)
            {
                var setting = instance as ClientApplicationSettings;
                yield return new KeyValuePair<string, string>(IdentityProviderConstants.Configuration.ClientApplicationsSection + ":" + ConfigurationHelper.GetDisplayNameKey(setting.ClientId), setting.DisplayName);
                // The expiry is stored as a string because configuration values are strings, and
                // the options binding turns it back into a number.
                yield return new KeyValuePair<string, string>(IdentityProviderConstants.Configuration.ClientApplicationsSection + ":" + ConfigurationHelper.GetJwtExpirationInSecondsKey(setting.ClientId), setting.JwtExpirationInSeconds.ToString());
            }
        }
    }
}
