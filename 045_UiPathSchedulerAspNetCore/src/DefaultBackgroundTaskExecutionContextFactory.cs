/*
 * Creates one DefaultBackgroundTaskExecutionContext per task, passing on the task info, queue
 * store and cancellation token. Every context shares the single scope factory injected here, so
 * each one can open its own service scope.
 */
using System.Threading;

using Microsoft.Extensions.DependencyInjection;

using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.AspNetCore
{
    public class DefaultBackgroundTaskExecutionContextFactory : IBackgroundTaskExecutionContextFactory
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        public DefaultBackgroundTaskExecutionContextFactory(IServiceScopeFactory serviceScopeFactory)
        {
            _serviceScopeFactory = serviceScopeFactory;
        }
        public BackgroundTaskExecutionContext Create(IBackgroundTaskInfo taskInfo, IBackgroundTaskQueueStore queueStore, CancellationToken ct)
        {
            return new DefaultBackgroundTaskExecutionContext(taskInfo, queueStore, _serviceScopeFactory, ct);
        }
    }
}
