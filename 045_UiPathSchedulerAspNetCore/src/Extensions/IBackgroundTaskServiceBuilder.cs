using UiPath.Scheduler.Core.BackgroundTasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.Core.DataAccess;
using System;

namespace UiPath.Scheduler.AspNetCore.Extensions
{
    /// <summary>
    /// Builds one task service whose task type T needs a parameterless constructor. Every method
    /// returns the builder so calls can be chained. Configure accepts a null action, tvpDefinitions
    /// may be left out and then arrives as an empty array, and interceptors default to singleton
    /// lifetime. The schedule type given to AddSchedule must also be a class with a parameterless
    /// constructor.
    /// </summary>
    public interface IBackgroundTaskServiceBuilder<T> where T : class, IBackgroundTaskInfo, new()
    {
        /// <summary>
        /// Returns the underlying ISchedulerServiceBuilder which was used to create this IBackgroundTaskServiceBuilder
        /// </summary>
        ISchedulerServiceBuilder SchedulerServiceBuilder { get; }

        /// <summary>
        /// Returns the configuration options for the background task queue
        /// </summary>
        IBackgroundTaskQueueConfig QueueConfig { get; }

        /// <summary>
        /// Returns the IServiceCollection where the background job service is being built on
        /// </summary>
        IServiceCollection Services { get; }

        /// <summary>
        /// Configures various options required by the underlying IBackgroundTaskService
        /// </summary>
        IBackgroundTaskServiceBuilder<T> Configure(Action<BackgroundTaskQueueConfig> configureAction = null);

        /// <summary>
        /// Registers a singleton object for the background task service which can be used to interact with the database
        /// </summary>
        IBackgroundTaskServiceBuilder<T> UseSqlServerStore<TSqlQueryExecutor>(ISqlObject sqlStoreObject, Func<IServiceProvider, TSqlQueryExecutor> dbQueryExecutorFactory, params ITvpSqlObject[] tvpDefinitions) where TSqlQueryExecutor : class, ISqlQueryExecutor;

        /// <summary>
        /// Registers a singleton object for the background task service which can be used to interact with the database
        /// </summary>
        IBackgroundTaskServiceBuilder<T> UseSqlServerStore(ISqlObject sqlStoreObject, string connectionString, params ITvpSqlObject[] tvpDefinitions);

        /// <summary>
        /// Registers a custom concurrency logic for the underlying task service being built. Usually you would call this method when you 
        /// want to override the default task service behavior, i.e. use a custom concurrency logic implementation.
        /// </summary>
        IBackgroundTaskServiceBuilder<T> UseTaskRunner<TTaskRunner>(Func<IServiceProvider, TTaskRunner> taskRunnerFactory) where TTaskRunner : class, IBackgroundTaskRunnerService<T>;

        /// <summary>
        /// Registers a custom task interceptor for the underlying task service being built.
        /// </summary>
        IBackgroundTaskServiceBuilder<T> AddTaskInterceptor<TTaskInterceptor>(ServiceLifetime lifetime = ServiceLifetime.Singleton) where TTaskInterceptor : class, IBackgroundTaskInterceptor<T>;

        /// <summary>
        /// Adds essential services required for the schedule service to operate (e.g. interceptor for schedule task).
        /// </summary>
        IBackgroundTaskServiceBuilder<T> AddSchedule<TSchedule>(Action<IScheduleServiceBuilder<T, TSchedule>> configureScheduleService)
            where TSchedule : class, IScheduleInfo, new();
    }
}
