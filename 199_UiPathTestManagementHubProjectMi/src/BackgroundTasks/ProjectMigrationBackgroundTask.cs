/*
 * Closes the scheduler's BackgroundTaskInfo over two nullable Guids, adding no members.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
public class ProjectMigrationBackgroundTask : BackgroundTaskInfo<Guid?, Guid?>
{
}
