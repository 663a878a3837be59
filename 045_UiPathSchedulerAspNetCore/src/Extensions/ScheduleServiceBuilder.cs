/*
 * Registers the schedule store and schedule service for one task and schedule type pair, writing
 * into the service collection of the task service builder it wraps. Each UseSqlServerStore
 * overload registers a singleton factory that builds a SqlBackgroundTaskScheduleStore on first
 * resolution, reading IBackgroundTaskServices from the container. Complete adds the schedule
 * interceptor and the schedule service; resolving that service throws unless some store has been
 * registered.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.DataAccess;

namespace UiPath.Scheduler.AspNetCore.Extensions
{
    internal class ScheduleServiceBuilder<TTask, TSchedule> : IScheduleServiceBuilder<TTask, TSchedule>
        where TTask : class, IBackgroundTaskInfo, new()
        where TSchedule : class, IScheduleInfo, new()
    {
        public ScheduleServiceBuilder(IBackgroundTaskServiceBuilder<TTask> taskServiceBuilder)
        {
            TaskServiceBuilder = taskServiceBuilder;
        }
        public IBackgroundTaskServiceBuilder<TTask> TaskServiceBuilder { get; }
        /// <summary>
        /// Delegating to the task builder keeps schedule registrations in the same collection as
        /// the task service they depend on.
        /// </summary>
        public IServiceCollection Services => TaskServiceBuilder.Services;
        public IScheduleServiceBuilder<TTask, TSchedule> UseSqlServerStore<TSqlQueryExecutor>(ISqlObject sqlStoreObject, Func<IServiceProvider, TSqlQueryExecutor> dbQueryExecutorFactory)
            where TSqlQueryExecutor : class, ISqlQueryExecutor
        {
            // AddSingleton appends rather than replaces, so calling a UseSqlServerStore overload
            // twice leaves two registrations and the container resolves the last one.
            Services.AddSingleton(typeof(IBackgroundTaskScheduleStore<TSchedule>), (sp) =>
            {
                var backgroundTaskServices = sp.GetRequiredService<IBackgroundTaskServices>();

                // The executor factory runs once inside this singleton factory, so the store holds
                // a single executor for its lifetime.
                return new SqlBackgroundTaskScheduleStore<TSchedule>(sqlStoreObject, dbQueryExecutorFactory(sp), backgroundTaskServices);
            });

            return this;
        }
        /// <summary>
        /// The fixed connection string is wrapped in a static resolver and handed to the resolver
        /// overload.
        /// </summary>
        public IScheduleServiceBuilder<TTask, TSchedule> UseSqlServerStore(ISqlObject sqlStoreObject, string connectionString)
            => UseSqlServerStore(sqlStoreObject, new StaticSqlConnectionStringResolver(connectionString));

        public IScheduleServiceBuilder<TTask, TSchedule> UseSqlServerStore(ISqlObject sqlStoreObject, ISqlConnectionStringResolver connectionStringResolver)
        {
            Services.AddSingleton(typeof(IBackgroundTaskScheduleStore<TSchedule>), (sp) =>
            {
                var backgroundTaskServices = sp.GetRequiredService<IBackgroundTaskServices>();
                // This executor pairs the resolver with the unit-of-work provider exposed by
                // IBackgroundTaskServices.
                var dbQueryExecutor = new
                    SqlQueryExecutor(connectionStringResolver, backgroundTaskServices.UnitOfWorkProvider);

                return new SqlBackgroundTaskScheduleStore<TSchedule>(sqlStoreObject, dbQueryExecutor, backgroundTaskServices);
            });

            return this;
        }

        internal void Complete()
        {
            // The interceptor is appended beside any other TTask interceptors, while
            // TryAddSingleton below keeps an earlier schedule service registration if one exists.
            Services.AddSingleton<IBackgroundTaskInterceptor<TTask>, NonConcurrentScheduleTaskInterceptor<TTask, TSchedule>>();
            Services.TryAddSingleton<IBackgroundTaskScheduleService<TTask, TSchedule>>(serviceProvider =>
            {
                var backgroundTaskService = serviceProvider.GetRequiredService<IBackgroundTaskService<TTask>>();
                var backgroundTaskScheduleStore = serviceProvider.GetRequiredService<IBackgroundTaskScheduleStore<TSchedule>>();
                var backgroundTaskServices = serviceProvider.GetRequiredService<IBackgroundTaskServices>();

                return new BackgroundTaskScheduleService<TTask, TSchedule>(backgroundTaskService
                    , backgroundTaskScheduleStore, backgroundTaskServices);
            });
        }
    }
}
