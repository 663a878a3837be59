/*
 * Bundles the components a background task coordinator depends on into one object. The constructor
 * stores each argument unchanged in its matching property, and consumers read the components back
 * through those properties. Nothing is created, validated or defaulted here.
 */
using UiPath.Scheduler.Core.RetryPolicies;
using UiPath.Scheduler.Core.Schedules;
using UiPath.Scheduler.Core.TaskFlows;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.Core.BackgroundTasks;

/// <summary>
/// Services encapsulation containing required components for the background task coordinator
/// </summary>
public class BackgroundTaskServices : IBackgroundTaskServices
{
    /// <summary>
    /// Only the handler factory and the unit-of-work provider have to be passed. Every other
    /// parameter defaults to null and is stored as null, with no fallback component substituted, so
    /// readers of those properties can get null.
    /// </summary>
    public BackgroundTaskServices(
        IBackgroundTaskHandlerFactory handlerFactory,
        IUnitOfWorkProvider unitOfWorkProvider,
        IBackgroundTaskExecutionContextFactory executionContextFactory = null,
        IBackgroundTaskServiceStateFactory serviceStateFactory = null,
        IBackgroundTaskExecutionFilter executionFilter = null,
        ISchedulerFactory schedulerFactory = null,
        IBackgroundTaskRetryPolicyProvider retryPolicyProvider = null,
        IUnitOfWorkExecutionStrategy unitOfWorkExecutionStrategy = null,
        ITaskArgumentDelegateFactory taskArgumentDelegateFactory = null)
    {
        HandlerFactory               = handlerFactory;
        UnitOfWorkProvider           = unitOfWorkProvider;
        ExecutionContextFactory      = executionContextFactory;
        ServiceStateFactory          = serviceStateFactory;
        ExecutionFilter              = executionFilter;
        SchedulerFactory             = schedulerFactory;
        RetryPolicyProvider          = retryPolicyProvider;
        UnitOfWorkExecutionStrategy  = unitOfWorkExecutionStrategy;
        TaskArgumentDelegateFactory  = taskArgumentDelegateFactory;
    }

    /// <summary>
    /// Setters are protected, so a derived class can replace a component after this constructor has
    /// run, while outside code can only read it.
    /// </summary>
    public IBackgroundTaskHandlerFactory HandlerFactory { get; protected set; }

    public IUnitOfWorkProvider UnitOfWorkProvider { get; protected set; }

    public IBackgroundTaskExecutionContextFactory ExecutionContextFactory { get; protected set; }

    public IBackgroundTaskServiceStateFactory ServiceStateFactory { get; protected set; }

    public IBackgroundTaskExecutionFilter ExecutionFilter { get; protected set; }

    public ISchedulerFactory SchedulerFactory { get; protected set; }

    public IBackgroundTaskRetryPolicyProvider RetryPolicyProvider { get; protected set; }

    public IUnitOfWorkExecutionStrategy UnitOfWorkExecutionStrategy { get; protected set; }

    public ITaskArgumentDelegateFactory TaskArgumentDelegateFactory { get; protected set; }
}
