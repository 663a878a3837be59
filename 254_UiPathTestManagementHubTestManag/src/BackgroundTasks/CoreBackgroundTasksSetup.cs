/*
 * Wires the core background-task machinery into dependency injection: a task service, a schedule
 * kept in a SQL Server store, the handlers the scheduler may run, and a cron scheduler.
 * AddCoreScheduler is the entry point. It reads the connection string from configuration,
 * configures everything on the scheduler builder, then calls
 * AddBackgroundTaskScheduleInitializers. That second step adds a recurring schedule for
 * EntityCleanUpTaskHandler, with its cron expression and timeout taken from ScheduleConfiguration.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.AspNetCore.Extensions;
using UiPath.Scheduler.Core;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.DataAccess;
using UiPath.Scheduler.Core.Schedules.Cron;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon.BackgroundServices;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.TestManagement.BackgroundTasks;

public static class CoreBackgroundTasksSetup
{
    public static void AddCoreScheduler(this IServiceCollection services, IConfiguration configuration)
    {
        // The type is string?, so this may be null. The same value goes to both the task service
        // and the schedule store, so tasks and schedules share one database.
        string? connectionString = configuration.GetConfig<DatabaseConfiguration>().ConnectionStrings.TestManagementHub;

        services.AddScheduler(scheduler =>
        {
            // The literals BackgroundTasks, BackgroundTaskSchedules and tmcore equal
            // MigrationConfig's TABLE_BACKGROUNDTASKS, TableBackgroundTaskSchedules and SCHEMA,
            // but this code repeats the strings instead of using those constants.
            scheduler.AddTaskService<CoreBackgroundTask>(
                connectionString,
                "BackgroundTasks",
                "tmcore",
                configureService => configureService.AddSchedule<CoreBackgroundSchedule>(scheduleService =>
                    scheduleService.UseSqlServerStore(
                        new SqlObject(
                            "BackgroundTaskSchedules",
                            "tmcore"
                        ),
                        connectionString
                    )
                )
            );

            // All six handlers are registered transient, so the container builds a new instance
            // each time one is resolved.
            scheduler.AddTaskHandler<CloneRequirementBackgroundTaskHandler>(ServiceLifetime.Transient);
            scheduler.AddTaskHandler<CloneTestCaseBackgroundTaskHandler>(ServiceLifetime.Transient);
            scheduler.AddTaskHandler<CloneTestSetBackgroundTaskHandler>(ServiceLifetime.Transient);
            scheduler.AddTaskHandler<TestCaseLogDeleteBackgroundTaskHandler>(ServiceLifetime.Transient);
            scheduler.AddTaskHandler<CleanUpBackgroundTaskHandler>(ServiceLifetime.Transient);
            scheduler.AddTaskHandler<EntityCleanUpTaskHandler>(ServiceLifetime.Transient);

            scheduler.AddScheduler<CronScheduler>();
        });

        AddBackgroundTaskScheduleInitializers(services, configuration);
    }

    private static void AddBackgroundTaskScheduleInitializers(this IServiceCollection services, IConfiguration configuration)
    {
        var scheduleConfiguration = configuration.GetConfig<ScheduleConfiguration>();

        // EntityCleanUpTaskHandler is the only handler given a schedule here. The name literal
        // equals WellKnownBackgroundTaskSchedules.EntityCleanUpTaskScheduleName, and the id is the
        // fixed Guid from that class. EmptyArgs.Value is passed because the handler takes no
        // input.
        services.AddBackgroundTaskScheduleInitializer<EntityCleanUpTaskHandler, EmptyArgs, CoreBackgroundTask, CoreBackgroundSchedule>(
            new BackgroundTaskScheduleInitializerProperties<EmptyArgs>
            {
                ScheduleWellKnownName = "EntityCleanUpTaskSchedule",
                ScheduleWellKnownId = WellKnownBackgroundTaskSchedules.EntityCleanUpTaskScheduleId,
                ScheduleCronExpression = scheduleConfiguration.EntityCleanUpTaskCronExpression,
                ScheduleArgs = EmptyArgs.Value,
                TaskExecutionTimeoutInMinutes = scheduleConfiguration.TaskExecutionTimeoutInMinutes
            });
    }
}
