/*
 * Entry point: parses the verb and its options with CommandLineParser, dispatches to the matching
 * handler, and returns that handler's int as the process exit code. Parse failures go to
 * HandleArgumentsErrors instead. Handlers return SuccessCode or DefaultErrorCode, except migrate,
 * which can also return a negative DatabaseMigrationResult value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommandLine;
using Microsoft.Extensions.Logging;
using UiPath.ResourceCatalogService.CLI.Config;
using UiPath.ResourceCatalogService.CLI.Database;
using UiPath.ResourceCatalogService.CLI.Options;
using UiPath.ResourceCatalogService.Tools.Core;
using UiPath.ResourceCatalogService.CLI.ImportData;

namespace UiPath.ResourceCatalogService.CLI
{
    public static class Program
    {
        private static ILogger _logger;

        public const int DefaultErrorCode = -1;
        public const int SuccessCode = 0;

        public static async Task<int> Main(string[] args)
        {
            // Set before parsing so that HandleArgumentsErrors has a logger.
            _logger = ConsoleLoggerFactory.CreateLogger(nameof(Program));

            // Help and usage text go to standard output instead of the parser's default error
            // writer.
            return await new Parser(settings => settings.HelpWriter = Console.Out).ParseArguments<MigrateOptions, LastMigrationOptions, InitConfigOptions, UpdateConfigOptions, ImportDataOptions>(args).MapResult(
                async (LastMigrationOptions lastMigrationOptions) =>
                    await DatabaseHandler.LastMigrationAsync(lastMigrationOptions),
                async (MigrateOptions migrateOptions) =>
                    await DatabaseHandler.MigrateAsync(migrateOptions),
                async (InitConfigOptions initConfigOptions) =>
                    await ConfigHandler.InitConfigAsync(initConfigOptions),
                async (UpdateConfigOptions updateConfigOptions) =>
                    await ConfigHandler.UpdateConfigAsync(updateConfigOptions),
                async (ImportDataOptions importDataOrchOptions) =>
                    await ImportDataHandler.ImportAsync(importDataOrchOptions),
                errors => HandleArgumentsErrors(errors)
            );
        }

        private static Task<int> HandleArgumentsErrors(IEnumerable<Error> errors)
        {
            var errorsAsArray = errors as Error[] ?? errors.ToArray();
            // --help and --version arrive as parse errors; their text has already been written, so
            // they exit with 0.
            if (errorsAsArray.IsHelp() || errorsAsArray.IsVersion()) return Task.FromResult(SuccessCode);
            foreach (var error in errorsAsArray)
            {
                _logger.LogError(error.ToString());
            }

            // Any other parse error, such as a missing required option, exits with -1.
            return Task.FromResult(Program.DefaultErrorCode);
        }
    }
}
