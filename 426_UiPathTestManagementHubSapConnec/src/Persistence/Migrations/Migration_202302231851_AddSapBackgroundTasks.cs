using FluentMigrator;
using System.Diagnostics.CodeAnalysis;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Sap.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.Sap.Connector.Persistence.Migrations;



[Tags("Development", "Staging", "Production")]
[Tags("V1")]
[ExcludeFromCodeCoverage]
[Migration(202302231851)] // timeStamp is used to determine order execution of migrations -> format: yyyyMMddHHmm (year/month/day /hour(24h) /minute)
public class Migration_202302231851_AddSapBackgroundTasks : MigrationBackgroundTaskCreateTable<SapBackgroundTask, Guid?, Guid?>
{
    /// <summary>
    /// The "BackgroundTasks" table and "tmsap" schema names must stay the same across all
    /// background task migrations and the DbContext configuration.
    /// </summary>
    public Migration_202302231851_AddSapBackgroundTasks() : base("BackgroundTasks", "tmsap")
    { }
}
