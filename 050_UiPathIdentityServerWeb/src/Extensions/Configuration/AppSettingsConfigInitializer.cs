/*
 * Builds and reads application configuration. LoadAppSettings layers JSON files from general to
 * specific while configuration is being built. LoadEncryptedAppSettings runs against the finished
 * configuration and, outside the cloud, replaces an encrypted database connection string with its
 * clear text. LogLoadedAppSettings writes each loaded JSON source to the log.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Settings;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    public static class AppSettingsConfigInitializer
    {
        public static void LoadAppSettings(IWebHostEnvironment env, IConfigurationBuilder config)
        {
            var region = Environment.GetEnvironmentVariable("region");
            var stage = Environment.GetEnvironmentVariable("stage");
            
            // Later files override earlier ones, so the order is base, environment, then in the
            // cloud stage and stage plus region; every file is optional and reloaded on change.
            // For example, stage s1 and region r1 in environment E add appsettings.E.s1.json and
            // then appsettings.E.s1.r1.json, and an unset variable leaves an empty segment in the
            // file name.
            config.AddJsonFile($"appsettings.json", optional: true, reloadOnChange: true);
            config.AddJsonFile($"appsettings.{env.EnvironmentName}.json",
                optional: true, reloadOnChange: true);
            if (env.IsCloud())
            {
                config.AddJsonFile($"appsettings.{env.EnvironmentName}.{stage}.json",
                    optional: true, reloadOnChange: true);
                config.AddJsonFile($"appsettings.{env.EnvironmentName}.{stage}.{region}.json",
                    optional: true, reloadOnChange: true);
            }
        }

        public static void LoadEncryptedAppSettings(IHostEnvironment env, IConfiguration configuration, AppSettings settings, ref ConnectionStrings dbConnection, ILogger logger)
        {
            if (env.IsCloud())
                return;
            // If ConfigEncryptionSettings is present, we assume that the connectionstring is encrypted
            var configEncryptionSection = configuration.GetSection(nameof(ConfigEncryptionSettings));
            var configEncryptionSettings = configEncryptionSection?.Get<ConfigEncryptionSettings>();
            // Without a thumbprint the connection string is treated as plain text and left as it
            // is.
            if (string.IsNullOrWhiteSpace(configEncryptionSettings?.Thumbprint)) return;

            // The stored key is RSA-decrypted with the certificate to Base64 text, which decodes
            // to the AES key that decrypts DefaultConnection in place through the ref parameter.
            var loader = new Utils.ConfigCryptoProvider(logger, settings.SigningCredentialSettings, configEncryptionSettings);
            var base64EncodedKey = loader.DecryptKey(configEncryptionSettings.EncryptedKey);
            var keyBytes = Convert.FromBase64String(base64EncodedKey);
            dbConnection.DefaultConnection = loader.SymmetricDecrypt(keyBytes, dbConnection.DefaultConnection);
        }

        public static void LogLoadedAppSettings(IConfiguration configuration, ILogger logger)
        {
            //Enumerate over the sources to display them in the log
            if (configuration is ConfigurationRoot cr)
            {
                // Only JSON file providers are kept, so other sources are not logged, and a
                // configuration that is not a ConfigurationRoot logs nothing.
                var sources = cr.Providers.Where(x => x.GetType() == typeof(Microsoft.Extensions.Configuration.Json.JsonConfigurationProvider));

                foreach (var source in sources)
                {
                    logger.LogInformation("Loaded config file:" + source.ToString());
                }
            }
        }
    }
}
