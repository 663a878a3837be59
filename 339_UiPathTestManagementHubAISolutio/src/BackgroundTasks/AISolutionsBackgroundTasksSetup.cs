using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.AspNetCore.Extensions;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Persistence.Migrations;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.AISolutions.BackgroundTasks;

/// <summary>
/// Registers the AI solutions task queue (the "tmai" BackgroundTasks table), its two handlers, the
/// interceptor that keeps the purge recurring and the initializer that queues its first run.
/// </summary>
public static class AISolutionsBackgroundTasksSetup
{
    public static void AddAISolutionsScheduler(this IServiceCollection services, IConfiguration configuration)
    {
        string connectionString = configuration.GetConfig<DatabaseConfiguration>().ConnectionStrings.TestManagementHub;

        services.AddSingleton<IBackgroundTaskInitializer, AISolutionsTaskInitializer>();

        services.AddScheduler(scheduler =>
        {
            scheduler.AddTaskService<AISolutionsBackgroundTask>(connectionString, MigrationConfig.TableBackgroundTasks, MigrationConfig.Schema);

            scheduler.AddTaskHandler<GenerateTestCasesBackgroundTaskHandler>(ServiceLifetime.Scoped);
            scheduler.AddTaskHandler<PurgeExpiredActivitiesTaskHandler>(ServiceLifetime.Scoped);
        });

        services.AddSingleton<IBackgroundTaskInterceptor<AISolutionsBackgroundTask>, PurgeExpiredActivitiesTaskInterceptor>();
    }
}
