/*
 * Runs one stored background task. The handler factory creates a handler from the task's stored
 * handler name, and a process-wide cache maps that name to the resolution built for the first
 * concrete handler type seen. The serialized arguments are then deserialized into that handler's
 * argument type and checked before the cached invoker is called. Any failure during this setup is
 * returned as a failed result rather than thrown.
 */
using UiPath.Scheduler.Core.Serialization;
using UiPath.Scheduler.Core.Transactions;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public class BackgroundTasksRunnerService : IBackgroundTasksRunnerService
    {
        /// <summary>
        /// Static, so it is shared by all instances: the first handler type resolved for a name is
        /// kept for the life of the process.
        /// </summary>
        protected static readonly ConcurrentDictionary<string, BackgroundTaskHandlerResolution> _handlerResolutionCache =
          new ConcurrentDictionary<string, BackgroundTaskHandlerResolution>();

        protected readonly IBackgroundTasksQueueStore _queueStore;
        protected readonly Transactions.IUnitOfWorkFactory _unitOfWorkFactory;
        protected readonly IBackgroundTaskHandlerFactory _handlerFactory;

        public BackgroundTasksRunnerService(
            IBackgroundTasksQueueStore queueStore,
            Transactions.IUnitOfWorkFactory unitOfWorkFactory,
            IBackgroundTaskHandlerFactory handlerFactory)
        {
            // The config is read from the store, so the store must be non-null here.
            QueueConfig = queueStore.QueueConfig;
            _queueStore = queueStore;
            _unitOfWorkFactory = unitOfWorkFactory;
            _handlerFactory = handlerFactory;
        }

        public IBackgroundTasksQueueConfig QueueConfig { get; }

        public virtual BackgroundTaskExecutionContext InitializeExecutionContext(IBackgroundTaskInfo backgroundTask, CancellationToken ct = default)
        {
            // Bundles the task, store, unit-of-work factory and token into a new context on every
            // call.
            return new BackgroundTaskExecutionContext(backgroundTask, _queueStore, _unitOfWorkFactory, ct);
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(IBackgroundTaskInfo backgroundTask, CancellationToken ct = default)
        {
            BackgroundTaskHandlerResolution resolution = null;
            IBackgroundTaskHandler handler = null;
            object arguments = null;

            try
            {
                handler = _handlerFactory.Create(backgroundTask.HandlerType);
                if (handler == null)
                {
                    throw new InvalidOperationException($"BackgroundTasksHandlerFactory returned a null handler for {backgroundTask.HandlerType}");
                }

                var handlerType = handler.GetType();

                // The value factory captures the concrete handler type; under concurrent calls it
                // may run more than once, but only one resolution is kept per name.
                resolution = _handlerResolutionCache.GetOrAdd(
                    backgroundTask.HandlerType,
                    (_ht) => new BackgroundTaskHandlerResolution(_ht, handlerType));

                // Example: name X first resolved with handler A, and later the factory returns B
                // for X; this throws, and the error becomes a failed result.
                if (handlerType != resolution.HandlerTypeInfo.HandlerType)
                {
                    throw new InvalidOperationException($"BackgroundTasksHandler for {backgroundTask.HandlerType} is registered with multiple handlers");
                }

                arguments = SerializationHelper.Deserialize(backgroundTask.Arguments, resolution.HandlerTypeInfo.ArgumentType);
                // Checks the deserialized arguments against the concrete task info type, matching
                // the check made at enqueue time.
                resolution.HandlerTypeInfo.CheckArguments(arguments, backgroundTask.GetType());
            }
            catch (Exception ex)
            {
                // Setup errors, including a null handler, a handler type mismatch and bad
                // arguments, are all returned as a failed result.
                return BackgroundTaskResult.Failed(ex, false, false);
            }

            // Outside the try block, so any exception thrown by the invoker propagates to the
            // caller.
            return await resolution.Invoker.Invoke(handler, arguments, backgroundTask, ct);
        }
    }
}
