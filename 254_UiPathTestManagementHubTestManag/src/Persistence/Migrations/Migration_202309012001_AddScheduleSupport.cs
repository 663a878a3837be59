/*
 * Applies the library's schedule-support migration to the tmcore.BackgroundTasks table, typed for
 * CoreBackgroundTask with nullable Guid parameters. This class only supplies the table name and
 * schema; the base class defines the changes.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(nameof(MigrationTags.V1))]
[Tags(nameof(MigrationTags.Development), nameof(MigrationTags.Staging), nameof(MigrationTags.Production))]
[Migration(202309012001)]
[ExcludeFromCodeCoverage]
public class Migration_202309012001_AddScheduleSupport : MigrationBackgroundTaskAddScheduleSupport<CoreBackgroundTask, Guid?, Guid?>
{
    public Migration_202309012001_AddScheduleSupport()
        : base("BackgroundTasks", "tmcore")
    {
    }
}
