using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Castle.Core.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.TestAutomation.DataAccess.Abstractions;

/// <summary>
/// A running test automation background task: tenant and user ids of the orchestrator's key types.
/// </summary>
public interface ITestAutomationBackgroundTaskRuntimeInfo : IBackgroundTaskRuntimeInfo<int?, long?>
{
}

/// <summary>
/// The base of the test automation background task handlers: their unit of work manager and
/// logger.
/// </summary>
public abstract class TestAutomationBaseHandler<TArgs> : IBackgroundTaskHandler<TArgs, ITestAutomationBackgroundTaskRuntimeInfo>
{
    protected TestAutomationBaseHandler(IUnitOfWorkManager unitOfWorkManager, ILogger logger)
    {
        UnitOfWorkManager = unitOfWorkManager;
        Logger = logger;
    }

    protected IUnitOfWorkManager UnitOfWorkManager { get; }

    protected ILogger Logger { get; }

    public abstract Task<BackgroundTaskResult> ExecuteAsync(TArgs args, ITestAutomationBackgroundTaskRuntimeInfo backgroundTask, CancellationToken ct = default);
}
