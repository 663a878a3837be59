/*
 * Command-line entry point that loads a Web.config file and runs the webhook configuration
 * migration against a JSON settings file. Main sets up console and file logging and parses the
 * update-config options. It returns 0 after a migration completes or -1 when argument parsing
 * fails. Other failures leave Main as exceptions.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CommandLine;
using Serilog;
using UiPath.Migrators.WebConfigMigrator;

namespace UiPath.WebhookService.Migration
{
    internal class Program
    {
        private const int DefaultErrorCode = -1;
        private const int DefaultSuccessCode = 0;

        private static ILogger _logger;

        private static async Task<int> Main(string[] args)
        {
            // The log file name embeds the local start time, so runs started in different seconds
            // write separate files in the working directory.
            _logger = new LoggerConfiguration().WriteTo.File($"wh_migrator-{System.DateTime.Now:yyyy-dd-M--HH-mm-ss}.log")
                .WriteTo.Console().CreateLogger();

            return await Parser.Default.ParseArguments<UpdateConfigurationOptions>(args)
                .MapResult(async updateConfigurationOptions => await RunUpdateConfigurationAsync(updateConfigurationOptions),
                    async err => await HandleParseError(err));
        }

        private static async Task<int> RunUpdateConfigurationAsync(UpdateConfigurationOptions options)
        {
            ValidateWebConfigFile(options.WebConfigFile);

            var xDocument = System.Xml.Linq.XDocument.Load(options.WebConfigFile);
            // Migration errors are logged inside the migrator and rethrown, so a failed migration
            // does not return 0.
            var migrator = new WebhookServiceConfigMigrator(_logger, xDocument, options.AppSettingsFile);
            await migrator.MigrateAsync();
            return DefaultSuccessCode;
        }

        private static async Task<int> HandleParseError(IEnumerable<Error> errors)
        {
            foreach (var error in errors)
            {
                // Each parse error, such as a missing required option, is logged before the error
                // code is returned.
                _logger.Error(error.ToString());
            }
            return DefaultErrorCode;
        }

        private static void ValidateWebConfigFile(string webConfigFile)
        {
            if (!File.Exists(webConfigFile))
            {
                throw new FileNotFoundException("Could not find configuration file to load.", webConfigFile);
            }

            _logger.Information("Migrating web config file {file}.", webConfigFile);
        }
    }
}
