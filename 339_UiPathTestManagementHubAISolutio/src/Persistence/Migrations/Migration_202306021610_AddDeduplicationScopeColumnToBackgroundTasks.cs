/*
 * Adds a deduplication scope column to the tmai BackgroundTasks table through the generic base
 * migration; version 202306021610 orders it after the table is created at 202306021605.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.AISolutions.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202306021610)]
[ExcludeFromCodeCoverage]
public class Migration_202306021610_AddDeduplicationScopeColumnToBackgroundTasks :
    MigrationBackgroundTaskAddDeduplicationScope<AISolutionsBackgroundTask, Guid?, Guid?>
{
    public Migration_202306021610_AddDeduplicationScopeColumnToBackgroundTasks() : base("BackgroundTasks", "tmai") { }
}
