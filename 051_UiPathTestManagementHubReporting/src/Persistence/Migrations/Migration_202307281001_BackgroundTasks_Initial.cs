/*
 * Creates the tmrep.BackgroundTasks table for ReportingBackgroundTask, with all table logic in the
 * generic scheduler base class and its two Guid? type arguments passed through unchanged.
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
[Migration(202307281001, TransactionBehavior.Default)]
[ExcludeFromCodeCoverage]
public class Migration_202307281001_BackgroundTasks_Initial: MigrationBackgroundTaskCreateTable<ReportingBackgroundTask, Guid?, Guid?>
{
    /// <summary>
    /// The three later BackgroundTasks migrations pass this same table name and schema, so changing
    /// either here would point them at a table that does not exist.
    /// </summary>
    public Migration_202307281001_BackgroundTasks_Initial()
        : base("BackgroundTasks", "tmrep") { }
}
