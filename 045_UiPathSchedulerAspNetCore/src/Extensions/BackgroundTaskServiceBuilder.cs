/*
 * Collects the dependency injection registrations for one queue of tasks of type T: its queue
 * configuration, its store, an optional custom runner, interceptors and schedules. Each method
 * adds registrations and returns the builder for chaining. After the user's configure action,
 * SchedulerServiceBuilder calls Complete, which supplies a default configuration and registers the
 * runner, the queue service and the hosted service that starts and stops it.
 */
using System;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

using UiPath.Scheduler.AspNetCore.Hosting;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.DataAccess;

namespace UiPath.Scheduler.AspNetCore.Extensions
{
    internal class BackgroundTaskServiceBuilder<T> : IBackgroundTaskServiceBuilder<T>
        where T : class, IBackgroundTaskInfo, new()
    {
        public BackgroundTaskServiceBuilder(ISchedulerServiceBuilder serviceBuilder)
        {
            SchedulerServiceBuilder = serviceBuilder;
        }

        public ISchedulerServiceBuilder SchedulerServiceBuilder { get; }

        public IBackgroundTaskQueueConfig QueueConfig { get; private set; }
        public IServiceCollection Services => SchedulerServiceBuilder.Services;

        /// <summary>
        /// Each call replaces QueueConfig with a fresh config shaped by the action; a null action
        /// leaves the defaults.
        /// </summary>
        public IBackgroundTaskServiceBuilder<T> Configure(Action<BackgroundTaskQueueConfig> configureAction)
        {
            var queueConfig = new BackgroundTaskQueueConfig();
            configureAction?.Invoke(queueConfig);
            QueueConfig = queueConfig;
            return this;
        }
        public IBackgroundTaskServiceBuilder<T> UseSqlServerStore<TSqlQueryExecutor>(
            ISqlObject sqlStoreObject,
            Func<IServiceProvider, TSqlQueryExecutor> dbQueryExecutorFactory,
            params ITvpSqlObject[] tvpDefinitions)
            where TSqlQueryExecutor : class, ISqlQueryExecutor
        {
            // The factory reads QueueConfig when the store is first resolved, not now. So a later
            // Configure call, or the default set in Complete, is the config the store receives.
            // Registering a store again adds another singleton, and single-service resolution
            // returns the last one added.
            Services.AddSingleton(
                typeof(IBackgroundTaskQueueStore<T>),
                sp =>
                {
                    var services = sp.GetRequiredService<IBackgroundTaskServices>();
                    var dbQueryExecutor = dbQueryExecutorFactory(sp);
                    return new SqlBackgroundTaskQueueStore<T>(
                        QueueConfig,
                        sqlStoreObject,
                        dbQueryExecutor,
                        services,
                        tvpDefinitions);
                });
            return this;
        }

        /// <summary>
        /// Wraps the fixed connection string in a StaticSqlConnectionStringResolver and defers to
        /// the resolver overload.
        /// </summary>
        public IBackgroundTaskServiceBuilder<T> UseSqlServerStore(ISqlObject sqlStoreObject, string connectionString, params ITvpSqlObject[] tvpDefinitions)
        {
            return UseSqlServerStore(
                        sqlStoreObject,
                        new StaticSqlConnectionStringResolver(connectionString),
                        tvpDefinitions);
        }

        public IBackgroundTaskServiceBuilder<T> UseSqlServerStore(ISqlObject sqlStoreObject, ISqlConnectionStringResolver connectionStringResolver, params ITvpSqlObject[] tvpDefinitions)
        {
            Services.AddSingleton(
                typeof(IBackgroundTaskQueueStore<T>),
                sp =>
                {
                    var services = sp.GetRequiredService<IBackgroundTaskServices>();
                    // The query executor takes its unit of work provider from
                    // IBackgroundTaskServices, so store queries share it with the rest of the task
                    // services.
                    var dbQueryExecutor = new SqlQueryExecutor(connectionStringResolver, services.UnitOfWorkProvider);
                    return new SqlBackgroundTaskQueueStore<T>(
                        QueueConfig,
                        sqlStoreObject,
                        dbQueryExecutor,
                        services,
                        tvpDefinitions);
                });
            return this;
        }

        public IBackgroundTaskServiceBuilder<T> UseTaskRunner<TTaskRunner>(Func<IServiceProvider, TTaskRunner> taskRunnerFactory)
            where TTaskRunner : class, IBackgroundTaskRunnerService<T>
        {
            // This is added with AddSingleton before Complete runs, so Complete's TryAddSingleton
            // of the default runner leaves this one in place.
            Services.AddSingleton(typeof(IBackgroundTaskRunnerService<T>), taskRunnerFactory);
            return this;
        }
        public IBackgroundTaskServiceBuilder<T> AddTaskInterceptor<TTaskInterceptor>(
            ServiceLifetime lifetime = ServiceLifetime.Singleton)
            where TTaskInterceptor : class, IBackgroundTaskInterceptor<T>
        {
            // Interceptors are appended rather than replaced, so several can be registered for the
            // same T. A lifetime outside the three listed registers nothing.
            switch (lifetime)
            {
                case ServiceLifetime.Singleton:
                    Services.AddSingleton<IBackgroundTaskInterceptor<T>, TTaskInterceptor>();
                    break;
                case ServiceLifetime.Scoped:
                    Services.AddScoped<IBackgroundTaskInterceptor<T>, TTaskInterceptor>();
                    break;
                case ServiceLifetime.Transient:
                    Services.AddTransient<IBackgroundTaskInterceptor<T>, TTaskInterceptor>();
                    break;
                default:
                    break;
            }

            return this;
        }

        public IBackgroundTaskServiceBuilder<T> AddSchedule<TSchedule>(Action<IScheduleServiceBuilder<T, TSchedule>> configureScheduleService)
            where TSchedule : class, IScheduleInfo, new()
        {
            // The schedule builder is completed right after the action runs, so every schedule
            // setting must be made inside configureScheduleService, which must not be null.
            var scheduleBuilder = new ScheduleServiceBuilder<T, TSchedule>(this);
            configureScheduleService.Invoke(scheduleBuilder);
            scheduleBuilder.Complete();
            return this;
        }

        internal void Complete()
        {
            // Without a Configure call, the queue runs on a default BackgroundTaskQueueConfig.
            if (QueueConfig == null)
            {
                QueueConfig = new BackgroundTaskQueueConfig();
            }
            // Only a processor queue needs a runner. TryAdd keeps any runner already registered
            // through UseTaskRunner.
            if (QueueConfig.IsProcessor)
            {
                Services.TryAddSingleton<IBackgroundTaskRunnerService<T>>(
                    sp =>
                    {
                        var store = sp.GetRequiredService<IBackgroundTaskQueueStore<T>>();
                        var services = sp.GetRequiredService<IBackgroundTaskServices>();
                        return new BackgroundTaskRunnerService<T>(
                                store,
                                services);
                    }
                    );
            }

            Services.TryAddSingleton<IBackgroundTaskService<T>>(sp =>
            {
                // GetRequiredService throws at resolution if no UseSqlServerStore overload
                // registered a store for T.
                var store = sp.GetRequiredService<IBackgroundTaskQueueStore<T>>();
                var services = sp.GetRequiredService<IBackgroundTaskServices>();


                // A non-processor queue gets a service built without a runner, so none is
                // resolved. A processor queue takes the default runner registered above or the
                // custom one.
                if (!QueueConfig.IsProcessor)
                {
                    return new BackgroundTaskService<T>(
                                QueueConfig,
                                store,
                                services);
                }
                var runner = sp.GetRequiredService<IBackgroundTaskRunnerService<T>>();
                return new BackgroundTaskService<T>(
                            QueueConfig,
                            store,
                            runner,
                            services);


            });
            // The hosted service ties the queue service's StartAsync and StopAsync to host start
            // and stop.
            Services.AddHostedService<BackgroundTaskHostedService<IBackgroundTaskService<T>>>();
        }
    }
}
