/*
 * Runs the database verbs: last-migration prints the newest applied migration, and migrate applies
 * migrations through DatabaseMigrator and can then run OrchestratorDataImporter. For migrate,
 * connection strings come either from the options or from environment variables plus a
 * key-per-file directory. Each handler catches exceptions, logs them and returns an int exit code.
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

namespace UiPath.ResourceCatalogService.CLI.Database
{
    public static class DatabaseHandler
    {
        private static readonly ILogger Logger = ConsoleLoggerFactory.CreateLogger("DatabaseHandler");

        public static async Task<int> LastMigrationAsync(LastMigrationOptions options)
        {
            try
            {
                var migrator = DatabaseMigratorFactory.Create(options.ConnectionString);
                var lastMigration = await migrator.LastAppliedMigrationAsync();

                // Success
                await Console.Out.WriteLineAsync(lastMigration ?? "No migration applied");
                return Program.SuccessCode;
            }
            catch (Exception ex)
            {
                Logger.LogError("Error: {DefaultErrorCode}, Message: {Message}",
                    Program.DefaultErrorCode, ex.Message);
                return Program.DefaultErrorCode;
            }
        }

        public static async Task<int> MigrateAsync(MigrateOptions options)
        {
            // At least one source must be given; if both are, the connection string wins and the
            // config file is never read.
            if (string.IsNullOrWhiteSpace(options.ConnectionString) &&
                string.IsNullOrWhiteSpace(options.ConfigFile))
            {
                Logger.LogError("Error: Either --connection-string or --config-file must be specified");
                return Program.DefaultErrorCode;
            }

            try
            {
                var rcsConnectionString = options.ConnectionString;
                var orchConnectionString = options.ConnectionString;

                if (string.IsNullOrWhiteSpace(rcsConnectionString))
                {
                    // Key-per-file maps each file in the directory to a key named after the file,
                    // so values come from files named rcsConnectionString and
                    // orchConnectionString. Values from those files override environment variables
                    // added before them.
                    var config = new ConfigurationBuilder()
                        .AddEnvironmentVariables()
                        .AddKeyPerFile(Path.GetFullPath(options.ConfigFile))
                        .Build();

                    rcsConnectionString = config.GetValue<string>("rcsConnectionString");
                    orchConnectionString = config.GetValue<string>("orchConnectionString");
                }

                // Logging is turned on only for migrate, so EF output appears on the console here
                // but not for last-migration.
                var migrator = DatabaseMigratorFactory.Create(rcsConnectionString, true);
                var result = await migrator.MigrateAsync(options.MigrationName);

                if (result != DatabaseMigrationResult.Success)
                {
                    Logger.LogCritical("Error: {Result}, Message: One or more errors occured during migration. {Errors}",
                        result, string.Join('\n', migrator.Errors));
                }

                // The importer runs whatever the migration result was; an importer exception
                // returns -1 in place of the migration code.
                if (options.RunImporter)
                {
                    var importer = new OrchestratorDataImporter(new OrchestratorDataImporterConfig(
                        new List<string>
                        {
                            orchConnectionString
                        },
                        rcsConnectionString));

                    try
                    {
                        await importer.ImportAsync();
                    }
                    catch (Exception e)
                    {
                        Logger.LogError("Importer failed with error: {Message}", e.Message);
                        return Program.DefaultErrorCode;
                    }
                }

                // Failures return their enum values. Example: a migration that failed but rolled
                // back returns -10, and one whose rollback also failed returns -20, unlike the
                // generic -1.
                return result == DatabaseMigrationResult.Success ? Program.SuccessCode : (int) result;
            }
            catch (Exception ex)
            {
                // Catches failures outside the migrator and importer calls, such as errors while
                // building the configuration.
                Logger.LogCritical("Error: {Code}, Message: {Message}",
                    Program.DefaultErrorCode, ex.Message);
                return Program.DefaultErrorCode;
            }
        }
    }
}
