/*
 * Creates tmorch.BackgroundTasks for OrchestratorBackgroundTask through a library base migration;
 * the columns and the meaning of the two Guid? type arguments come from that base.
 */
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Orchestrator.Domain;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Migration(202103080900)]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
public class Migration_202103080900_AddBackgroundTasks : MigrationBackgroundTaskCreateTable<OrchestratorBackgroundTask, Guid?, Guid?>
{
    public Migration_202103080900_AddBackgroundTasks()
        : base("BackgroundTasks", "tmorch")
    {
    }
}
