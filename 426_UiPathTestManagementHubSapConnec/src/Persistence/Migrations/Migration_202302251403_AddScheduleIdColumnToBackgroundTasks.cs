using FluentMigrator;
using System.Diagnostics.CodeAnalysis;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Sap.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.Sap.Connector.Persistence.Migrations;


[Tags("Development", "Staging", "Production")]
[Tags("V1")]
[ExcludeFromCodeCoverage]
[Migration(202302251403)] // timeStamp is used to determine order execution of migrations -> format: yyyyMMddHHmm (year/month/day /hour(24h) /minute)
public class Migration_202302251403_AddScheduleIdColumnToBackgroundTasks : MigrationBackgroundTaskAddScheduleSupport<SapBackgroundTask, Guid?, Guid?>
{
    /// <summary>
    /// The same table and schema names as the earlier background task migrations are needed so this
    /// targets the existing table.
    /// </summary>
    public Migration_202302251403_AddScheduleIdColumnToBackgroundTasks() : base("BackgroundTasks", "tmsap")
    { }
}
