/*
 * Entry point of the migration tool. It parses one verb from the arguments, builds a
 * DatabaseOperationsManager from that verb's options, runs the matching operation and prints its
 * result. Every handler builds its own manager. The exit code is 0 on success and -1 when parsing
 * fails or any operation throws, and errors go to standard error while results go to standard
 * output.
 */
using System;
using System.Threading.Tasks;
using CommandLine;
using UiPath.Orchestrator.Setup.DatabaseMigration.DatabaseOperations;
using UiPath.Orchestrator.Setup.DatabaseMigration.Options;
using Console = System.Console;

namespace UiPath.Orchestrator.Setup.DatabaseMigration
{
    static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            try
            {
                // MapResult picks the handler whose options type matches the parsed verb, or the
                // error handler. Awaiting its task here lets exceptions from any handler reach the
                // catch below.
                return await Parser.Default.ParseArguments<DatabaseUpgradeOptions, GetLatestMigrationOptions,
                        GetPendingMigrationsOptions, RecreateInternalJobsOptions, ClearInternalJobsOptions,
                        ValidateDatabaseOptions>(args)
                    .MapResult(
                        (DatabaseUpgradeOptions options) => HandleDatabaseUpgradeAsync(options),
                        (GetLatestMigrationOptions options) => HandleGetLatestMigrationAsync(options),
                        (GetPendingMigrationsOptions options) => HandleGetPendingMigrationsAsync(options),
                        (RecreateInternalJobsOptions options) => HandleRecreateInternalJobsAsync(options),
                        (ClearInternalJobsOptions options) => HandleClearInternalJobsAsync(options),
                        (ValidateDatabaseOptions options) => HandleDatabaseValidateAsync(options),
                        errors => HandleErrorsAsync(errors)
                    );
            }
            catch (Exception exc)
            {
                // The short message is printed first, then the full exception with its stack
                // trace.
                Console.Error.WriteLine("Migration failed: " + exc.Message);
                Console.Error.WriteLine(exc);

                return -1;
            }
        }

        static async Task<int> HandleDatabaseUpgradeAsync(DatabaseUpgradeOptions options)
        {
            var operations = new DatabaseOperationsManager(new DatabaseOperationsConfiguration(options));
            
            Console.WriteLine("Database upgrade started...");
            
            // An empty string counts as absent, so it also leads to an update to the latest
            // migration.
            if (string.IsNullOrEmpty(options.TargetMigration))
            {
                await operations.UpdateToLatestAsync(
                    hostAdminPass: options.HostAdminPassword,
                    changeHostAdminPass: options.ChangeHostAdminPassword,
                    tenantAdminPass: options.TenantAdminPassword,
                    changeTenantAdminPass: options.ChangeTenantAdminPassword
                );
            }
            else
            {
                await operations.UpdateToMigrationAsync(options.TargetMigration);
            }
            
            Console.WriteLine("Database upgrade complete.");

            return 0;
        }

        static async Task<int> HandleGetLatestMigrationAsync(GetLatestMigrationOptions options)
        {
            var operations = new DatabaseOperationsManager(new DatabaseOperationsConfiguration(options));
            string latestAppliedMigration = await operations.GetLatestMigrationAsync();

            Console.WriteLine(latestAppliedMigration);

            return 0;
        }

        static async Task<int> HandleGetPendingMigrationsAsync(GetPendingMigrationsOptions options)
        {
            var operations = new DatabaseOperationsManager(new DatabaseOperationsConfiguration(options));
            string[] pendingMigrations = await operations.GetPendingMigrationsAsync(options.WithDowntimeOnly);

            // The count is printed first, even when it is zero, followed by one migration name per
            // line.
            Console.WriteLine($"Number of pending migrations: {pendingMigrations.Length}.");
            foreach (string migration in pendingMigrations)
            {
                Console.WriteLine(migration);
            }

            return 0;
        }

        static async Task<int> HandleRecreateInternalJobsAsync(RecreateInternalJobsOptions options)
        {
            var operations = new DatabaseOperationsManager(new DatabaseOperationsConfiguration(options));
            // Nothing is printed on success; only the exit code reports the outcome.
            await operations.RecreateInternalJobsAsync();
            
            return 0;
        }

        static async Task<int> HandleClearInternalJobsAsync(ClearInternalJobsOptions options)
        {
            var operations = new DatabaseOperationsManager(new DatabaseOperationsConfiguration(options));
            await operations.ClearInternalJobsAsync();
            
            return 0;
        }

        static async Task<int> HandleDatabaseValidateAsync(ValidateDatabaseOptions options)
        {
            var operations = new DatabaseOperationsManager(new DatabaseOperationsConfiguration(options));
            var validationWarnings = await operations.ValidateDatabaseAsync();

            foreach (var warning in validationWarnings)
            {
                // An Exception detail is shown by its message only. Any other detail, null
                // included, is serialized to JSON with Newtonsoft.Json, which turns null into the
                // text null.
                var details = warning.Details is Exception exc ? exc.Message : Newtonsoft.Json.JsonConvert.SerializeObject(warning.Details);
                Console.WriteLine(warning.Code + ": " + details);
            }
            
            return 0;
        }

        /// <summary>
        /// Prints each parse error, then a summary line, and yields -1. With this library a help or
        /// version request also arrives here as an error, so it exits with -1 too.
        /// </summary>
        static Task<int> HandleErrorsAsync(System.Collections.Generic.IEnumerable<Error> errors)
        {
            foreach (var error in errors)
                Console.Error.WriteLine(error);
            Console.Error.WriteLine("Invalid arguments.");

            return Task.FromResult(-1);
        }
    }
}
