/*
 * Creates the BackgroundTasks table in the tmai schema through a generic base migration; the table
 * name, schema and Guid? type arguments match those of the later BackgroundTasks migrations.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.AISolutions.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202306021605)]
[ExcludeFromCodeCoverage]
public class Migration_202306021605_BackgroundTasks_Initial :
    MigrationBackgroundTaskCreateTable<AISolutionsBackgroundTask, Guid?, Guid?>
{
    public Migration_202306021605_BackgroundTasks_Initial() : base("BackgroundTasks", "tmai") { }
}
