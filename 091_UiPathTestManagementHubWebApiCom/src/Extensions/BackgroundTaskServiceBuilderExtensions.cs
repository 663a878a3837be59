/*
 * Registration helpers for scheduler background task queues. AddTaskService registers the TM
 * runner and task service for task type T, then configures a queue named after T and backed by the
 * given SQL Server table. Caller hooks run after that. AddBackgroundTaskScheduleInitializer
 * registers a singleton initializer built from the schedule service, synchronizer factory, service
 * utilities and the supplied properties.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System;
using UiPath.Scheduler.AspNetCore.Extensions;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.DataAccess;
using UiPath.Scheduler.Core.Schedules;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.WebApiCommon.BackgroundServices;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.WebApiCommon.Extensions;

public static class BackgroundTaskServiceBuilderExtensions
{
    public static void AddTaskService<T>(this ISchedulerServiceBuilder builder,
        string connectionString,
        string dbTable,
        string dbSchema,
        Action<IBackgroundTaskServiceBuilder<T>> configureService = null,
        Action<BackgroundTaskQueueConfig> queueConfigAction = null)
        where T : class, IBackgroundTaskInfo, new()
    {
        builder.Services.AddSingleton<IBackgroundTaskRunnerService<T>, TmBackgroundTaskRunnerService<T>>();
        builder.Services.AddSingleton<IBackgroundTaskService<T>, TmBackgroundTaskService<T>>();

        builder.AddTaskService<T>(serviceBuilder =>
        {
            serviceBuilder.Configure(options =>
                {
                    // The queue is named after the short type name, so a task type called
                    // ReportTask gets the queue "ReportTask". queueConfigAction runs afterwards
                    // and can override the name or any other option.
                    options.QueueName = typeof(T).Name;
                    queueConfigAction?.Invoke(options);
                })
                .UseSqlServerStore(new SqlObject(dbTable, dbSchema), connectionString);

            // Runs after the store has been set, so the caller's configuration is applied last.
            configureService?.Invoke(serviceBuilder);
        });
    }

    public static void AddBackgroundTaskScheduleInitializer<THandler, TArgs, TTask, TSchedule>(this IServiceCollection services, BackgroundTaskScheduleInitializerProperties<TArgs> properties) 
        where THandler : class, IBackgroundTaskHandler
        where TArgs : class, new()
        where TTask : class, IBackgroundTaskInfo, new()
        where TSchedule : class, IScheduleInfo, new()
    {
        // GetService returns null instead of throwing when a dependency is not registered. The
        // initializer is constructed once, on first resolution.
        services.AddSingleton<IBackgroundTaskInitializer>(sp =>
            new BackgroundTaskScheduleInitializer<THandler, TArgs, TTask, TSchedule>(sp.GetService<IBackgroundTaskScheduleService<TTask, TSchedule>>(), 
                sp.GetService<ISynchronizerFactory>(), 
                sp.GetService<IServiceUtilities<BackgroundTaskScheduleInitializer<THandler, TArgs, TTask, TSchedule>>>(), properties));
    }
}
