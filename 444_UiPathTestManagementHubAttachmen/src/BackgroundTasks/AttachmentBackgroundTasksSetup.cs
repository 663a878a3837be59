/*
 * Registers the attachment background scheduler: tasks of type AttachmentBackgroundTask are stored
 * in the BackgroundTasks table of the attachment schema in the TestManagementHub database, and
 * StorageLocationDeleteBackgroundTaskHandler is registered to execute them.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.AspNetCore.Extensions;
using UiPath.TestManagementHub.Attachment.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Attachment.Persistence.Migrations;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.Attachment.BackgroundTasks;

public static class AttachmentBackgroundTasksSetup
{
    public static void AddAttachmentScheduler(this IServiceCollection services, IConfiguration configuration)
    {
        // The connection string is read once, at registration time, and captured by the scheduler
        // lambda below.
        string connectionString = configuration.GetConfig<DatabaseConfiguration>().ConnectionStrings.TestManagementHub;

        services.AddScheduler(scheduler =>
        {
            scheduler.AddTaskService<AttachmentBackgroundTask>(connectionString, MigrationConfig.TableBackgroundTasks, MigrationConfig.Schema);

            scheduler.AddTaskHandler<StorageLocationDeleteBackgroundTaskHandler>(ServiceLifetime.Transient);
        });
    }
}
