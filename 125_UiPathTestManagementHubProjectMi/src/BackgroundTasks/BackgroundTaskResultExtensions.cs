using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.ProjectMigration.BackgroundTasks;

/// <summary>
/// Runs a recurring migration task's work in its own service scope, with the operation context set
/// up by the caller, inside a unit of work and holding the background lock of the task's handler;
/// the result is the one given when the work completes.
/// </summary>
public static class BackgroundTaskResultExtensions
{
    public static async Task<BackgroundTaskResult> ExecuteAsync(
        this BackgroundTaskResult result,
        ProjectMigrationBackgroundTask backgroundTask,
        IServiceScopeFactory serviceScopeFactory,
        ISynchronizerFactory synchronizerFactory,
        Action<OperationContext> configureContext,
        Func<IOperationContextAccessor, Func<CancellationToken, Task>> work,
        CancellationToken ct = default)
    {
        using var scope = serviceScopeFactory.CreateScope();
        var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();
        configureContext(operationContextAccessor.OperationContext);
        using var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWorkProvider>().Create(new UnitOfWorkOptions());
        await using (await synchronizerFactory.CreateBackgroundSynchronizer().WaitAsync(nameof(ProjectMigrationBackgroundTask) + backgroundTask.Id, ct: ct))
        {
            await work(operationContextAccessor)(ct);
        }
        await unitOfWork.CompleteAsync(ct);
        return result;
    }
}
