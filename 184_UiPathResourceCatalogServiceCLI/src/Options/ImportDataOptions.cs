/*
 * Command-line options for the import-data verb. The source type is required; the two connection
 * strings and the config path are optional here, and ImportDataHandler checks which combination
 * was supplied.
 */
using CommandLine;

namespace UiPath.ResourceCatalogService.CLI.Options
{
    [Verb("import-data", HelpText = "Import data from Orchestrator database.")]
    public class ImportDataOptions
    {
        /// <summary>
        /// Matched case-insensitively, and "orch" is accepted as well.
        /// </summary>
        [Option('t', "source-type", Required = true, HelpText = "The source type. Valid values are: \"orchestrator\".")]
        public string SourceType { get; set; }

        [Option('c', "connection-string", Required = false, HelpText = "The connection string to the database to migrate.")]
        public string ConnectionString { get; set; }

        [Option('s', "source-connection-string", Required = false, HelpText = "The connection string to the source database to migrate.")]
        public string SourceConnectionString { get; set; }

        [Option('f', "config-files-path", Required = false, HelpText = "The path to the configuration files to use if no connection strings are specified.")]
        public string ConfigFilePath { get; set; }
    }
}
