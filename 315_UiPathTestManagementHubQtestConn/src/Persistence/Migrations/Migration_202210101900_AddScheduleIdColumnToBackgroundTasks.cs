/*
 * Declares, through its base class, a schema change to the tmqtest.BackgroundTasks table for
 * QtestBackgroundTask. The class itself only supplies the generic arguments, the table and the
 * schema.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;
using UiPath.Scheduler.FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.Qtest.Connector.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202210101900)]
[ExcludeFromCodeCoverage]
public class Migration_202210101900_AddScheduleIdColumnToBackgroundTasks : MigrationBackgroundTaskAddScheduleSupport<QtestBackgroundTask, Guid?, Guid?>
{
    /// <summary>
    /// The base class does all the schema work, using the table name and schema given here.
    /// </summary>
    public Migration_202210101900_AddScheduleIdColumnToBackgroundTasks() : base("BackgroundTasks", "tmqtest")
    {
    }
}
