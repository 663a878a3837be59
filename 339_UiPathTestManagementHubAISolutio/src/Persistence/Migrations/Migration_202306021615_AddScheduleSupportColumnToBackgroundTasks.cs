/*
 * Adds schedule support to the tmai BackgroundTasks table through the generic base migration,
 * running after the deduplication scope migration by version order with the same table, schema and
 * type arguments.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.AISolutions.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202306021615)]
[ExcludeFromCodeCoverage]
public class Migration_202306021615_AddScheduleSupportColumnToBackgroundTasks :
    MigrationBackgroundTaskAddScheduleSupport<AISolutionsBackgroundTask, Guid?, Guid?>
{
    public Migration_202306021615_AddScheduleSupportColumnToBackgroundTasks() : base("BackgroundTasks", "tmai") { }
}
