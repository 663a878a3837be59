/*
 * Extension helpers that walk a unit of work's outer chain. They find the nearest ambient
 * transaction option and the unit that owns the current transaction, defer completion callbacks to
 * that owner, and run work under the shared Required options.
 */
using System.Transactions;

namespace UiPath.Platform.DatabaseOperations.Core.Transactions;

public static class UnitOfWorkExtensions
{
    /// <summary>
    /// Skips outer units marked None or DisabledForeignKeys. If every outer unit is like that, it
    /// returns the outermost unit's option, which is None or DisabledForeignKeys, not null. It
    /// returns null only when there is no outer unit.
    /// </summary>
    public static TransactionOption? GetCurrentAmbientTransactionOption(this IUnitOfWork uow)
    {
        var tmp = uow.OuterUow;

        if (tmp == null)
        {
            return null;
        }

        var ambientUowOption = tmp.Options.TransactionOption;

        while (ambientUowOption is TransactionOption.None or TransactionOption.DisabledForeignKeys && (tmp = tmp.OuterUow) != null)
        {
            ambientUowOption = tmp.Options.TransactionOption;
        }

        return ambientUowOption;
    }

    /// <summary>
    /// Walks outward, keeping the farthest Required or RequiresNew unit found before a Suppress or
    /// RequiresNew boundary. For example, in the chain None, Required, Required, RequiresNew,
    /// Required, the owner is the RequiresNew unit. For None directly inside Suppress, the owner is
    /// the None unit itself.
    /// </summary>
    public static IUnitOfWork? GetTransactionOwner(this IUnitOfWork? unitOfWork)
    {
        if (unitOfWork == null)
        {
            return null;
        }

        if (unitOfWork.Options.TransactionOption is TransactionOption.Suppress or TransactionOption.RequiresNew)
        {
            return unitOfWork;
        }

        IUnitOfWork ownerUow = unitOfWork;
        IUnitOfWork tmp = unitOfWork;

        while ((tmp = tmp.OuterUow!) != null)
        {
            if (tmp.Options.TransactionOption
                is TransactionOption.RequiresNew
                or TransactionOption.Required)
            {
                ownerUow = tmp;
            }

            if (tmp.Options.TransactionOption
                is TransactionOption.Suppress
                or TransactionOption.RequiresNew)
            {
                break;
            }
        }

        return ownerUow;
    }

    public static bool IsTransactionOwner(this IUnitOfWork? unitOfWork)
    {
        return unitOfWork != null && unitOfWork == unitOfWork.GetTransactionOwner();
    }

    /// <summary>
    /// Runs the callback when the owning unit completes, or immediately if that owner has already
    /// completed.
    /// </summary>
    public static void RunOnUowCompleted(this IUnitOfWork unitOfWork, Action onCompleted)
    {
        var owner = unitOfWork.GetTransactionOwner();

        if (owner != null && !owner.IsCompleted)
        {
            owner.AddOnCompletedHandler(onCompleted);
        }
        else
        {
            onCompleted();
        }
    }

    public static async Task RunOnUowCompletedAsync(this IUnitOfWork unitOfWork, Func<Task> onCompleted)
    {
        var owner = unitOfWork.GetTransactionOwner();

        if (owner != null && !owner.IsCompleted)
        {
            owner.AddOnCompletedAsyncHandler(onCompleted);
        }
        else
        {
            await onCompleted();
        }
    }

    /// <summary>
    /// Uses the shared Required options without requiresNew, so an existing current unit is joined
    /// instead of starting a new one.
    /// </summary>
    public static Task ExecuteWithTransactionAsync(this IUnitOfWorkExecutionStrategy executionStrategy, Func<IUnitOfWork, Task> action, bool autoComplete = true, CancellationToken ct = default)
    {
        return executionStrategy.ExecuteWithUowAsync(action, UnitOfWorkOptionsValues.Required, autoComplete, ct);
    }

    public static Task<T?> ExecuteWithTransactionAsync<T>(this IUnitOfWorkExecutionStrategy executionStrategy,
        Func<IUnitOfWork, Task<T?>> action, bool autoComplete = true,
        CancellationToken ct = default)
    {
        return executionStrategy.ExecuteWithUowAsync(action, UnitOfWorkOptionsValues.Required, autoComplete, ct);
    }
}
