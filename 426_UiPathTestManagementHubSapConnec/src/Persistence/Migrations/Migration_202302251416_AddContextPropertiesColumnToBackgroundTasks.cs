/*
 * Adds the context-properties column to the tmsap.BackgroundTasks table for SapBackgroundTask,
 * using the scheduler library's migration base.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Sap.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.Sap.Connector.Persistence.Migrations;



[Tags("Development", "Staging", "Production")]
[Tags("V1")]
[ExcludeFromCodeCoverage]
[Migration(202302251416)] // timeStamp is used to determine order execution of migrations -> format: yyyyMMddHHmm (year/month/day /hour(24h) /minute)
public class Migration_202302251416_AddContextPropertiesColumnToBackgroundTasks : MigrationBackgroundTasksAddContextPropertiesColumn<SapBackgroundTask, Guid?, Guid?>
{
    /// <summary>
    /// Passes the same table name and schema as the other background-task migrations, so all of
    /// them change one table.
    /// </summary>
    public Migration_202302251416_AddContextPropertiesColumnToBackgroundTasks() : base("BackgroundTasks", "tmsap")
    { }
}
