/*
 * Writes or patches the service's appsettings.Production.json from command-line options.
 * InitConfigAsync builds the whole settings tree and writes it only when the file is absent.
 * UpdateConfigAsync reads an existing file and overwrites just the authority and URL sections,
 * keeping every other key. When the file exists or is missing, both return Program.SuccessCode or
 * Program.DefaultErrorCode instead of throwing, so the exit code tells which branch ran.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.ResourceCatalogService.CLI.Options;
using UiPath.ResourceCatalogService.Tools.Core;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework.Helpers;

namespace UiPath.ResourceCatalogService.CLI.Config
{
    public static class ConfigHandler
    {
        #region Private Fields

        private static readonly ILogger Logger = ConsoleLoggerFactory.CreateLogger(nameof(ConfigHandler));

        #endregion Private Fields

        #region Public Methods

        public static async Task<int> InitConfigAsync(InitConfigOptions initConfigOptions)
        {
            // The same processed string feeds both the default connection and the message broker
            // entry below, so the two always match.
            var connectionString = initConfigOptions.ConnectionString.EnsureEncryptOption();

            // Json.NET turns these anonymous property names into JSON keys, so renaming a property
            // here changes the settings key that gets written.
            var appConfig = new
            {
                ConnectionStrings = new { DefaultConnection = connectionString },
                OAuthConfig = new
                {
                    ClientId = "ResourceCatalogService",
                    Authority = initConfigOptions.IdentityServiceAuthority
                },
                Authentication = new { Authority = initConfigOptions.IdentityServiceAuthority },
                ApiResourceAuth = new
                {
                    ClientId = "ResourceCatalogServiceApi",
                    Authority = initConfigOptions.IdentityServiceAuthority
                },
                MessageBroker = new object[]
                {
                    new
                    {
                        IsDefault = true,
                        SubscriberName = "ResxSubscriber",
                        ConnectionString = connectionString,
                        Enabled = false,
                        NumberOfRetries = 2,
                        DelayInSeconds = 1
                    }
                },
                Orchestrator = new { OrchestratorUrl = initConfigOptions.OrchestratorUrl }
            };

            // OutputPath defaults to "." in InitConfigOptions, so with no -o the file lands in the
            // current working directory.
            var targetAppSettingsPath = Path.Combine(initConfigOptions.OutputPath, "appsettings.Production.json");

            // Refuses to overwrite: a second init-config run against the same folder logs an error
            // and returns -1 instead of replacing the settings.
            if (!File.Exists(targetAppSettingsPath))
            {
                Logger.LogInformation("Creating {}", targetAppSettingsPath);
                await File.WriteAllTextAsync(targetAppSettingsPath, JsonConvert.SerializeObject(appConfig, Formatting.Indented));

                return Program.SuccessCode;
            }
            Logger.LogError("{} already exists", targetAppSettingsPath);
            return Program.DefaultErrorCode;
        }

        public static async Task<int> UpdateConfigAsync(UpdateConfigOptions updateConfigOptions)
        {
            // Only these three sections are rebuilt; ConnectionStrings, OAuthConfig and
            // MessageBroker written by init-config stay as they are.
            var updatedAuthentication = new { Authority = updateConfigOptions.IdentityServiceAuthority };

            var updatedApiResourceAuth = new
            {
                ClientId = "ResourceCatalogServiceApi",
                Authority = updateConfigOptions.IdentityServiceAuthority
            };

            var updatedOrchestrator = new { OrchestratorUrl = updateConfigOptions.OrchestratorUrl };

            var targetAppSettingsPath = Path.Combine(updateConfigOptions.OutputPath, "appsettings.Production.json");

            if (File.Exists(targetAppSettingsPath))
            {
                var appConfigJson = JObject.Parse(await File.ReadAllTextAsync(targetAppSettingsPath));

                JObject updatedConfigObj = JObject.FromObject(new
                {
                    Authentication = updatedAuthentication,
                    ApiResourceAuth = updatedApiResourceAuth,
                    Orchestrator = updatedOrchestrator
                });

                // Merge replaces matching values and adds missing properties, leaving other keys
                // alone. Example: an Authentication section with Authority "a" plus an extra key
                // ends with Authority "b" and the extra key kept.
                appConfigJson.Merge(updatedConfigObj, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Union });

                Logger.LogInformation("Updating {}", targetAppSettingsPath);
                // The whole file is re-serialized with indentation, so its original formatting is
                // not preserved.
                await File.WriteAllTextAsync(targetAppSettingsPath, JsonConvert.SerializeObject(appConfigJson, Formatting.Indented));

                return Program.SuccessCode;
            }
            Logger.LogError("{} doesn't exist", targetAppSettingsPath);
            return Program.DefaultErrorCode;
        }

        #endregion Public Methods
    }
}
