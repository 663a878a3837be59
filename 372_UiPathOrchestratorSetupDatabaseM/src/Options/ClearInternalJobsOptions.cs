/*
 * Verb clear-internal-jobs, which accepts only the shared options from BaseOptions.
 */
using CommandLine;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.Options
{
    [Verb("clear-internal-jobs", HelpText = "Clears the internal jobs")]
    public class ClearInternalJobsOptions : BaseOptions
    {
    }
}
