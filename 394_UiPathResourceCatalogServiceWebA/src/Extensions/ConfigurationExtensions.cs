/*
 * Plugs Azure Key Vault into configuration and reads URIs out of it. UseAzureKeyVault takes the
 * vault address from the AzureKeyVaultURL environment variable and authenticates with
 * DefaultAzureCredential. It installs MappingSecretManager, which loads only secrets whose names
 * start with the given prefix plus a hyphen and renames each into a configuration key. GetUri
 * reads a string setting and falls back to a default when it does not parse.
 */
using Azure.Core;
using Azure.Extensions.AspNetCore.Configuration.Secrets;
using Azure.Identity;
using Microsoft.Extensions.Configuration;
using System;
using System.Diagnostics.CodeAnalysis;
using Azure.Security.KeyVault.Secrets;

namespace UiPath.ResourceCatalogService.Web.Api.Extensions
{
    [ExcludeFromCodeCoverage]
    public static class ConfigurationExtensions
    {
        public static void UseAzureKeyVault(this IConfigurationBuilder config, string prefix)
        {
            // When the variable is unset, the empty string reaches the Uri constructor below,
            // which throws UriFormatException.
            var keyVaultUrl = Environment.GetEnvironmentVariable("AzureKeyVaultURL") ?? string.Empty;
            var defaultAzureCredential = new DefaultAzureCredential();

            config.AddAzureKeyVault(
                new Uri(keyVaultUrl),
                defaultAzureCredential,
                new AzureKeyVaultConfigurationOptions() { Manager = new MappingSecretManager(prefix) });
        }

        public static Uri GetUri(this IConfiguration configuration, string key, Uri defaultValue = default)
        {
            if (!Uri.TryCreate(configuration.GetSection(key).Get<string>(), UriKind.RelativeOrAbsolute, out Uri targetUri))
            {
                return defaultValue;
            }

            return targetUri;
        }

        private sealed class MappingSecretManager : KeyVaultSecretManager
        {
            private readonly string _prefix;

            public MappingSecretManager(string prefix)
            {
                _prefix = $"{prefix}-";
            }

            public override bool Load(SecretProperties secret)
            {
                return secret.Name.StartsWith(_prefix, StringComparison.InvariantCulture);
            }

            public override string GetKey(KeyVaultSecret secret)
            {
                // Strips the prefix and turns each double hyphen into the configuration section
                // separator, so with prefix "rcs" the secret "rcs-Db--Conn" becomes key "Db:Conn".
                return secret.Name[_prefix.Length..].Replace("--", ":");
            }
        }
    }
}
