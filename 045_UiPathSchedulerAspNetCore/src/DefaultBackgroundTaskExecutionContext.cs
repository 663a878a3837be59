/*
 * Gives a running task its own dependency injection scope. The scope is created lazily from the
 * scope factory on the first read of TaskServices and reused on later reads. Disposing the context
 * disposes the scope.
 */
using System;
using System.Threading;

using Microsoft.Extensions.DependencyInjection;

using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.AspNetCore
{

    public class DefaultBackgroundTaskExecutionContext : BackgroundTaskExecutionContext
    {
        private IServiceScopeFactory _serviceScopeFactory;
        private IServiceScope _serviceScope;

        public DefaultBackgroundTaskExecutionContext(
            IBackgroundTaskInfo taskInfo,
            IBackgroundTaskQueueStore queueStore,
            IServiceScopeFactory serviceScopeFactory,
            CancellationToken hostingServiceCancellationToken = default)
            : base(taskInfo, queueStore, hostingServiceCancellationToken)
        {
            _serviceScopeFactory = serviceScopeFactory;
        }

        public override IServiceProvider TaskServices
        {
            get
            {
                // With no scope factory, or after Dispose has cleared it, no scope is created and
                // TaskServices returns null.
                if (_serviceScope == null)
                {
                    _serviceScope = _serviceScopeFactory?.CreateScope();
                }
                return _serviceScope?.ServiceProvider;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing the factory means a read of TaskServices after disposal returns null
                // rather than opening a new scope.
                _serviceScopeFactory = null;
                _serviceScope?.Dispose();
                _serviceScope = null;
            }
            base.Dispose(disposing);
        }
    }
}
