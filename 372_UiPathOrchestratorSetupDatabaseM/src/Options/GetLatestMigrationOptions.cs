/*
 * Verb get-latest-migration, which uses only the shared options; Program prints the result.
 */
using CommandLine;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.Options
{
    [Verb("get-latest-migration", HelpText = "Gets the latest applied migration.")]
    public class GetLatestMigrationOptions : BaseOptions
    {
    }
}
