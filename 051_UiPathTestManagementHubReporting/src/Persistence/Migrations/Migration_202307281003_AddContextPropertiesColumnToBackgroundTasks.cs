/*
 * Adds a context properties column to tmrep.BackgroundTasks through the scheduler base class. Its
 * version sorts after the table creation and deduplication migrations.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

using UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;
using UiPath.Scheduler.FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.Reporting.Persistence.Migrations;

[Tags("V1")]
[Tags("Development",
 "Staging",
 "Production")]
[Migration(202307281003, TransactionBehavior.Default)]
[ExcludeFromCodeCoverage]
public class Migration_202307281003_AddContextPropertiesColumnToBackgroundTasks: MigrationBackgroundTasksAddContextPropertiesColumn<ReportingBackgroundTask, Guid?, Guid?>
{
    /// <summary>
    /// The table name and schema must match the initial BackgroundTasks migration, and so must the
    /// generic arguments.
    /// </summary>
    public Migration_202307281003_AddContextPropertiesColumnToBackgroundTasks()
        : base("BackgroundTasks", "tmrep") { }
}
