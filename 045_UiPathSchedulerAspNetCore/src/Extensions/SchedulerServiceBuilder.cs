/*
 * Builder handed to the AddScheduler configure action. It registers the unit of work provider,
 * task queues, handlers, schedulers and custom factories. After the action returns, Complete adds
 * default factories and the IBackgroundTaskServices bundle. Handler and scheduler types are
 * recorded in named factory options so the default factories can map a name back to a type, while
 * the types themselves are registered as services.
 */
using System;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

using UiPath.Scheduler.AspNetCore.Extensions;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.ComponentResolution;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.AspNetCore.Extensions
{
    internal class SchedulerServiceBuilder : ISchedulerServiceBuilder
    {
        public SchedulerServiceBuilder(IServiceCollection services)
        {
            Services = services;
        }
        public IServiceCollection Services { get; }

        public ISchedulerServiceBuilder AddUnitOfWorkProvider<TUnitOfWorkProvider>(Func<IServiceProvider, TUnitOfWorkProvider> unitOfWorkProvider)
            where TUnitOfWorkProvider : class, IUnitOfWorkProvider
        {
            Services.AddUnitOfWorkProvider(unitOfWorkProvider);
            return this;
        }

        public ISchedulerServiceBuilder AddTaskService<T>(Action<IBackgroundTaskServiceBuilder<T>> configureTasksService)
            where T : class, IBackgroundTaskInfo, new()
        {
            var objBuilder = new BackgroundTaskServiceBuilder<T>(this);
            configureTasksService.Invoke(objBuilder);
            objBuilder.Complete();
            // Forwards the non-generic IBackgroundTaskService to the same singleton, so all task
            // services can be resolved together as IEnumerable<IBackgroundTaskService>.
            Services.AddSingleton(sp => sp.GetRequiredService<IBackgroundTaskService<T>>() as IBackgroundTaskService);
            return this;
        }

        /// <summary>
        /// Uses the stock BackgroundTaskInfo as the task type.
        /// </summary>
        public ISchedulerServiceBuilder AddTaskService(Action<IBackgroundTaskServiceBuilder<BackgroundTaskInfo>> configureTasksService)
        {
            return AddTaskService<BackgroundTaskInfo>(configureTasksService);
        }

        public ISchedulerServiceBuilder AddTaskHandler<THandler>(string queueName, ServiceLifetime lifetime = ServiceLifetime.Scoped)
            where THandler : class, IBackgroundTaskHandler
        {
            BackgroundTaskHandlerTypeInfo.ValidateHandlerType(typeof(THandler));
            // Each Configure call adds one more action to the named options, so every registered
            // handler ends up in the same map. The name must match the one
            // DefaultBackgroundTaskHandlerFactory reads.
            Services.Configure<BackgroundTaskHandlerFactoryOptions>(
                "BackgroundTaskHandlerFactoryOptions",
                options => options.RegisterType<THandler>(queueName));
            // A lifetime outside these three cases still records the name but leaves the handler
            // type unregistered as a service, so it cannot be resolved.
            switch (lifetime)
            {
                case ServiceLifetime.Singleton:
                    Services.AddSingleton<THandler>();
                    break;
                case ServiceLifetime.Scoped:
                    Services.AddScoped<THandler>();
                    break;
                case ServiceLifetime.Transient:
                    Services.AddTransient<THandler>();
                    break;
            }

            return this;
        }

        /// <summary>
        /// Unlike the queue-named overload, whose default lifetime is Scoped, this one defaults to
        /// Singleton and registers with a null queue name.
        /// </summary>
        public ISchedulerServiceBuilder AddTaskHandler<THandler>(ServiceLifetime lifetime = ServiceLifetime.Singleton)
            where THandler : class, IBackgroundTaskHandler
        {
            return AddTaskHandler<THandler>(null, lifetime);
        }

        public ISchedulerServiceBuilder AddTaskHandlerFactory<THandlerFactory>()
            where THandlerFactory : class, IBackgroundTaskHandlerFactory
        {
            Services.AddTaskHandlerFactory<THandlerFactory>();
            return this;
        }
        public ISchedulerServiceBuilder AddExecutionContextFactory<TExecutionContextFactory>()
            where TExecutionContextFactory : class, IBackgroundTaskExecutionContextFactory
        {
            Services.AddExecutionContextFactory<TExecutionContextFactory>();
            return this;
        }

        public ISchedulerServiceBuilder AddScheduler<TScheduler>()
            where TScheduler : class, IScheduler
        {
            SchedulerTypeInfo.ValidateSchedulerType(typeof(TScheduler));
            ComponentNameManager.GetScheduleType<TScheduler>();
            // Schedulers are singletons, resolved from the root provider by
            // DefaultSchedulerFactory.
            Services.AddSingleton<TScheduler>();
            Services.Configure<SchedulerFactoryOptions>(
                "SchedulerFactoryOptions",
                options => options.RegisterType<TScheduler>());
            return this;
        }

        internal void Complete()
        {
            // Complete runs after the user's action, and TryAdd keeps any implementation of these
            // interfaces already in the collection, so custom factories added earlier take
            // precedence over these defaults.
            Services.TryAddSingleton<
                IBackgroundTaskHandlerFactory,
                DefaultBackgroundTaskHandlerFactory>();
            Services.TryAddSingleton<
                IBackgroundTaskExecutionContextFactory,
                DefaultBackgroundTaskExecutionContextFactory>();
            Services.TryAddSingleton<
                ISchedulerFactory,
                DefaultSchedulerFactory>();
            Services.TryAddSingleton<
                IBackgroundTaskRetryPolicyProvider,
                DefaultBackgroundTaskRetryPolicyProvider>();
            Services.TryAddSingleton<
                IUnitOfWorkExecutionStrategy,
                DefaultUnitOfWorkExecutionStrategy>();
            // Only the handler factory and the unit of work provider are required. The others come
            // from GetService and are passed as null when nothing is registered. The state factory
            // and execution filter get no default here.
            Services.TryAddSingleton<IBackgroundTaskServices>(sp =>
            {
                var controllerFactory = sp.GetRequiredService<IBackgroundTaskHandlerFactory>();
                var unitOfWorkProvider = sp.GetRequiredService<IUnitOfWorkProvider>();
                var execContextFactory = sp.GetService<IBackgroundTaskExecutionContextFactory>();
                var serviceStateFactory = sp.GetService<IBackgroundTaskServiceStateFactory>();
                var execFilter = sp.GetService<IBackgroundTaskExecutionFilter>();
                var schedulerFactory = sp.GetService<ISchedulerFactory>();
                var retryPolicyProvider = sp.GetService<IBackgroundTaskRetryPolicyProvider>();
                var executionStrategy = sp.GetService<IUnitOfWorkExecutionStrategy>();
                return new BackgroundTaskServices(
                    controllerFactory,
                    unitOfWorkProvider,
                    execContextFactory,
                    serviceStateFactory,
                    execFilter,
                    schedulerFactory,
                    retryPolicyProvider,
                    executionStrategy);
            });

        }
    }
}
