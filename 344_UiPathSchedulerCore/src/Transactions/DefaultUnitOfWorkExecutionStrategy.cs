/*
 * Runs a delegate inside a newly created unit of work. When no options are given it uses the
 * Required transaction option, and it completes the unit of work afterwards only when autoComplete
 * is set. The using declaration disposes the unit of work even when the delegate throws, and in
 * that case CompleteAsync is never reached.
 */
namespace UiPath.Scheduler.Core.Transactions;

public class DefaultUnitOfWorkExecutionStrategy : IUnitOfWorkExecutionStrategy
{
    public DefaultUnitOfWorkExecutionStrategy(IUnitOfWorkProvider unitOfWorkProvider)
    {
        UnitOfWorkProvider = unitOfWorkProvider;
    }

    public IUnitOfWorkProvider UnitOfWorkProvider { get; }

    public async Task<T> ExecuteWithUowAsync<T>(
        Func<IUnitOfWork, Task<T>> func, 
        IUnitOfWorkOptions options = null, 
        bool autoComplete = true,
        CancellationToken ct = default)
    {
        // The cancellation token is passed only to CompleteAsync, not to Create or to the
        // delegate.
        using var uow = options != null ? UnitOfWorkProvider.Create(options) : UnitOfWorkProvider.Create(TransactionOption.Required);
        var ret = await func(uow);

        if (autoComplete)
            await uow.CompleteAsync(ct);

        return ret;
    }

    public Task ExecuteWithUowAsync(
        Func<IUnitOfWork, Task> func, 
        IUnitOfWorkOptions options = null,
        bool autoComplete = true,
        CancellationToken ct = default)
    {
        // The non-generic overload wraps the delegate so that it returns a null object, reusing
        // the generic path.
        return ExecuteWithUowAsync<object>(async uow =>
        {
            await func(uow);
            return null;
        }, options, autoComplete, ct);
    }
}
