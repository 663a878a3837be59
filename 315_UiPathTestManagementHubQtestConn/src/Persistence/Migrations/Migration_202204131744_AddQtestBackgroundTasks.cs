/*
 * Creates the BackgroundTasks table in the tmqtest schema for QtestBackgroundTask rows, by passing
 * the table and schema names to the scheduler's table-creation base migration.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.Qtest.Connector.Persistence.Migrations;

[Migration(202204131744, TransactionBehavior.Default)]
[ExcludeFromCodeCoverage]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
public class Migration_202204131744_AddQtestBackgroundTasks : MigrationBackgroundTaskCreateTable<QtestBackgroundTask, Guid?, Guid?>
{
    /// <summary>
    /// These names must match those given to ConfigureBackgroundTasks in QtestConnectorDbContext.
    /// </summary>
    public Migration_202204131744_AddQtestBackgroundTasks() : base("BackgroundTasks", "tmqtest")
    {
    }
}
