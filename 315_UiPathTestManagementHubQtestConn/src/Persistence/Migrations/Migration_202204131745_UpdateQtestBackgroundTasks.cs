/*
 * Applies the scheduler's deduplication-scope migration to the BackgroundTasks table in tmqtest.
 * FluentMigrator applies migrations in version order, and 202204131745 sorts after 202204131744,
 * so the table already exists when this runs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.Qtest.Connector.Persistence.Migrations;

[Migration(202204131745, TransactionBehavior.Default)]
[ExcludeFromCodeCoverage]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
public class Migration_202204131745_UpdateQtestBackgroundTasks : MigrationBackgroundTaskAddDeduplicationScope<QtestBackgroundTask, Guid?, Guid?>
{
    /// <summary>
    /// The table and schema must be the same as in the table-creation migration.
    /// </summary>
    public Migration_202204131745_UpdateQtestBackgroundTasks() : base("BackgroundTasks", "tmqtest")
    {
    }
}
