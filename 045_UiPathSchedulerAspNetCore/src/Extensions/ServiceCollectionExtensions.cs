using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using System;

namespace UiPath.Scheduler.AspNetCore.Extensions
{
	/// <summary>
	/// Each method adds a singleton, so one instance is shared by every scope and thread. Repeated
	/// calls append registrations, and resolving a single service returns the last one added.
	/// </summary>
	public static class ServiceCollectionExtensions
	{
        /// <summary>
        /// Adds a singleton IBackgroundTaskHandlerFactory implementation
        /// This is used by the background task service to instantiate task handlers for the queues
        /// </summary>
        public static IServiceCollection AddTaskHandlerFactory<THandlerFactory>(this IServiceCollection services)
            where THandlerFactory : class, IBackgroundTaskHandlerFactory
        {
            return services.AddSingleton<IBackgroundTaskHandlerFactory, THandlerFactory>();
        }

        /// <summary>
        /// Registers an implementation of IUnitOfWorkProvider
        /// </summary>
        public static IServiceCollection AddUnitOfWorkProvider<TUnitOfWorkProvider>(this IServiceCollection services, Func<IServiceProvider, TUnitOfWorkProvider> unitOfWorkProvider)
            where TUnitOfWorkProvider : class, IUnitOfWorkProvider
        {
            // The non-generic overload registers the factory's result as IUnitOfWorkProvider;
            // TUnitOfWorkProvider only types the factory. The factory is called once, on first
            // resolution, and can pull other services from the provider it receives.
            return services.AddSingleton(typeof(IUnitOfWorkProvider), unitOfWorkProvider);
        }

        /// <summary>
        /// Adds a singleton IBackgroundTaskExecutionContextFactory implementation
        /// This is used by the task runner to create an execution context with services before invoking task handler
        /// </summary>
        public static IServiceCollection AddExecutionContextFactory<TExecutionContextFactory>(this IServiceCollection services)
            where TExecutionContextFactory : class, IBackgroundTaskExecutionContextFactory
        {
            return services.AddSingleton<IBackgroundTaskExecutionContextFactory, TExecutionContextFactory>();
        }

        /// <summary>
        /// Registers a singleton TUnitOfWorkExecutionStrategy service of type IUnitOfWorkExecutionStrategy.
        /// </summary>
        public static IServiceCollection AddUnitOfWorkExecutionStrategy<TUnitOfWorkExecutionStrategy>(this IServiceCollection services)
            where TUnitOfWorkExecutionStrategy : class, IUnitOfWorkExecutionStrategy
        {
            return services.AddSingleton<IUnitOfWorkExecutionStrategy, TUnitOfWorkExecutionStrategy>();
        }
    }
}
