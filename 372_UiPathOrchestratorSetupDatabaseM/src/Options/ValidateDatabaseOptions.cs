/*
 * Verb validate-database; Program prints each warning found, one per line.
 */
using CommandLine;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.Options
{
    [Verb("validate-database", HelpText = "Validates the data in the database.")]
    public class ValidateDatabaseOptions : BaseOptions
    {
    }
}
