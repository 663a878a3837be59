using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.TestManagementHub.WebAPI.Telemetry;

public static class UnitOfWorkProviderExtensions
{
    /// <summary>
    /// Runs the action in a unit of work that requires a transaction and completes it when the
    /// action ends; a failure leaves it uncompleted, so the transaction rolls back.
    /// </summary>
    public static async Task ExecuteInTransactionAsync(this IUnitOfWorkProvider unitOfWorkProvider, Func<CancellationToken, Task> action, CancellationToken ct = default)
    {
        using var unitOfWork = unitOfWorkProvider.BeginTransaction();
        await action(ct);
        await unitOfWork.CompleteAsync(ct);
    }
}
