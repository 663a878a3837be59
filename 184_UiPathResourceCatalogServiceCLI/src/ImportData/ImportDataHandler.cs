/*
 * Runs the import-data verb. It resolves target and source connection strings from the options or
 * from a key-per-file configuration directory, checks the source type, and then runs
 * OrchestratorDataImporter from the source into the target. Importer exceptions are logged and
 * mapped to -1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using UiPath.ResourceCatalogService.CLI.Options;
using UiPath.ResourceCatalogService.Tools.Core;
using UiPath.ResourceCatalogService.Tools.Core.DataImporters.Orchestrator;

namespace UiPath.ResourceCatalogService.CLI.ImportData
{
    public static class ImportDataHandler
    {
        private static readonly ILogger Logger = ConsoleLoggerFactory.CreateLogger("DatabaseHandler");

        public static async Task<int> ImportAsync(ImportDataOptions options)
        {
            // Fails when the config path is blank and either connection string is also blank.
            if ((string.IsNullOrWhiteSpace(options.ConnectionString) ||
                string.IsNullOrWhiteSpace(options.SourceConnectionString)) &&
                string.IsNullOrWhiteSpace(options.ConfigFilePath))
            {
                Logger.LogError("Error: Either --connection-string and --source-connection-string or --config-files-path must be specified");
                // Example: both connection strings with no -f passes; only --connection-string
                // with no -f fails here.
                return Program.DefaultErrorCode;
            }

            var targetConnectionString = options.ConnectionString;
            var sourceConnectionString = options.SourceConnectionString;

            // Only a blank target triggers the config read, and then both values come from
            // configuration, replacing any --source-connection-string given.
            if (string.IsNullOrWhiteSpace(targetConnectionString))
            {
                var configFilePath = Path.GetFullPath(options.ConfigFilePath);

                var config = new ConfigurationBuilder()
                        .AddEnvironmentVariables()
                        .AddKeyPerFile(configFilePath)
                        .Build();

                targetConnectionString = config.GetValue<string>("rcsConnectionString");
                sourceConnectionString = config.GetValue<string>("sourceConnectionString");
            }

            // The type is checked after the strings are resolved, so an unknown source type still
            // loads configuration before failing.
            if (SourceTypeIsOrchestrator(options.SourceType))
            {
                var importer = new OrchestratorDataImporter(new OrchestratorDataImporterConfig(
                    new List<string>
                    {
                        sourceConnectionString
                    },
                    targetConnectionString));

                try
                {
                    await importer.ImportAsync();
                    return Program.SuccessCode;
                }
                catch (Exception e)
                {
                    Logger.LogError("Importer failed with error: {Message}", e.Message);
                    return Program.DefaultErrorCode;
                }
            }

            Logger.LogError("Invalid source type!");
            return Program.DefaultErrorCode;
        }

        private static bool SourceTypeIsOrchestrator(string sourceType)
        {
            string[] orchestratorStrings = { "orchestrator", "orch" };
            // The input is lower-cased first, so "Orch" and "ORCHESTRATOR" both match.
            return orchestratorStrings.Contains(sourceType.ToLower());
        }
    }
}
