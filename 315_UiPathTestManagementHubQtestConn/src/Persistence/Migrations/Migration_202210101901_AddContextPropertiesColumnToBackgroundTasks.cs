/*
 * Declares, through its base class, a schema change to tmqtest.BackgroundTasks for
 * QtestBackgroundTask. It runs right after migration 202210101900, on the same table and with the
 * same type arguments.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;
using UiPath.Scheduler.FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.Qtest.Connector.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202210101901)]
[ExcludeFromCodeCoverage]
public class Migration_202210101901_AddContextPropertiesColumnToBackgroundTasks : MigrationBackgroundTasksAddContextPropertiesColumn<QtestBackgroundTask, Guid?, Guid?>
{
    /// <summary>
    /// Passes the table and schema on to the base class, which carries out Up and Down.
    /// </summary>
    public Migration_202210101901_AddContextPropertiesColumnToBackgroundTasks() : base("BackgroundTasks", "tmqtest")
    {
    }
}
