/*
 * Command-line options of the "finish" verb; the hidden purge switch defaults to false.
 */
using CommandLine;

namespace UiPath.Orchestrator.Setup.PackagesMigration.Options
{
    [Verb("finish", HelpText = "Finish migrating packages.")]
    public class FinishMigrationOptions
    {
        [Option("connection-string", Required = true, HelpText = "Database connection string.")]
        public string ConnectionString { get; set; }

        [Option("purge-dirty-definitions", Default = false, Hidden = true, HelpText = "Purge dirty package definitions.")]
        public bool PurgeDirtyDefinitions { get; set; }
    }
}
