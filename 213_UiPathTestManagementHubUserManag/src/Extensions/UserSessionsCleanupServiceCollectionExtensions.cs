using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.AspNetCore.Extensions;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.UserManagement.Services.Schedulers;

namespace UiPath.TestManagementHub.UserManagement.Extensions;

public static class UserSessionsCleanupServiceCollectionExtensions
{
    /// <summary>
    /// The sessions cleanup on the core task queue: its settings, its handler, the initializer that
    /// queues the first run and the interceptor that queues each next one.
    /// </summary>
    public static IServiceCollection AddUserSessionsCleanup(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddConfig<UserSessionsCleanupConfigs>(configuration);
        services.AddScheduler(scheduler => scheduler.AddTaskHandler<UserSessionsCleanupBackgroundTaskHandler>(ServiceLifetime.Scoped));
        services.AddSingleton<IBackgroundTaskInitializer, UserSessionsCleanupTasksInitializer>();
        services.AddSingleton<IBackgroundTaskInterceptor<CoreBackgroundTask>, UserSessionsCleanupTasksInterceptor>();
        return services;
    }
}
