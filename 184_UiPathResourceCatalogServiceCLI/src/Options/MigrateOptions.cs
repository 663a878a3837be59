/*
 * Options for migrate, which DatabaseHandler.MigrateAsync validates and runs.
 */
using CommandLine;

namespace UiPath.ResourceCatalogService.CLI.Options
{
    /// <summary>
    /// The second argument makes migrate the default verb, so running the tool with no verb name
    /// parses these options.
    /// </summary>
    [Verb("migrate", true, HelpText = "Migrate the database to the latest version.")]
    public class MigrateOptions
    {
        [Option('c', "connection-string", Required = false, HelpText = "The connection string to the database to migrate.")]
        public string ConnectionString { get; set; }

        /// <summary>
        /// When omitted, the value is null and the migration goes to the newest migration.
        /// </summary>
        [Option('m', "migration-name", Required = false, HelpText = "Specific migration to migrate to. If \"0\" is specified, all migrations will be rolled back and the migration history table will be dropped.")]
        public string MigrationName { get; set; }

        /// <summary>
        /// When the strings come from -f, the importer's source connection string is read from the
        /// orchConnectionString key.
        /// </summary>
        [Option('i', "import-data", Required = false, HelpText = "Import data from the orchestrator database.")]
        public bool RunImporter { get; set; }

        [Option('f', "config-file", Required = false, HelpText = "The configuration file to use if no connection string is specified.")]
        public string ConfigFile { get; set; }
    }
}
