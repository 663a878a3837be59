using FluentMigrator;
using System.Diagnostics.CodeAnalysis;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Sap.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.Sap.Connector.Persistence.Migrations;


[Tags("Development", "Staging", "Production")]
[Tags("V1")]
[ExcludeFromCodeCoverage]
[Migration(202302231853)] // timeStamp is used to determine order execution of migrations -> format: yyyyMMddHHmm (year/month/day /hour(24h) /minute)
public class Migration_202302231853_UpdateSapBackgroundTasks : MigrationBackgroundTaskAddDeduplicationScope<SapBackgroundTask, Guid?, Guid?>
{
    /// <summary>
    /// This runs against the table created by the previous background task migration, so its
    /// timestamp must sort after that one.
    /// </summary>
    public Migration_202302231853_UpdateSapBackgroundTasks() : base("BackgroundTasks", "tmsap")
    { }
}
