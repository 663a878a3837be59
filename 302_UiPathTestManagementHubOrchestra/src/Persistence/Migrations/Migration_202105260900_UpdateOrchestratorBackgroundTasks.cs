/*
 * Runs the scheduler library's generic base migration, typed by OrchestratorBackgroundTask and two
 * nullable Guid arguments, against the BackgroundTasks table in the tmorch schema.
 */
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Orchestrator.Domain;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202105260900, TransactionBehavior.Default)]
public class Migration_202105260900_UpdateOrchestratorBackgroundTasks : MigrationBackgroundTaskAddDeduplicationScope<OrchestratorBackgroundTask, Guid?, Guid?>
{
    public Migration_202105260900_UpdateOrchestratorBackgroundTasks() : base("BackgroundTasks", "tmorch")
    {
    }
}
