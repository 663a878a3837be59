/*
 * Bundles the collaborators a background task service uses into one object: handler creation,
 * units of work and their execution strategy, execution contexts, service state, execution
 * filtering, schedulers, retry policies and task argument delegates.
 */
using UiPath.Scheduler.Core.RetryPolicies;
using UiPath.Scheduler.Core.Schedules;
using UiPath.Scheduler.Core.TaskFlows;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public interface IBackgroundTaskServices
    {
        IBackgroundTaskHandlerFactory HandlerFactory { get; }
        IUnitOfWorkProvider UnitOfWorkProvider { get; }
        IBackgroundTaskExecutionContextFactory ExecutionContextFactory { get; }
        IBackgroundTaskServiceStateFactory ServiceStateFactory { get; }
        IBackgroundTaskExecutionFilter ExecutionFilter { get; }
        ISchedulerFactory SchedulerFactory { get; }
        IBackgroundTaskRetryPolicyProvider RetryPolicyProvider { get; }
        IUnitOfWorkExecutionStrategy UnitOfWorkExecutionStrategy { get; }
        ITaskArgumentDelegateFactory TaskArgumentDelegateFactory { get; }
    }
}
