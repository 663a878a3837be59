/*
 * Verb recreate-internal-jobs, which fails unless the database type is Default.
 */
using CommandLine;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.Options
{
    [Verb("recreate-internal-jobs", HelpText = "Recreates the internal jobs")]
    public class RecreateInternalJobsOptions : BaseOptions
    {
    }
}
