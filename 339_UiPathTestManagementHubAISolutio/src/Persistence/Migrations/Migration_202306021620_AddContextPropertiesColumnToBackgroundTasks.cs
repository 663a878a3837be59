/*
 * Adds a context properties column to the tmai BackgroundTasks table through the generic base
 * migration; it is the last of this table's migrations by version, with matching table, schema and
 * type arguments.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.AISolutions.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202306021620)]
[ExcludeFromCodeCoverage]
public class Migration_202306021620_AddContextPropertiesColumnToBackgroundTasks :
    MigrationBackgroundTasksAddContextPropertiesColumn<AISolutionsBackgroundTask, Guid?, Guid?>
{
    public Migration_202306021620_AddContextPropertiesColumnToBackgroundTasks() : base("BackgroundTasks", "tmai") { }
}
