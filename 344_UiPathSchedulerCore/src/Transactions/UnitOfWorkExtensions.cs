/*
 * Walks the chain of nested units of work through OuterUow to find the transaction setting in
 * force and the unit that owns the transaction. RunOnUowCompleted and RunOnUowCompletedAsync use
 * the owner to defer callbacks until that owner completes. ExecuteWithTransactionAsync is a
 * shortcut that runs a delegate with the shared Required options.
 */
using TransactionOption = UiPath.Scheduler.Core.Transactions.TransactionOption;

namespace UiPath.Scheduler.Core.Transactions;

public static class UnitOfWorkExtensions
{
    public static TransactionOption? GetCurrentAmbientTransactionOption(this IUnitOfWork uow)
    {
        // The search starts at the enclosing unit, so the unit's own option is never returned.
        var outer = uow.OuterUow;
        if (outer == null)
            return null;

        var currentTransactionOption = outer.Options.TransactionOption;
        // Outer units with None are skipped. For example, an outer None inside a Required returns
        // Required; if every outer unit is None the result is None, and a top-level unit gives
        // null.
        while (currentTransactionOption == TransactionOption.None && (outer = outer.OuterUow) != null)
            currentTransactionOption = outer.Options.TransactionOption;

        return currentTransactionOption;
    }

    /// <summary>
    /// Returns the outermost UoW that is a transaction owner
    /// </summary>
    public static IUnitOfWork? GetTransactionOwner(this IUnitOfWork? unitOfWork)
    {
        if (unitOfWork == null)
            return null;

        // A Suppress or RequiresNew unit starts its own transaction boundary, so it owns itself.
        if (unitOfWork.Options.TransactionOption is TransactionOption.Suppress or TransactionOption.RequiresNew)
            return unitOfWork;

        var assumedTransactionOwner = unitOfWork;
        var current = unitOfWork;
        // The walk keeps the outermost Required or RequiresNew found before a boundary.
        // RequiresNew is taken and then ends the walk, while Suppress ends it without being taken.
        // For example, a None unit inside Required B inside Required C inside Suppress D returns
        // C. If no transactional outer unit exists, the unit itself is returned.
        while ((current = current.OuterUow) != null)
        {
            if (current.Options.TransactionOption is TransactionOption.RequiresNew or TransactionOption.Required)
                assumedTransactionOwner = current;

            if (current.Options.TransactionOption is TransactionOption.Suppress or TransactionOption.RequiresNew)
                break;
        }

        return assumedTransactionOwner;
    }

    public static bool IsTransactionOwner(this IUnitOfWork unitOfWork)
    {
        // The check uses reference equality, so only the exact instance found by
        // GetTransactionOwner qualifies.
        return unitOfWork != null
               && ReferenceEquals(unitOfWork, unitOfWork.GetTransactionOwner());
    }

    public static void RunOnUowCompleted(this IUnitOfWork unitOfWork, Action onCompleted)
    {
        var transactionOwner = unitOfWork.GetTransactionOwner();
        // A pending owner stores the callback for its completion; a null unit of work or an
        // already completed owner runs the callback immediately.
        if (transactionOwner != null && !transactionOwner.IsCompleted)
        {
            transactionOwner.AddOnCompletedHandler(onCompleted);
        }
        else
        {
            onCompleted();
        }
    }

    public static async Task RunOnUowCompletedAsync(this IUnitOfWork unitOfWork, Func<Task> onCompleted)
    {
        var transactionOwner = unitOfWork.GetTransactionOwner();
        // This mirrors RunOnUowCompleted, except that the immediate path awaits the callback
        // inline.
        if (transactionOwner != null && !transactionOwner.IsCompleted)
        {
            transactionOwner.AddOnCompletedAsyncHandler(onCompleted);
        }
        else
        {
            await onCompleted();
        }
    }
    
    public static Task ExecuteWithTransactionAsync(
        this IUnitOfWorkExecutionStrategy executionStrategy, 
        Func<IUnitOfWork, Task> action, 
        bool autoComplete = true, 
        CancellationToken ct = default)
    {
        return executionStrategy.ExecuteWithUowAsync(action, UnitOfWorkOptionsValues.Required, autoComplete, ct);
    }
    
    public static Task<T> ExecuteWithTransactionAsync<T>(
        this IUnitOfWorkExecutionStrategy executionStrategy, 
        Func<IUnitOfWork, Task<T>> action, 
        bool autoComplete = true,
        CancellationToken ct = default)
    {
        return executionStrategy.ExecuteWithUowAsync(action, UnitOfWorkOptionsValues.Required, autoComplete, ct);
    }
}
