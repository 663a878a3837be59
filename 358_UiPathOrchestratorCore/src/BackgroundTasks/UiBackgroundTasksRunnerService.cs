/*
 * Adapts the scheduler's task runner so each task runs in a UiBackgroundTaskExecutionContext. That
 * context carries the Abp session alongside the base class's queue store and unit-of-work factory.
 */
using System.Threading; 
using Abp.Runtime.Session; 
using UiPath.Scheduler.Core.BackgroundTasks; 
using UiPath.Scheduler.Core.Transactions; 

namespace UiPath.Orchestrator.Core.BackgroundTasks
{
    public class UiBackgroundTasksRunnerService : BackgroundTasksRunnerService
    {
        public UiBackgroundTasksRunnerService(
            IBackgroundTasksQueueStore queueStore,
            IUnitOfWorkFactory unitOfWorkFactory,
            IBackgroundTaskHandlerFactory handlerFactory)
            : base(queueStore, unitOfWorkFactory, handlerFactory)
        {
            // Starts as the null session, so a context gets a usable session even when none is
            // injected.
            AbpSession = NullAbpSession.Instance;
        }
        
        public IAbpSession AbpSession { get; set; }

        /// <summary>
        /// Called for each task; the cancellation token is passed to the context unchanged.
        /// </summary>
        public override BackgroundTaskExecutionContext InitializeExecutionContext(
            IBackgroundTaskInfo backgroundTask,
            CancellationToken ct = default)
        {
            var context = new UiBackgroundTaskExecutionContext(
                backgroundTask,
                _queueStore,
                _unitOfWorkFactory,
                AbpSession,
                ct);

            return context;
        }
    }
}
