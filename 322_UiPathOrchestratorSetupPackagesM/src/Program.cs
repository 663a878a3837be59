/*
 * Command-line entry point that parses one of the start, finish or activities verbs and runs the
 * matching migration step. Each step builds a MigrationConfiguration and a MigrationProcess and
 * awaits its phases in order. The exit code reports the result: 0 on success, -1 for invalid
 * arguments or an unhandled exception, and for start with failures, -100 minus the number of
 * failed packages.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CommandLine;
using UiPath.Orchestrator.Setup.PackagesMigration.Options;

namespace UiPath.Orchestrator.Setup.PackagesMigration
{
    internal static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            try
            {
                // Each verb maps to its own handler; anything the parser rejects goes to
                // HandleErrorsAsync.
                return await Parser.Default.ParseArguments<StartMigrationOptions, FinishMigrationOptions, ActivitiesMigrationOptions>(args)
                    .MapResult(
                        (StartMigrationOptions options)    => HandleStartAsync(options),
                        (FinishMigrationOptions options)   => HandleFinishAsync(options),
                        (ActivitiesMigrationOptions options) => HandleActivitiesAsync(options),
                        errors                             => HandleErrorsAsync(errors));
            }
            catch (Exception e)
            {
                // Exceptions from any handler land here; the message is printed first, then the
                // full exception with its stack trace.
                Console.Error.WriteLine($"Migration failed: {e.Message}");
                Console.Error.WriteLine(e);

                return -1;
            }
        }

        private static async Task<int> HandleStartAsync(StartMigrationOptions options)
        {
            var config  = MigrationConfiguration.FromValues(options.InstanceKey, options.ApplicationPath, options.ConnectionString, options.StorageType,
                                                            options.StorageLocation, options.NuGetProcessesPath, options.NuGetLibrariesPath);

            config.Retrying = options.Retrying;

            // The tenant range, both feeds, the resume timestamp, the console output and the
            // worker count are set up before initialisation.
            var process = new MigrationProcess(config)
                         .TenantsInRange(options.FirstTenantId, options.LastTenantId)
                         .FeedNames(new[] { "Processes", "Libraries" })
                         .ResumingFrom(options.ParseTimestamp())
                         .WithOutput(new ConsoleOutput(options.Silent))
                         .UsingWorkers(options.Workers);

            Console.Out.WriteLine("Migration Started...");

            // InitializeAsync is awaited before ExecuteAsync is started.
            await process.InitializeAsync();
            await process.ExecuteAsync();

            Console.Out.WriteLine($"{Environment.NewLine}Migration summary:{Environment.NewLine}{process.Stats}");

            // With 3 failed packages the exit code is -103, so any failure gives a code of -101 or
            // lower, distinct from the -1 used for errors.
            return process.Stats.TotalFailed > 0 ? -100 - process.Stats.TotalFailed : 0;
        }

        private static async Task<int> HandleFinishAsync(FinishMigrationOptions options)
        {
            // Only the connection string is supplied; every other configuration value is passed as
            // null.
            var config  = MigrationConfiguration.FromValues(null, null, options.ConnectionString, null, null, null, null);

            var process = new MigrationProcess(config);

            await process.FinalizeAsync(options.PurgeDirtyDefinitions);

            return 0;
        }

        private static async Task<int> HandleActivitiesAsync(ActivitiesMigrationOptions options)
        {
            var config  = MigrationConfiguration.FromWebConfig(options.ApplicationPath, options.DestinationPath);
            // Tenant range 0 to 0 limits the run to tenant ID 0, the Libraries feed is the only
            // one, and a single worker is used; packages come from the given local folder with the
            // system temp path as scratch space.
            var process = new MigrationProcess(config).FromLocalSource(options.SourceFolder, Path.GetTempPath())
                                             .TenantsInRange(0, 0)
                                             .FeedNames(new[] { "Libraries" })
                                             .UsingWorkers(1)
                                             .WithOutput(new ConsoleOutput());

            await process.InitializeAsync();
            await process.ExecuteAsync();

            // The extra finalisation for activities runs only after the whole execution has
            // completed.
            await process.FinalizeActivitiesMigrationAsync();

            return 0;
        }

        /// <summary>
        /// Each parser error is printed to standard error before the generic message, and the exit
        /// code is -1.
        /// </summary>
        private static Task<int> HandleErrorsAsync(System.Collections.Generic.IEnumerable<Error> errors)
        {
            foreach (var error in errors)
                Console.Error.WriteLine(error);

            Console.Error.WriteLine("Invalid arguments.");

            return Task.FromResult(-1);
        }
    }
}
