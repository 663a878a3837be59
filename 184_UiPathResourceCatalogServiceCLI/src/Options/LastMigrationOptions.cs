/*
 * Options for last-migration; the connection string is required because this verb has no
 * config-file fallback.
 */
using CommandLine;

namespace UiPath.ResourceCatalogService.CLI.Options
{
    [Verb("last-migration", HelpText = "Get last executed migration")]
    public class LastMigrationOptions
    {
        [Option('c', "connection-string", Required = true, HelpText = "The connection string for the database.")]
        public string ConnectionString { get; set; }
    }
}
