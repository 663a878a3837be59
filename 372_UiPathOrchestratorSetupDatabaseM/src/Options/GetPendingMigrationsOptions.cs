/*
 * Verb get-pending-migrations. The with-downtime switch narrows the printed list to downtime
 * migrations only.
 */
using CommandLine;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.Options
{
    [Verb("get-pending-migrations", HelpText = "Gets the pending migrations.")]
    public class GetPendingMigrationsOptions : BaseOptions
    {
        [Option("with-downtime", Default = false, HelpText = "Get migrations with downtime only.")]
        public bool WithDowntimeOnly { get; set; }
    }
}
