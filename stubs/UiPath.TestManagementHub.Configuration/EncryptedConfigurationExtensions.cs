// Stand-in for the maker's settings-encryption library: hands the web program's settings on with
// their secret values decrypted, by the provider that the settings' EncryptionType names. Written
// from part 231's callers (and the secret values that part 217 encrypts) only.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Configuration;
using UiPath.TestManagementHub.Configuration.Encryption;

namespace UiPath.TestManagementHub.Configuration.Configuration
{
    public static class EncryptedConfigurationExtensions
    {
        /// <summary>
        /// The settings that part 217 encrypts in a settings file.
        /// </summary>
        private static readonly string[] SecretKeys =
        {
            "IdentityServer:IdentityServerClientSecret",
            "Orchestrator:Password",
            "Orchestrator:ClientSecret",
            "Database:ConnectionStrings:TestManagementHub",
            "Security:DataEncryptionKey"
        };

        /// <summary>
        /// Adds every value of the settings; with an EncryptionType other than None, the secret
        /// values are decrypted first.
        /// </summary>
        public static IConfigurationBuilder AddEncryptedConfig(this IConfigurationBuilder builder, IConfiguration settings)
        {
            var values = settings.AsEnumerable().Where(kv => kv.Value != null)
                .ToDictionary(kv => kv.Key, kv => kv.Value, StringComparer.OrdinalIgnoreCase);
            var encryptionType = settings.GetValue("EncryptionType", EncryptionType.None);
            if (encryptionType != EncryptionType.None)
            {
                BaseEncryptionProvider provider = new AppSettingsEncryptionFactory().GetProvider(encryptionType, settings);
                foreach (var key in SecretKeys.Where(k => !string.IsNullOrEmpty(settings[k])))
                {
                    values[key] = provider.Decrypt(settings[key]);
                }
            }

            return builder.AddInMemoryCollection(values);
        }
    }
}
