using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.DataAccess;
using System;

namespace UiPath.Scheduler.AspNetCore.Extensions
{
    /// <summary>
    /// Configures the schedule store for task type TTask. Both overloads register the store as a
    /// singleton. In ScheduleServiceBuilder each call adds another registration, and the last one
    /// is resolved.
    /// </summary>
    public interface IScheduleServiceBuilder<TTask, TSchedule>
        where TTask : class, IBackgroundTaskInfo, new()
        where TSchedule : class, IScheduleInfo, new()
    {
        /// <summary>
        /// Returns the IServiceCollection where the schedule service is being built on
        /// </summary>
        IServiceCollection Services { get; }

        /// <summary>
        /// Registers a singleton object for the Schedule Store which can be used to interact with the database
        /// </summary>
        IScheduleServiceBuilder<TTask, TSchedule> UseSqlServerStore<TSqlQueryExecutor>(ISqlObject sqlStoreObject, Func<IServiceProvider, TSqlQueryExecutor> dbQueryExecutorFactory) where TSqlQueryExecutor : class, ISqlQueryExecutor;

        /// <summary>
        /// Registers a singleton object for the Schedule Store which can be used to interact with the database
        /// </summary>
        IScheduleServiceBuilder<TTask, TSchedule> UseSqlServerStore(ISqlObject sqlStoreObject, string connectionString);
    }
}
