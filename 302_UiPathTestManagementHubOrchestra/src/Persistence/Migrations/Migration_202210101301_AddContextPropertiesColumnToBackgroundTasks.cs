/*
 * Runs the scheduler library's generic base migration with OrchestratorBackgroundTask and two
 * nullable Guid type arguments against the BackgroundTasks table in the tmorch schema; its Up and
 * Down come from that base.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Orchestrator.Domain;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202210101301L)]
[ExcludeFromCodeCoverage]
public class Migration_202210101301_AddContextPropertiesColumnToBackgroundTasks : MigrationBackgroundTasksAddContextPropertiesColumn<OrchestratorBackgroundTask, Guid?, Guid?>
{
    public Migration_202210101301_AddContextPropertiesColumnToBackgroundTasks() : base("BackgroundTasks", "tmorch")
    {
    }
}
