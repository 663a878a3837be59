/*
 * Creates the BackgroundTasks table in the migration schema using the scheduler library's
 * background-task table migration, typed by CoreBackgroundTaskInternal and two Guid? arguments.
 */
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.TestManagement.BackgroundTasks;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
// Applied in all Environments
[Tags("Development", "Staging", "Production")]
[Migration(202103121100)]
public class Migration_202103121100_AddCoreBackgroundTasks : MigrationBackgroundTaskCreateTable<CoreBackgroundTaskInternal, Guid?, Guid?>
{
    /// <summary>
    /// Only the table name and schema are supplied; Up and Down come from the base class.
    /// </summary>
    public Migration_202103121100_AddCoreBackgroundTasks() : base("BackgroundTasks", MigrationConfig.SCHEMA)
    {
    }
}
