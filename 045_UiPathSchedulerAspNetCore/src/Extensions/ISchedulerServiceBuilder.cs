using System;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.AspNetCore.Extensions
{
    /// <summary>
    /// Top-level builder; every method returns it so registrations can be chained. The two
    /// AddTaskHandler overloads default to different lifetimes: Scoped when a queue name is given,
    /// Singleton when the queue comes from the handler factory. The non-generic AddTaskService
    /// fixes the task type to BackgroundTaskInfo.
    /// </summary>
    public interface ISchedulerServiceBuilder
    {
        /// <summary>
        /// Returns the IServiceCollection where the background job client is being built 
        /// </summary>
        IServiceCollection Services { get; }

        /// <summary>
        /// Registers an implementation of IUnitOfWorkProvider that is required for sql databases
        /// </summary>
        ISchedulerServiceBuilder AddUnitOfWorkProvider<TUnitOfWorkProvider>(
            Func<IServiceProvider, TUnitOfWorkProvider> unitOfWorkProvider)
            where TUnitOfWorkProvider : class, IUnitOfWorkProvider;

        /// <summary>
        /// Builder-pattern style method to create a background task service for the scheduler client
        /// Use this when you want to build basic IBackgroundTaskService
        /// </summary>
        ISchedulerServiceBuilder AddTaskService(Action<IBackgroundTaskServiceBuilder<BackgroundTaskInfo>> configureTasksService);

        /// <summary>
        /// Builder-pattern style method to create background task service for the scheduler client
        /// 
        /// Use this when you want to build a specialized background task service by providing the IBackgroundTaskInfo 
        /// generic type argument
        /// 
        /// NOTE: you must use this instead of the method call without type parameter when AddSchedule method is used for 
        /// this particular task service
        /// </summary>
        ISchedulerServiceBuilder AddTaskService<T>(Action<IBackgroundTaskServiceBuilder<T>> configureTasksService)
            where T : class, IBackgroundTaskInfo, new();

        /// <summary>
        /// Adds a task-handler of type THandler to the task servicer for the given queue name
        /// </summary>
        ISchedulerServiceBuilder AddTaskHandler<THandler>(string queueName, ServiceLifetime lifetime = ServiceLifetime.Scoped)
            where THandler : class, IBackgroundTaskHandler;

        /// <summary>
        /// Adds a task-handler of type THandler to the task servicer for the queue as determined by IBackgroundTaskHandlerFactory
        /// </summary>
        ISchedulerServiceBuilder AddTaskHandler<THandler>(ServiceLifetime lifetime = ServiceLifetime.Singleton)
            where THandler : class, IBackgroundTaskHandler;

        /// <summary>
        /// Adds a task-handler factory which determines for a given task type the queue to route the task to together with corresponding task handler
        /// This is required by the task runner to instantiate and serve a task being delegates for execution
        /// </summary>
        ISchedulerServiceBuilder AddTaskHandlerFactory<THandlerFactory>()
            where THandlerFactory : class, IBackgroundTaskHandlerFactory;

        /// <summary>
        /// Builder-pattern style method to add a schedule service to the client
        /// </summary>
        ISchedulerServiceBuilder AddScheduler<TScheduler>() where TScheduler : class, IScheduler;
    }
}
